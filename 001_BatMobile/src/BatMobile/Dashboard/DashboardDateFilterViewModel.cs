/*
 * Holds an optional from/to date range for a dashboard filter. Each date setter raises
 * notifications for itself, its visibility flag and IsFiltered, but raises ItemsHaveChanged only
 * when HasChanged was false, so subscribers get one notice until HasChanged is cleared again. The
 * reset commands and Reset clear the dates back to null, and a date counts as set whenever it is
 * not null.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Dashboard
{
    public class DashboardDateFilterViewModel : DashboardFilterViewModel
    {
        #region Fields
        protected DateTime? _fromDate;
        protected DateTime? _toDate;
        #endregion

        #region Events
        /// <summary>
        /// Raised only from the date setters and Reset in this class.
        /// </summary>
        public override event EventHandler ItemsHaveChanged;
        #endregion

        #region Properties
        public Func<DateTime?, DateTime?, string> BuildFilterString { get; set; }
        public DateTime? FromDate
        {
            get => _fromDate;
            set
            {
                // Assigning the same value again does nothing, so no notifications or change event
                // fire.
                if (_fromDate != value)
                {
                    _fromDate = value;
                    OnPropertyChanged(nameof(FromDate));
                    OnPropertyChanged(nameof(IsFromDateVisible));
                    OnPropertyChanged(nameof(IsFiltered));
                    if (!HasChanged)
                    {
                        HasChanged = true;
                        ItemsHaveChanged?.Invoke(this, null);
                    }
                }
            }
        }
        public DateTime? ToDate
        {
            get => _toDate;
            set
            {
                if (_toDate != value)
                {
                    _toDate = value;
                    OnPropertyChanged(nameof(ToDate));
                    OnPropertyChanged(nameof(IsToDateVisible));
                    OnPropertyChanged(nameof(IsFiltered));
                    if (!HasChanged)
                    {
                        HasChanged = true;
                        ItemsHaveChanged?.Invoke(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// default for a nullable DateTime is null, so the visibility flags just test for a chosen
        /// date.
        /// </summary>
        public DateTime? DefaultValue => default;
        public bool IsFromDateVisible => FromDate != DefaultValue;
        public bool IsToDateVisible => ToDate != DefaultValue;

        public override bool IsFiltered => IsFromDateVisible || IsToDateVisible;
        public Command OpenPickerCommand { get; set; }
        public Command ResetFromCommand { get; set; }
        public Command ResetToCommand { get; set; }
        #endregion

        public DashboardDateFilterViewModel(string title, bool isEnabled = true) : base(title, isEnabled)
        {
            OpenPickerCommand = new Command(Focus);
            ResetFromCommand = new Command(() => FromDate = default);
            ResetToCommand = new Command(() => ToDate = default);
        }

        private void Focus()
        {
        }

        /// <summary>
        /// Each setter may already raise the event; the final check covers both dates already being
        /// null, so a reset still marks the filter changed and notifies once.
        /// </summary>
        public void Reset()
        {
            FromDate = default;
            ToDate = default;
            if (!HasChanged)
            {
                HasChanged = true;
                ItemsHaveChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Returns a completed task, since this filter has nothing to load.
        /// </summary>
        public override Task LoadVMAsync()
        {
            return Task.FromResult(true);
        }
    }
}
