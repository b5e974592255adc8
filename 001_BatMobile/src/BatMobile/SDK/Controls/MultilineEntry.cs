using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    /// <summary>
    /// Editor that grows with its text, line after line.
    /// </summary>
    public class MultilineEntry : ExtendedEditor
    {
        public MultilineEntry()
        {
            AutoSize = EditorAutoSizeOption.TextChanges;
        }
    }
}
