/*
 * Tracks whether one filter column is visible; each accepted change raises both a property-change
 * notification and IsVisibleChanged.
 */
using SolbeRia.XForms.SDK.Utils;
using System;

namespace BatMobile.SDK.Controls.Filters
{
    public class FilterColumnVisibilityViewModel : ObservableObject
    {
        private bool _isVisible;
        public string FilterId { get; }

        public bool IsVisible
        {
            get { return _isVisible;}
            set
            {
                // When CanBeHidden is false, every set is dropped without any event, and assigning
                // the current value still re-raises both notifications.
                if (CanBeHidden)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                    IsVisibleChanged?.Invoke(this, null);
                }
            }
        }
        public bool CanBeHidden { get; }

        public event EventHandler IsVisibleChanged;
        public FilterColumnVisibilityViewModel(string filterId, bool canBeHidden)
        {
            FilterId = filterId;
            CanBeHidden = canBeHidden;
        }
    }
}
