/*
 * Item selector style: none, check boxes or radio buttons.
 */
namespace BatMobile.SDK.Controls
{
    public enum SelectorMode
    {
        None,
        CheckBox,
        RadioButton
    }
}
