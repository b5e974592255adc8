using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    /// <summary>
    /// An entry whose size follows its text: each change of the text measures it again.
    /// </summary>
    public class AutoSizeEntry : Entry
    {
        public AutoSizeEntry()
        {
            TextChanged += (sender, e) => InvalidateMeasure();
        }
    }
}
