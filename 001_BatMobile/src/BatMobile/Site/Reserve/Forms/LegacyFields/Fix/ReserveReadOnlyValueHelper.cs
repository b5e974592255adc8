/*
 * Generic read-only field helper whose value, label and comparer are all supplied at construction.
 * A field can therefore be defined with a delegate instead of a dedicated subclass. Only GetValue,
 * GetDefaultLabel and GetValueComparer are overridden here.
 */
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using System;
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
    public class ReserveReadOnlyValueHelper<T> : LegacyFieldValueHelper<T>
    {
        #region Fields
        private Func<IFormValues, T> _getValue;
        private string _defaultLabel;
        private IComparer<T> _comparer;
        #endregion

        #region Ctors
        public ReserveReadOnlyValueHelper(
            IField field,
            Func<IFormValues, T> getValueAction,
            string defaultLabel,
            IComparer<T> comparer = null) : base(field)
        {
            _getValue = getValueAction;
            // A null label is stored as an empty string, so GetDefaultLabel never returns null.
            _defaultLabel = defaultLabel ?? string.Empty;
            _comparer = comparer;
        }
        #endregion

        #region Methods
        public override T GetValue(IFormValues formValues) => _getValue.Invoke(formValues);

        public override string GetDefaultLabel() => _defaultLabel;
        /// <summary>
        /// Without a supplied comparer, the type's default comparer is used on each call.
        /// </summary>
        public override IComparer<T> GetValueComparer() => _comparer ?? Comparer<T>.Default;
        #endregion
    }
}
