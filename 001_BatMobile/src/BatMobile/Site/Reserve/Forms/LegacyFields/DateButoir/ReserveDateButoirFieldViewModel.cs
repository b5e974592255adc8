using System;
using System.Collections.Generic;
using BatMobile.Skeleton;
using BatMobile.Site.Reserve.Base;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir
{
    /// <summary>
    /// A date butoir field working directly on a reserve
    /// </summary>
    public class ReserveDateButoirFieldViewModel : DateButoirFieldViewModel
    {
        /// <summary>
        /// The reserve behind the field
        /// </summary>
        protected ReserveModelBase Reserve => _item as ReserveModelBase;

        /// <inheritdoc />
        public override DateTime DateButoir
        {
            // Reads and writes go straight to the reserve. Reserve is null when the item is not a
            // ReserveModelBase, and then this throws.
            get => Reserve.DateButoir;
            set
            {
                Reserve.DateButoir = value;
                // There is no equality check here, so every write updates the reserve and raises
                // the notifications of the date and of what derives from it.
                OnPropertyChanged(nameof(DateButoir));
                OnPropertyChanged(nameof(DateButoirValue));
                OnPropertyChanged(nameof(DateButoirStringValue));
                OnPropertyChanged(nameof(IsDateValid));
            }
        }

        /// <inheritdoc />
        public override DateButoirModes DateButoirMode
        {
            get => Reserve.DateButoirMode;
            set
            {
                Reserve.DateButoirMode = value;
                OnPropertyChanged(nameof(DateButoirMode));
                OnPropertyChanged(nameof(DateButoirValue));
                OnPropertyChanged(nameof(DateButoirStringValue));
                OnPropertyChanged(nameof(IsDateValid));
                // The mode is stored and announced before the date is cleared. Clearing goes
                // through the DateButoir setter so its own notifications fire. Returning to Date
                // keeps the reserve's current date.
                if (DateButoirMode != DateButoirModes.Date)
                {
                    DateButoir = ApplicationServices.NO_DATE_SELECTED;
                }
            }
        }

        /// <inheritdoc />
        public override DateButoirValue DateButoirValue
        {
            // Read from and written to the reserve, as the date and the mode are.
            get => new DateButoirValue(Reserve.DateButoir, Reserve.DateButoirMode);
            set
            {
                // The mode goes first, since leaving Date clears the date; the date is then stored
                // as given, and both setters raise their notifications.
                DateButoirMode = value.DateButoirMode;
                DateButoir = value.DateButoir;
            }
        }

        /// <inheritdoc />
        public override string DateButoirStringValue => Reserve.DateButoirValue;

        /// <summary>
        /// Constructs a reserve date butoir field view model from the field, the site and the reserve
        /// </summary>
        /// <param name="field">The field</param>
        /// <param name="site">The site</param>
        /// <param name="reserve">The reserve</param>
        public ReserveDateButoirFieldViewModel(IField field, SiteModel site, ReserveModelBase reserve) : base(field, site, reserve) { }
    }

    /// <summary>
    /// A helper to handle date butoir values stored on a reserve
    /// </summary>
    public class ReserveDateButoirValueHelper : LegacyFieldValueHelper<DateButoirValue>
    {
        /// <summary>
        /// Constructs a reserve date butoir value helper from the field
        /// </summary>
        /// <param name="field">The field</param>
        public ReserveDateButoirValueHelper(IField field) : base(field) { }

        /// <inheritdoc />
        public override DateButoirValue GetValue(IFormValues formValues)
        {
            // A non-reserve argument gives null and throws below. The returned value is a copy, so
            // editing it does not change the reserve.
            var reserve = formValues as ReserveModelBase;
            return new DateButoirValue(reserve.DateButoir, reserve.DateButoirMode);
        }

        /// <inheritdoc />
        public override string ValueToString(IFormValues formValues)
            => (formValues as ReserveModelBase).DateButoirValue;

        /// <inheritdoc />
        public override string ValueToSort(IFormValues formValues)
        {
            // Anything other than a reserve falls back to the base sort string.
            if (formValues is ReserveModelBase reserve)
            {
                return reserve.SortedDateButoir;
            }
            return base.ValueToSort(formValues);
        }

        /// <inheritdoc />
        public override IComparer<DateButoirValue> GetValueComparer() => new DateButoirComparer();

        /// <inheritdoc />
        public override void SetValue(IFormValues formValues, DateButoirValue value)
        {
            var reserve = formValues as ReserveModelBase;
            // Both parts are copied as given, and the date is not reset for non-Date modes.
            reserve.DateButoir = value.DateButoir;
            reserve.DateButoirMode = value.DateButoirMode;
        }

        /// <inheritdoc />
        public override string GetDefaultLabel() => BatMobile.Wording.Business.dateTitle;
    }
}
