/*
 * Renders FullText with every occurrence of HighlightedText drawn in the Background colour, the
 * label's TextColor and FontAttributes. A change to any of the three bindable properties reruns
 * OnHighlightedPropChanged, which asks GetEnumerator for ordered plain and highlighted segments
 * covering the text and turns each into a Span. Matching ignores case and nonspacing marks:
 * AllIndexesOf searches a mark-free copy and maps hits back to original positions, and MatchLength
 * widens each hit so trailing marks stay highlighted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public class HighlightedLabel : Label
    {
        /// <summary>
        /// All three properties route their change callback to the same rebuild, which reads
        /// current values, so setting them in any order gives the same final text.
        /// </summary>
        public static readonly BindableProperty HighlightedTextProperty = BindableProperty.Create("HighlightedText", typeof(string), typeof(HighlightedLabel), null, BindingMode.OneWay,null,(b, o, n) => OnHighlightedPropChanged(b));
        public static readonly BindableProperty BackgroundProperty = BindableProperty.Create("Background", typeof (Color), typeof (HighlightedLabel), Color.Accent, BindingMode.OneWay, null, (b, o,n) => OnHighlightedPropChanged(b));
        public static readonly BindableProperty FullTextProperty = BindableProperty.Create("FullText", typeof (string), typeof (HighlightedLabel), null, BindingMode.OneWay, null, (b, o, n) => OnHighlightedPropChanged(b));

        public string HighlightedText
        {
            get { return (string)GetValue(HighlightedTextProperty); }
            set { SetValue(HighlightedTextProperty, value); }
        }

        public Color Background
        {
            get { return (Color)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public string FullText
        {
            get { return (string)GetValue(FullTextProperty); }
            set { SetValue(FullTextProperty, value); }
        }
        
        private static void OnHighlightedPropChanged(BindableObject bindable)
        {
            if (bindable is HighlightedLabel ctrl)
            {
                var fullString = ctrl.FullText;
                var highlightedString = ctrl.HighlightedText;
                // With nothing to search for or nothing to show, plain Text is set and no spans
                // are built.
                if (string.IsNullOrEmpty(fullString) || string.IsNullOrEmpty(highlightedString))
                {
                    ctrl.Text = fullString;
                    return;
                }
                var backgroundColor = ctrl.Background;
                var color = ctrl.TextColor;
                ctrl.FormattedText = String.Empty;
                using (var enumerator = GetEnumerator(fullString, highlightedString))
                {
                    var formattedText = new FormattedString();
                    while (enumerator.MoveNext())
                    {
                        var index = enumerator.Current.FromIndex;
                        var length = enumerator.Current.Length;
                        var isHighlighted = enumerator.Current.IsHighlighted;
                        var range = new Span
                        {
                            Text = fullString.Substring(index, length)
                        };
                        // Plain segments get no colours of their own; only matches receive the
                        // highlight background plus the label's current text colour and font
                        // attributes.
                        if (isHighlighted)
                        {
                            range.ForegroundColor = color;
                            range.BackgroundColor = backgroundColor;
                            range.FontAttributes = ctrl.FontAttributes;
                        }
                        formattedText.Spans.Add(range);
                    }

                    ctrl.FormattedText = formattedText;
                }
            }
        }

        private static IEnumerable<int> AllIndexesOf(string fullString, string searchstring)
        {
            // map[k] is the original index of the k-th non-mark character, so a hit found at k in
            // the stripped string points back into fullString.
            var map = new List<int>();
            for (var i = 0; i < fullString.Length; i++)
                if (!IsMark(fullString[i]))
                    map.Add(i);
            var full = SolbeRia.XForms.SDK.Utils.Tools.RemoveDiacritics(StripMarks(fullString).ToLower());
            var search = SolbeRia.XForms.SDK.Utils.Tools.RemoveDiacritics(StripMarks(searchstring).ToLower());
            var minIndex = full.IndexOf(search);
            while (minIndex != -1)
            {
                yield return map[minIndex];
                // Searching resumes after the whole match, so hits never overlap: "aaa" searched
                // for "aa" yields only index 0.
                minIndex = full.IndexOf(search, minIndex + search.Length);
            }
        }

        private static bool IsMark(char c)
        {
            return CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark;
        }

        private static string StripMarks(string s)
        {
            var sb = new StringBuilder();
            foreach (var c in s)
                if (!IsMark(c))
                    sb.Append(c);
            return sb.ToString();
        }

        private static int MatchLength(string fullText, int from, int keptCount)
        {
            var end = from;
            while (end < fullText.Length && (keptCount > 0 || IsMark(fullText[end])))
            {
                if (!IsMark(fullText[end]))
                    keptCount--;
                end++;
            }
            return end - from;
        }

        /// <summary>
        /// Produces contiguous segments in text order covering fullText: gaps before each hit
        /// become plain segments, and text after the last hit becomes a final plain one. For
        /// "abcab" and "ab" it yields (0,2,highlighted), (2,1,plain), (3,2,highlighted).
        /// </summary>
        public static IEnumerator<HighlightIndex> GetEnumerator(string fullText,string highlightedText)
        {
            var items = new List<HighlightIndex>();
            var lastIndex = 0;
            var enumIdx = AllIndexesOf(fullText, highlightedText);
            // Match length counts only non-mark characters of the search text, because marks are
            // skipped while searching.
            var keptCount = StripMarks(highlightedText).Length;
            foreach (var idx in enumIdx)
            {
                if (lastIndex < idx)
                {
                    items.Add(new HighlightIndex(lastIndex, idx - lastIndex,false));
                    lastIndex = idx;
                }
                var matchLength = MatchLength(fullText, idx, keptCount);
                items.Add(new HighlightIndex(idx,matchLength,true));
                lastIndex = idx+matchLength;
            }
            if(lastIndex <fullText.Length)
                items.Add(new HighlightIndex(lastIndex,fullText.Length-lastIndex,false));
            return items.GetEnumerator();
        }
    }
}
