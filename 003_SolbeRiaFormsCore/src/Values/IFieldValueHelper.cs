using System.Collections.Generic;

namespace SolbeRia.Forms.Core.Values
{
    /// <summary>
    /// Helper giving some services about a specific field (get/set values ...)
    /// </summary>
    public interface IFieldValueHelper
    {
        /// <summary>
        /// Gets the comparer for the forms values.
        /// </summary>
        /// <returns>Comparer</returns>
        IComparer<IFormValues> GetComparer();

        /// <summary>
        /// Get the value in the forms values as an object.
        /// </summary>
        /// <param name="formValues">Form values</param>
        /// <returns>Parsed value of the given form values</returns>
        object GetObjectValue(IFormValues formValues);

        /// <summary>
        /// Convert the actual value of the field to a string.
        /// <para>i.e.: IOptionWithId -> Label of Option, IEnumerable -> values separated by a comma</para>
        /// </summary>
        /// <param name="formValues">Form values</param>
        /// <returns>Values as string</returns>
        string ValueToString(IFormValues formValues);

        /// <summary>
        /// Get the comparer for the values.
        /// </summary>
        /// <returns>Comparer</returns>
        IComparer<object> GetObjectValueComparer();
    }
}
