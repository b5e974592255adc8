using Xamarin.Forms;

namespace BatMobile.SDK.Effects.AutofillEffect
{
    /// <summary>
    /// Effect whose platform side marks the entry for the system's autofill with the kind of content it holds.
    /// </summary>
    public class AutofillEffect : RoutingEffect
    {
        public AutofillEffect() : base("BatMobile.AutofillEffect")
        {
        }

        public AutofillContentType Type { get; set; }
    }
}
