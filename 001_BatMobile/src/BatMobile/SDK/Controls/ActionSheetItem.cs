/*
 * A mutable value type holding an action sheet entry's id, text and icon; all three are null in a
 * default instance.
 */
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public struct ActionSheetItem
    {
        public ActionSheetItem(string id, string text, string icon)
        {
            Id = id;
            Text = text;
            Icon = icon;
        }

        public string Id { get; set; }
        public string Text { get; set; }
        public string Icon{ get; set;  }
    }
}
