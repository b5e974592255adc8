/*
 * Entry renderer for NumericExtendedEntry that toggles the signed-number flag of the native input
 * type. A numeric keyboard then accepts a minus sign only when AcceptNumericSignedValue is true.
 * The flag is updated on attach and whenever the keyboard or that property changes.
 */
using System.ComponentModel;
using Android.Content;
using Android.Text;
using BatMobile.SDK.Controls;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BatMobile.Droid.Renderers
{
    public class NumericExtendedEntryRenderer : ExtendedEntryRenderer
    {
        public NumericExtendedEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            
            if(e.PropertyName == Entry.KeyboardProperty.PropertyName 
                || e.PropertyName == NumericExtendedEntry.AcceptNumericSignedValueProperty.PropertyName)
            {
                ForbidNumericSignedValuesIfNecessary();
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            ForbidNumericSignedValuesIfNecessary();
        }

        protected void ForbidNumericSignedValuesIfNecessary()
        {
            NumericExtendedEntry numericExtendedEntry = this.Element as NumericExtendedEntry;
            
            // Entries that are not numeric, or have no native field yet, keep their input type
            // unchanged.
            if (numericExtendedEntry != null && 
                numericExtendedEntry.Keyboard == Keyboard.Numeric && 
                this.EditText != null)
            {
                if (numericExtendedEntry.AcceptNumericSignedValue)
                {
                    // OR and AND-NOT change only the signed bit and keep every other input-type
                    // bit, such as the number class.
                    this.EditText.InputType |= InputTypes.NumberFlagSigned;
                }
                else
                {
                    this.EditText.InputType &= ~InputTypes.NumberFlagSigned;
                }
            }
        }
    }
}
