using System;
using System.Threading.Tasks;
using BatMobile.Skeleton;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Item;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir
{
    /// <summary>
    /// A field to ask a date considering the announced version
    /// </summary>
    public class DateButoirFieldViewModel : LegacyFieldViewModel
    {
        /// <summary>
        /// A boolean that check if the date is valid, for now at least we consider that
        /// any date passed is considered as valid.
        /// </summary>
        public bool IsDateValid => DateButoirMode == DateButoirModes.Date && DateButoir.Date.CompareTo(DateTools.LocalTodayAtMidnightUtc()) < 0;

        private readonly DateButoirValueHelper _valueHelper;

        #region Binding

        /// <summary>
        /// The value to bind
        /// </summary>
        public virtual DateButoirValue DateButoirValue
        {
            // The value is not cached. Each read goes back to the helper, so the stored entry is
            // the only source of truth.
            get => _valueHelper.GetValue(_item);
            set
            {
                _valueHelper.SetValue(_item, value);
                // Date, mode, text and IsDateValid all derive from this value, so each one is
                // notified after any write.
                OnPropertyChanged(nameof(DateButoirValue));
                OnPropertyChanged(nameof(DateButoirStringValue));
                OnPropertyChanged(nameof(DateButoir));
                OnPropertyChanged(nameof(DateButoirMode));
                OnPropertyChanged(nameof(IsDateValid));
            }
        }

        /// <summary>
        /// The date to bind
        /// </summary>
        public virtual DateTime DateButoir
        {
            get => DateButoirValue.DateButoir;
            set
            {
                // Equal dates are skipped so that a binding echoing the same date back does not
                // rewrite the value or raise notifications.
                if (!DateTime.Equals(value, DateButoir))
                {
                    // A new value is stored instead of changing the one returned, which may be a
                    // default held nowhere. The current mode is kept.
                    DateButoirValue = new DateButoirValue(value, DateButoirValue.DateButoirMode);
                }
            }
        }

        /// <summary>
        /// The date mode to bind
        /// </summary>
        public virtual DateButoirModes DateButoirMode
        {
            get => DateButoirValue.DateButoirMode;
            set
            {
                if (value != DateButoirMode)
                {
                    // Leaving Date mode resets the date to NO_DATE_SELECTED. Returning to Date
                    // keeps the date held, so after a round trip it is still NO_DATE_SELECTED.
                    DateButoirValue = new DateButoirValue(value == DateButoirModes.Date ? DateButoirValue.DateButoir : ApplicationServices.NO_DATE_SELECTED, value);
                }
            }
        }

        /// <summary>
        /// The string value of the date if it's a real date, or the string value of the specific date mode
        /// </summary>
        public virtual string DateButoirStringValue => DateButoirValue.DateButoirStringValue;

        /// <summary>
        /// The command to update the current mode
        /// </summary>
        public Command ChangeDateModeCommand { get; set; }

        #endregion

        /// <summary>
        /// Constructs a date butoir field view model from the field and the chantier
        /// </summary>
        /// <param name="field">The field</param>
        /// <param name="chantier">The chantier</param>
        public DateButoirFieldViewModel(IField field, SiteModel chantier, IFormValues formValues) : base(field, chantier, formValues)
        {
            _valueHelper = new DateButoirValueHelper(field);
            // The parameter is unboxed to DateButoirModes, so a null or differently typed
            // parameter throws.
            ChangeDateModeCommand = new Command(mode => ChangeDateMode((DateButoirModes)mode));
        }

        /// <summary>
        /// Change the current date mode
        /// </summary>
        /// <param name="mode">The new mode</param>
        private void ChangeDateMode(DateButoirModes mode) => DateButoirMode = mode;

        /// <inheritdoc />
        public override Task UpdateReserveAsync(ReserveItemViewModel reserve)
        {
            // Both parts are copied synchronously, and the returned task is already complete.
            reserve.DateButoir = DateButoir;
            reserve.DateButoirMode = DateButoirMode;
            return Task.FromResult(true);
        }
    }
}
