using System;
using System.Collections.Generic;
using BatMobile.Skeleton;
using BatMobile.Site.Reserve.Base;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir
{
    /// <summary>
    /// The value of the date butoir, it has a date butoir and a date butoir mode (date => real date, other values => string modes)
    /// </summary>
    [Serializable]
    public class DateButoirValue
    {
        /// <summary>
        /// The date butoir
        /// </summary>
        public DateTime DateButoir { get; set; }

        /// <summary>
        /// The date butoir mode
        /// </summary>
        public DateButoirModes DateButoirMode { get; set; }

        /// <summary>
        /// The string value of the date if it's a real date, or the string value of the specific date mode
        /// </summary>
        public string DateButoirStringValue => DateButoirMode == DateButoirModes.Date ? DateButoir.ToString("d") : DateButoirMode.ValueToString();

        /// <summary>
        /// Returns a string value to sort
        /// </summary>
        public string SortedDateButoir => DateButoirMode.GetStringToSort(DateButoir);

        /// <summary>
        /// Construct a date butoir value
        /// </summary>
        /// <param name="dateButoir">The date butoir</param>
        /// <param name="dateButoirMode">The date butoir mode</param>
        public DateButoirValue(DateTime dateButoir, DateButoirModes dateButoirMode)
        {
            // The two parts are not checked against each other. A non-Date mode can carry any
            // date, and only Date mode shows the date as text.
            DateButoir = dateButoir;
            DateButoirMode = dateButoirMode;
        }
    }

    /// <summary>
    /// A helper to handle date butoir values
    /// </summary>
    public class DateButoirValueHelper : LegacyFieldValueHelper<DateButoirValue>
    {
        /// <summary>
        /// Constructs a date butoir value helper from the field
        /// </summary>
        /// <param name="field">The field</param>
        public DateButoirValueHelper(IField field) : base(field) { }

        /// <inheritdoc />
        public override DateButoirValue GetValue(IFormValues formValues)
        {
            // FormValues must be an IDictionary<string, object> or the cast throws. The key is
            // fixed and does not depend on the field, and SetValue uses the same key.
            var isValuePresent = ((IDictionary<string, object>)formValues.FormValues).TryGetValue("DateButoirFieldId", out var value);
            // A missing entry, a null or a value of another type all fall back to the default, so
            // this never returns null.
            if (isValuePresent && value is DateButoirValue dateButoirValue)
            {
                return dateButoirValue;
            }
            // The default is a new object on each call and is not stored. Changes to it are lost
            // unless it is passed to SetValue.
            return new DateButoirValue(ApplicationServices.NO_DATE_SELECTED, DateButoirModes.Date);
        }

        /// <inheritdoc />
        public override IComparer<DateButoirValue> GetValueComparer() => new DateButoirComparer();

        /// <inheritdoc />
        public override void SetValue(IFormValues formValues, DateButoirValue value)
        {
            ((IDictionary<string, object>)formValues.FormValues)["DateButoirFieldId"] = value;
        }

        /// <inheritdoc />
        public override string GetDefaultLabel() => BatMobile.Wording.Business.dateTitle;

        /// <inheritdoc />
        public override string ValueToString(IFormValues formValues)
            => GetValue(formValues)?.DateButoirStringValue ?? string.Empty;

        /// <inheritdoc />
        public override string ValueToSort(IFormValues formValues)
            => GetValue(formValues)?.SortedDateButoir ?? string.Empty;
    }
}
