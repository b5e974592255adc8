/*
 * Wraps one suggestion string for display, showing the masculine placeholder wording when the text
 * is null or empty.
 */
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Suggestions
{
    public class SuggestionViewModel : ObservableObject
    {
        public string Text { get; set; }

        public string TextToDisplay => !string.IsNullOrEmpty(this.Text) ? Text : Wording.Skeleton.noValue_m;

        public SuggestionViewModel(string text)
        {
            Text = text;
        }
        
    }
}
