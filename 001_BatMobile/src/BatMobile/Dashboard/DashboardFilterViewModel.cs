/*
 * Base class for dashboard filter view models. It holds a title and an enabled flag, both set once
 * in the constructor, plus loading-state flags and an abstract async load that each subclass
 * supplies. Only IsLoading raises a property-change notification.
 */
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;

namespace BatMobile.Dashboard
{
    public abstract class DashboardFilterViewModel : ObservableObject
    {
        protected bool _isLoading;
        /// <summary>
        /// This is a public field rather than a property, so assigning it raises no change
        /// notification.
        /// </summary>
        public bool HasChanged;

        public abstract Task LoadVMAsync();
        public virtual event EventHandler ItemsHaveChanged;

        /// <summary>
        /// This getter-only virtual has no backing value, so it reads false unless a subclass
        /// overrides it.
        /// </summary>
        public virtual bool IsFiltered { get; }
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        public bool IsLoaded { get; set; }
        public bool IsEnabled { get; private set; }
        public string Title { get; private set; }

        public DashboardFilterViewModel(string title, bool isEnabled = true)
        {
            IsEnabled = isEnabled;
            Title = title;
        }
    }
}
