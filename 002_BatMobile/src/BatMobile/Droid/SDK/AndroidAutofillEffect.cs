/*
 * When an AutofillEffect is attached to an element whose native control is an EditText, the field
 * is marked important for autofill and given the hint matching the effect's Type. On detach,
 * autofill is switched off and the hints are cleared. Both steps run only on Android O (API 26) or
 * later, where these autofill members exist.
 */
using System.Linq;
using BatMobile.SDK.Effects.AutofillEffect;

namespace BatMobile.Droid.SDK
{
    public class AndroidAutofillEffect : Xamarin.Forms.Platform.Android.PlatformEffect
    {
        protected override void OnAttached()
        {
            // If no AutofillEffect is found, the cast of null yields null and nothing is set.
            var autoFillEffect = (AutofillEffect)Element.Effects.FirstOrDefault(e => e is AutofillEffect);
            if (autoFillEffect is not null && Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                // Set the Autofill type for each control
                if (Control is Android.Widget.EditText editText)
                {
                    editText.ImportantForAutofill = Android.Views.ImportantForAutofill.Yes;

                    // A Type value not listed here still marks the field important but leaves its
                    // hints unchanged.
                    switch (autoFillEffect.Type)
                    {
                        case AutofillContentType.Unknown:
                            // Passing null clears any hints set earlier.
                            editText.SetAutofillHints(null);
                            break;

                        case AutofillContentType.Username:
                            editText.SetAutofillHints(new string[] { Android.Views.View.AutofillHintUsername });
                            break;

                        case AutofillContentType.Password:
                            editText.SetAutofillHints(new string[] { Android.Views.View.AutofillHintPassword });
                            break;
                    }
                }
            }
        }

        protected override void OnDetached()
        {
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                if (Control is Android.Widget.EditText editText)
                {
                    editText.ImportantForAutofill = Android.Views.ImportantForAutofill.No;
                    editText.SetAutofillHints(null);
                }
            }
        }
    }
}
