/*
 * Replaces the picker's standard selection UI with an AlertDialog that holds a NumberPicker wheel
 * of the element's items. A click on the native control builds the wheel and the dialog. OK writes
 * the wheel's value back to SelectedIndex and the control's text, and Cancel only clears focus.
 * The _dialog and _picker fields keep the objects from the latest click, and both buttons reset
 * _dialog to null.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AWidget = Android.Widget;
using AView = Android.Views;
using ACont = Android.Content;
using AAp = Android.App;
using GR = Android.Graphics.Drawables;
using Android.Widget;

namespace BatMobile.Droid.Renderers
{
    public class PickerCustomRenderer : PickerRenderer
    {
        private AAp.AlertDialog _dialog;
        private NumberPicker _picker;

        public PickerCustomRenderer(ACont.Context context)
            : base(context)
        {

        }

        private void Control_Click(object sender, System.EventArgs e)
        {
            // model is the element captured at click time, so the OK handler reads Items from this
            // object even if Element changes while the dialog is open.
            var model = Element;

            // A new wheel is built on every click, so it always reflects the items present at that
            // moment.
            this._picker = new NumberPicker(Context);

            // With null or empty Items the wheel is left with its default settings and no
            // displayed values.
            if (model.Items != null && model.Items.Any())
            {
                // The wheel ranges over item indices: with three items, MinValue is 0 and MaxValue
                // is 2, and SetDisplayedValues shows the item texts instead of the numbers.
                this._picker.MaxValue = model.Items.Count - 1;
                this._picker.MinValue = 0;
                this._picker.SetDisplayedValues(model.Items.ToArray());
                this._picker.WrapSelectorWheel = false;
                // BlockDescendants keeps the wheel's inner text field from taking focus, so the
                // wheel cannot be typed into.
                this._picker.DescendantFocusability = AView.DescendantFocusability.BlockDescendants;
                this._picker.Value = model.SelectedIndex;
            }

            LinearLayout layout = new LinearLayout(this.Context) { Orientation = Orientation.Vertical };
            layout.AddView(this._picker);

            AAp.AlertDialog.Builder builder = new AAp.AlertDialog.Builder(this.Context, AAp.AlertDialog.ThemeHoloLight);
            builder.SetView(layout);
            builder.SetTitle(model.Title ?? "");
            builder.SetNegativeButton(global::Android.Resource.String.Cancel, (s, a) =>
            {
                Control?.ClearFocus();
                this._dialog = null;
            });
            builder.SetPositiveButton(global::Android.Resource.String.Ok, (s, a) =>
            {
                if (this.Element != null)
                {
                    this.Element.SelectedIndex = this._picker.Value;
                    // This guard keeps the index inside Items before the text is read, so a
                    // negative SelectedIndex leaves the text unchanged.
                    if (model.Items.Count > 0 && this.Element.SelectedIndex >= 0)
                    {
                        this.Control.Text = model.Items[this.Element.SelectedIndex];
                    }

                    this.Control?.ClearFocus();
                }

                this._dialog = null;
            });

            this._dialog = builder.Create();
            this._dialog.DismissEvent += (sendr, args) =>
            {
            };
            this._dialog.Show();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            // The dialog is opened only through the native control's Click event.
            Control.Click += Control_Click;

        }
    }
}
