/*
 * Wraps any content object with a display string and an emphasis flag, and raises a
 * property-change notification from each setter so bound views follow later edits.
 */
namespace BatMobile.SDK.Controls
{
    using SolbeRia.XForms.SDK.Utils;

    public class SimpleEmphasizableItem : ObservableObject, IEmphasizableItem
    {
        private bool _needEmphasis;
        private object _content;
        private string _stringToDisplay;
        public object Content
        {
            get => _content;
            set
            {
                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }

        public string StringToDisplay
        {
            get => _stringToDisplay;
            set
            {
                _stringToDisplay = value;
                OnPropertyChanged(nameof(StringToDisplay));
            }
        }

        public bool NeedEmphasis
        {
            get => _needEmphasis;
            set
            {
                _needEmphasis = value;
                OnPropertyChanged(nameof(NeedEmphasis));
            }
        }

        /// <summary>
        /// The display string falls back to the content's own text: content 42 with no string gives
        /// "42", and null content with no string leaves it null.
        /// </summary>
        public SimpleEmphasizableItem(object content, bool needEmphasis = false, string stringToDisplay = null)
        {
            Content = content;
            StringToDisplay = stringToDisplay ?? content?.ToString();
            NeedEmphasis = needEmphasis;
        }

        /// <summary>
        /// Uses the content rather than StringToDisplay, so a custom display string does not change
        /// this result; null content gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return Content?.ToString() ?? string.Empty;
        }
    }
}
