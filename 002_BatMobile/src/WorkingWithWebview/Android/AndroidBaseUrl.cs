/*
 * Gives the Android asset folder as the base URL for loading bundled web content.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace WorkingWithWebview.Android
{
    public class AndroidBaseUrl : BatMobile.SDK.Utils.IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
