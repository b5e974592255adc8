/*
 * Android renderer for the SDK's ExtendedWebView. When such an element is attached, it installs a
 * JavascriptWebViewClient built from a generated script and registers a JsBridge under the name
 * held in _jsBrige. When one is detached, it removes that interface and calls the element's
 * Cleanup.
 */
using System.Net.Http.Headers;
using Android.Content;
using Android.Webkit;
using BatMobile.SDK.Controls;
using XWebView = Xamarin.Forms.WebView;

using JavascriptWebViewClient = BatMobile.Droid.ExtendedWebView.JavascriptWebViewClient;
using JsBridge = BatMobile.Droid.ExtendedWebView.JsBridge;

namespace BatMobile.Droid.ExtendedWebView
{
    public class ExtendedWebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
        /// <summary>
        /// Template for string.Format, where doubled braces emit literal braces; the call below
        /// yields "function ExportData(data){jsBridge.invokeAction(data);}".
        /// </summary>
        const string _javascriptFunction = "function {0}({1}){{{2}.{3}({1});}}";
        const string _jsBrige = "jsBridge";

        public ExtendedWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<XWebView> e)
        {
            base.OnElementChanged(e);

            {
                if (e.OldElement is BatMobile.SDK.Controls.ExtendedWebView oldWebView)
                {
                    // The name removed must match the one passed to AddJavascriptInterface below.
                    Control.RemoveJavascriptInterface(_jsBrige);
                    oldWebView.Cleanup();
                }
                if (e.NewElement is BatMobile.SDK.Controls.ExtendedWebView)
                {
                    Control.SetWebViewClient(new JavascriptWebViewClient(string.Format(_javascriptFunction, "ExportData", "data", _jsBrige, "invokeAction")));
                    Control.AddJavascriptInterface(new JsBridge(this), _jsBrige);
                }
            }
        }

        public override bool DispatchTouchEvent(Android.Views.MotionEvent e)
        {
            // Called on every dispatched event, so ancestors such as scroll containers never take
            // over gestures inside the web view.
            Parent.RequestDisallowInterceptTouchEvent(true);
            return base.DispatchTouchEvent(e);
        }
    }
}
