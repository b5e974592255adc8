/*
 * Popup page renderer that listens to its window's global layout passes and requests a new layout
 * whenever the window's visible display frame changes, such as when the soft keyboard opens or
 * closes.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using AView = Android.Views.View;
using Android.Widget;
using Rg.Plugins.Popup.Droid.Renderers;
using System;
using Android.App;
using SolbeRia.XForms.SDK.Utils;

namespace SolbeRia.XForms.SDK.Droid.Renderers
{
    [Android.Runtime.PreserveAttribute(AllMembers = true)]
    public class PopupPageBaseRenderer : PopupPageRenderer
    {
        /// <summary>
        /// Starts as null, so the first global layout pass always requests a layout. Afterwards
        /// rectangles are compared by their flattened string form.
        /// </summary>
        private Rect LastVisibleRect;
        private WeakEventHandler<EventArgs> _layoutObserver;

        public PopupPageBaseRenderer(Context context) : base(context)
        {
            // Built once so that detach removes the same Handler delegate that attach added.
            _layoutObserver = new WeakEventHandler<EventArgs>(ViewTreeObserverGlobalLayout);
        }

        private void ViewTreeObserverGlobalLayout(object sender, EventArgs e)
        {
            try
            {
                // Context is cast to Activity; a non-activity context throws here and the
                // exception is only logged below.
                var view = ((Activity)Context)?.Window?.DecorView;
                var visibleThisTime = new Rect();
                view?.GetWindowVisibleDisplayFrame(visibleThisTime);
                if (LastVisibleRect?.FlattenToString() != visibleThisTime.FlattenToString())
                {
                    LastVisibleRect = visibleThisTime;
                    RequestLayout();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        protected override void OnAttachedToWindow()
        {
            // Subscribed on attach and removed on detach, so the observer only works while the
            // view is in a window.
            ViewTreeObserver.GlobalLayout += _layoutObserver.Handler;
            base.OnAttachedToWindow();
        }

        protected override void OnDetachedFromWindow()
        {
            ViewTreeObserver.GlobalLayout -= _layoutObserver.Handler;
            base.OnDetachedFromWindow();
        }
    }
}
