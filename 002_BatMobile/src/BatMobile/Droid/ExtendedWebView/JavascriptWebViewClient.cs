/*
 * Injects a fixed script into every page the WebView finishes loading. It lets the base class
 * handle the finished page first, then evaluates the script with a "javascript: " prefix and
 * ignores any result.
 */
using Android.Webkit;

namespace BatMobile.Droid.ExtendedWebView
{
    public class JavascriptWebViewClient : WebViewClient
    {
        const string _javascriptPrefix = "javascript: ";

        readonly string _javascript;

        public JavascriptWebViewClient(string javascript)
        {
            _javascript = javascript;
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);

            //Declare Js functions for communications here
            view.EvaluateJavascript(_javascriptPrefix + _javascript, null);
        }
    }
}
