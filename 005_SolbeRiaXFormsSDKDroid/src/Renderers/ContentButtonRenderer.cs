/*
 * Gives a content button a pressed look on Android: a touch down calls ColorMeAsync(false), and a
 * lift or cancel calls ColorMeAsync(true). This happens only while the element is enabled and its
 * command can run with its parameter, so a disabled button or a blocked command never changes
 * colour.
 */
using System;
using Android.Content;
using Android.Views;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms.Platform.Android;

namespace SolbeRia.XForms.SDK.Droid.Renderers
{
    public class ContentButtonRenderer : ViewRenderer
    {
        public ContentButtonRenderer(Context context) : base(context)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (Element is ContentButton element && element.IsEnabled)
            {
                if (element.Command?.CanExecute(element.CommandParameter) == true)
                {
                    switch (e.Action)
                    {
                        case MotionEventActions.Down:
                            element.ColorMeAsync(false);
                            break;
                        case MotionEventActions.Up:
                        case MotionEventActions.Cancel:
                            element.ColorMeAsync(true);
                            break;
                    }
                }
            }
            // The touch always goes on to the base handler, so the normal click handling still
            // runs whether or not the button was tinted.
            return base.OnTouchEvent(e);
        }
    }
}
