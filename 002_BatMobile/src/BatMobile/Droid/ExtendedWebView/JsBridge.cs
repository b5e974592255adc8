/*
 * Exposes an invokeAction method that page JavaScript can call. Each call forwards its string to
 * the ExtendedWebView element of the renderer. The renderer is held only through a weak reference,
 * so the bridge does not keep it alive.
 */
using System;
using Android.Webkit;
using Java.Interop;
using Java.Lang;
using BatMobile.SDK.Controls;

namespace BatMobile.Droid.ExtendedWebView
{
    public class JsBridge : Java.Lang.Object
    {
        readonly WeakReference<ExtendedWebViewRenderer> HybridWebViewMainRenderer;

        public JsBridge(ExtendedWebViewRenderer hybridRenderer)
        {
            HybridWebViewMainRenderer = new WeakReference<ExtendedWebViewRenderer>(hybridRenderer);
        }

        [JavascriptInterface]
        [Export("invokeAction")]
        public void InvokeAction(string data)
        {
            ExtendedWebViewRenderer hybridRenderer;
            // Once the renderer has been collected, TryGetTarget fails and the call from
            // JavaScript is dropped without any error.
            if (HybridWebViewMainRenderer != null && HybridWebViewMainRenderer.TryGetTarget(out hybridRenderer))
            {
                ((BatMobile.SDK.Controls.ExtendedWebView)hybridRenderer.Element).InvokeAction(data);
            }
        }
    }
}
