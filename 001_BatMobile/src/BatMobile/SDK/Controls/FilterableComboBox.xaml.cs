/*
 * A Xamarin.Forms combo box whose text entry drives a filterable dropdown list, specializing the
 * hooks of FilterableComboBoxBase. Typed text is looked up in _internalStringMap to pick the
 * selected item, then the filter is reset and the list expands if the entry has focus. Expanding
 * scrolls the list to the current selection, and collapsing clears IsFiltered. Pressing Done in
 * the entry raises EntryCompleted.
 */
using System;
using System.Threading.Tasks;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.FontAwesome;

namespace BatMobile.SDK.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterableComboBox : FilterableComboBoxBase
    {
        public event EventHandler EntryCompleted;

        public FilterableComboBox(bool isExpanded) : base(isExpanded) => InitializeComponent();

        public FilterableComboBox() => InitializeComponent();

        private void MainEntry_Completed(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            // Only the Done return key raises EntryCompleted; other return types are ignored.
            if (entry != null && entry.ReturnType == ReturnType.Done)
            {
                EntryCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void ResetFilter(bool forceCompleteMatch = false)
        {
            base.ResetFilter(forceCompleteMatch);

            // After the base reset, the list is re-measured so its layout follows the reset
            // filter.
            ExpandedList.ForceRemeasure();
        }

        protected override void OnExpandedChanged(bool oldValue, bool newValue)
        {
            if (!newValue)
            {
                IsFiltered = false;
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The scroll is queued on the main thread and waits 30 ms, so it runs after
                    // this expansion handler has returned.
                    await Task.Delay(30);
                    if (_selectedInternal != null)
                    {
                        ExpandedList.ScrollTo(_selectedInternal, ScrollToPosition.Center, false);
                    }
                });
            }
        }

        protected override void OnClearCommand()
        {
            MainEntry.Text = string.Empty;

            ResetFilter();

            MainEntry.Focus();
        }

        protected override void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is FilterableComboBox cb)
            {
                var valueTyped = newValue as string;
                // Text equal to the selected item's Value is skipped, so it does not re-run
                // matching or reset the filter.
                if (valueTyped != null && !valueTyped.Equals(cb._selectedInternal?.Value))
                {
                    // When not filtering, an exact text match selects that item, and any other
                    // text clears the selection.
                    if (!cb.IsFiltered)
                    {
                        if (cb._internalStringMap.TryGetValue(valueTyped, out var localItem))
                        {
                            cb.SelectedItem = localItem;
                        }
                        else
                        {
                            cb.SelectedItem = null;
                        }
                    }
                    cb.ResetFilter();

                    if (cb.MainEntry.IsFocused && !cb.IsExpanded)
                    {
                        cb.IsExpanded = true;
                    }
                }
            }
        }

        public void FocusEntry()
        {
            // Focus is requested only when the entry exists, is enabled and is editable.
            if (MainEntry != null && MainEntry.IsEnabled && MainEntry.IsEditable)
                MainEntry.Focus();
        }
    }
}
