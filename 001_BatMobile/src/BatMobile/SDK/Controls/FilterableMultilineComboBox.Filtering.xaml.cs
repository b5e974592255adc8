/*
 * Keeps a multiline filterable combo box's dropdown in step with its text entry. Typed text is
 * matched to an item, the filter is reset, and the list opens if the entry has focus. Collapsing
 * clears IsFiltered, and expanding scrolls to the current selection. The _selectedInternal,
 * _internalStringMap and IsFiltered state is shared with FilterableComboBoxBase.
 */
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System;

namespace BatMobile.SDK.Controls
{
    public partial class FilterableMultilineComboBox : FilterableComboBoxBase
    {
        public bool LineBreaksDisabled
        {
            get { return (bool)GetValue(LineBreaksDisabledProperty); }
            set { SetValue(LineBreaksDisabledProperty, value); }
        }

        protected override void ResetFilter(bool forceCompleteMatch = false)
        {
            base.ResetFilter(forceCompleteMatch);
            // After the base resets the filter, the expanded list is forced to remeasure because
            // its contents may have changed.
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
                    // The 30 ms wait runs the scroll after expansion has been queued; the
                    // selection is then centred without animation.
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
            ResetFilter(false);
            MainEntry.Focus();
        }

        protected override void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is FilterableMultilineComboBox mcb)
            {
                string newValueStr = newValue as string;
                // A null new value is ignored entirely, with no reset and no expansion.
                if (newValueStr != null)
                {
                    //dont reaction to the user
                    //when he select the item from the collection
                    if (newValueStr.Equals(mcb._selectedInternal?.Value))
                    {
                        return;
                    }

                    // The typed text is looked up as an exact key only while not filtering. A
                    // match selects that item, and any other text clears SelectedItem.
                    if (!mcb.IsFiltered)
                    {
                        if (mcb._internalStringMap.TryGetValue(newValueStr, out object newSelectedItem))
                        {
                            mcb.SelectedItem = newSelectedItem;
                        }
                        else
                        {
                            mcb.SelectedItem = null;
                        }
                    }

                    // Every non-null change reaches this point except an echo of the selected
                    // item's value, which returned above.
                    mcb.ResetFilter(false);

                    //if Entry text changed but not from DropContent menu  - need to open ComboBox content
                    if (mcb.MainEntry.IsFocused && !mcb.IsExpanded)
                    {
                        mcb.IsExpanded = true;
                    }
                }
            }
        }
    }
}
