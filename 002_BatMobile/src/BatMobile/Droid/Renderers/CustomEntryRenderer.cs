/*
 * Entry renderer that reports horizontal scrolling driven by touch through the shared
 * Skeleton.ApplicationServices.IsScrolling flag. DispatchTouchEvent sets a local touch flag on
 * press, and clears both flags on release or cancel. The scroll-change handler is attached only on
 * API 23 and above. It raises the shared flag when the horizontal offset changes while a finger is
 * down.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using SolbeRia.XForms.SDK.Utils;
using System;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using Button = Android.Widget.Button;
using View = Android.Views.View;

namespace BatMobile.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {   
        WeakEventHandler<View.ScrollChangeEventArgs> _controlScrolledHandler;
        
        bool _isScrollingWithTouch;

        public CustomEntryRenderer(Context context) : base(context)
        {
            // The handler is created once so the same delegate can be both added and removed.
            _controlScrolledHandler = new WeakEventHandler<View.ScrollChangeEventArgs>(Control_ScrollChange);
        }

        void Control_ScrollChange(object sender, View.ScrollChangeEventArgs e)
        {
            // Vertical changes, and scrolls that happen while no finger is down, leave the shared
            // flag untouched.
            if (_isScrollingWithTouch && e.ScrollX != e.OldScrollX)
            {
                Skeleton.ApplicationServices.IsScrolling = true;
            }
        }
        
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            // ScrollChange exists only from API 23. The handler is subscribed only on first
            // attach, so it is never added twice.
            if (e.OldElement == null && Control != null && (int)Build.VERSION.SdkInt >= 23)
            {
                Control.ScrollChange += _controlScrolledHandler.Handler;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes under the same API check used to subscribe, before base disposal
            // releases the control.
            if (Control != null && (int)Build.VERSION.SdkInt >= 23)
            {
                Control.ScrollChange -= _controlScrolledHandler.Handler;
            }

            base.Dispose(disposing);
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            if (ev.Action.Equals(MotionEventActions.Down))
            {
                _isScrollingWithTouch = true;
            }
            else if (ev.Action.Equals(MotionEventActions.Up) || ev.Action.Equals(MotionEventActions.Cancel))
            {
                _isScrollingWithTouch = false;
                // The flag is cleared when the finger lifts or the gesture is cancelled, ending this scroll.
                Skeleton.ApplicationServices.IsScrolling = false;
            }

            return base.DispatchTouchEvent(ev);
        }
    }
}
