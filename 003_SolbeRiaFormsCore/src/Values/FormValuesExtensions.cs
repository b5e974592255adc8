using System;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Forms;

namespace SolbeRia.Forms.Core.Values
{
    /// <summary>
    /// Set of helpers for <see cref="IFormValues" />.
    /// </summary>
    public static class FormValuesExtensions
    {
        /// <summary>
        /// Gets the value of the field in the given form values.
        /// </summary>
        /// <typeparam name="T">Type of the value</typeparam>
        /// <param name="field">Field to search</param>
        /// <param name="formValues">Form values</param>
        /// <returns>Value</returns>
        /// <exception cref="ArgumentException">If the field does not exists</exception>
        public static T GetValue<T>(this IField field, IFormValues formValues)
        {
            object value;

            // A stored entry wins even when it is null. It must already be a T: a different stored
            // type throws InvalidCastException, and null cast to a non-nullable value type throws
            // NullReferenceException.
            if (formValues.FormValues.TryGetValue(field.Id, out value))
            {
                return (T)value;
            }

            // Try to return a default value
            if (field is ICoreField<T>)
            {
                return ((ICoreField<T>)field).GetDefaultValue();
            }

            throw new ArgumentException("The field does not exist", nameof(field));
        }

        /// <summary>
        /// Gets the value of the field in the given form values.
        /// </summary>
        /// <typeparam name="T">Type of the value</typeparam>
        /// <param name="formTemplate">Form template</param>
        /// <param name="formValues">Form values</param>
        /// <param name="fieldId">Field id</param>
        /// <returns>Value</returns>
        public static T GetValue<T>(this IFormTemplate formTemplate, IFormValues formValues, string fieldId)
        {
            // Checking first turns an unknown id into an ArgumentException instead of the
            // KeyNotFoundException thrown by GetField.
            if (!formTemplate.ContainsField(fieldId))
            {
                throw new ArgumentException("The field does not exist", nameof(fieldId));
            }

            return formTemplate.GetField(fieldId).GetValue<T>(formValues);
        }

        /// <summary>
        /// Sets the value of a field fin the given form values.
        /// </summary>
        /// <typeparam name="T">Type of the value</typeparam>
        /// <param name="formTemplate">Form template</param>
        /// <param name="formValues">Form values</param>
        /// <param name="fieldId">Field id</param>
        /// <param name="value">Value</param>
        public static void SetValue<T>(this IFormTemplate formTemplate, IFormValues formValues, string fieldId, T value)
        {
            if (!formTemplate.ContainsField(fieldId))
            {
                throw new ArgumentException("The field does not exist", nameof(fieldId));
            }

            // This resolves to the IField overload below, so the raw value is stored without any
            // helper conversion.
            formTemplate.GetField(fieldId).SetValue(formValues, value);
        }

        /// <summary>
        /// Sets the value of a field fin the given form values.
        /// </summary>
        /// <typeparam name="T">Type of the value</typeparam>
        /// <param name="field">Field</param>
        /// <param name="formValues">Form values</param>
        /// <param name="value">Value</param>
        public static void SetValue<T>(this IField field, IFormValues formValues, T value)
        {
            // The indexer adds or overwrites. Nothing checks the type, and null is stored as
            // given.
            formValues.FormValues[field.Id] = value;
        }
    }
}
