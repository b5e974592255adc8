using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Resources
{
    /// <summary>
    /// Colours of the SDK's views, merged into their resources.
    /// </summary>
    public class Colors : ResourceDictionary
    {
        /// <summary>
        /// Stands for "no colour set".
        /// </summary>
        public static readonly Color NullColor = Color.Default;

        public Colors()
        {
            Add("AppColor", Color.FromHex("#5263D5"));
            Add("AppColorLum", Color.FromHex("#E1E4F7"));
            Add("LightBackgroundColor", Color.FromHex("#F5F5F5"));
            Add("LightBlackTextColor", Color.FromHex("#313131"));
            Add("WebLinkColor", Color.FromHex("#2C6EF4"));
        }
    }
}
