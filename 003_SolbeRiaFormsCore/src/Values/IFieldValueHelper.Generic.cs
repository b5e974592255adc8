using System.Collections.Generic;

namespace SolbeRia.Forms.Core.Values
{
    /// <summary>
    /// Helper giving some services about a specific field (get/set values ...)
    /// </summary>
    public interface IFieldValueHelper<T> : IFieldValueHelper
    {
        /// <summary>
        /// Get the comparer for the values.
        /// </summary>
        /// <returns>Comparer</returns>
        IComparer<T> GetValueComparer();
        
        /// <summary>
        /// Get the value in the forms values.
        /// </summary>
        /// <param name="formValues">Form values</param>
        /// <returns>Parsed value of the form values</returns>
        T GetValue(IFormValues formValues);

        /// <summary>
        /// Set the value of the field in the given form values.
        /// </summary>
        /// <param name="formValues">Form values</param>
        /// <param name="value">Value to set</param>
        void SetValue(IFormValues formValues, T value);
    }
}
