/*
 * Label renderer that makes the native text view enabled, focusable and selectable on first
 * attach, so its text can be selected. Any exception from these calls is swallowed, and the label
 * stays as the base rendered it.
 */
using System;
using Android.Content;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using LabelRenderer = Xamarin.Forms.Platform.Android.LabelRenderer;

namespace BatMobile.Droid.Renderers
{
    public class SelectableLabelRenderer : LabelRenderer
    {
        public SelectableLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null && Control != null)
            {
                try
                {
                    Control.Enabled = true;
                    Control.Focusable = true;
                    Control.SetTextIsSelectable(true);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
