/*
 * Subclasses the Xamarin.Forms Button, adding nothing beyond an empty parameterless constructor.
 */
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.StateRadioButtons
{
    public class CustomRadioButton : Button
    {
        #region CONSTRUCTORS
        public CustomRadioButton()
        {

        }
        #endregion
    }
}
