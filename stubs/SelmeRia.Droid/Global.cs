// Stand-in for the Lormevik PDF engine's Java class Global (SelmeRia.Droid.Global), whose binding is in no file.
using Android.Content;

namespace SelmeRia.Droid
{
    /// <summary>
    /// Starts the engine and activates its licence. No key is accepted by this stand-in, so the
    /// engine is never activated, and a document that is not activated is neither opened nor created.
    /// </summary>
    public static class Global
    {
        /// <summary>True once a licence key has been accepted; none ever is.</summary>
        internal static bool Activated { get; } = false;

        /// <summary>Starts the engine without a key; gives whether it is activated.</summary>
        public static bool Init(Context ctx)
        {
            return Activated;
        }

        /// <summary>Activates the engine with a licence key: every key is refused.</summary>
        public static bool Init(Context ctx, int licenseType, string company, string mail, string serial)
        {
            return false;
        }
    }
}
