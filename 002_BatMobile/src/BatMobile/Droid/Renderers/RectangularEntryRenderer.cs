/*
 * Makes the native entry background transparent when the rendered Entry is a RectangularEntry
 * whose IsEditable is false. This runs after the CustomEntryRenderer setup, and any exception is
 * logged instead of thrown.
 */
using System;

using BatMobile.SDK.Controls;
using SolbeRia.XForms.SDK.Utils;

using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


namespace BatMobile.Droid.Renderers
{
    public class RectangularEntryRenderer : CustomEntryRenderer
    {
        public RectangularEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            try
            {
                // The check runs only when the element changes, so a later change to IsEditable
                // does not update the background.
                if (this.Element is RectangularEntry rectangualrEntry && rectangualrEntry.IsEditable is false)
                {
                    Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
                }
            }
            catch (Exception ex)
            {

                DebugHelper.ConsoleTrace(ex.Message, DebugHelper.TraceType.Information);
            }
        }
    }
}
