using System.Collections.Generic;
using SolbeRia.Forms.Core.Fields;

namespace SolbeRia.Forms.Core.Forms
{
    /// <summary>
    /// Defines the structure of a form.
    /// </summary>
    public interface IFormTemplate
    {
        /// <summary>
        /// Name of the form.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Fields composing the form.
        /// </summary>
        IEnumerable<IField> Fields { get; }

        /// <summary>
        /// Only fields enabled of the form.
        /// <para>Note: this is an extended properties for all form template, could be implemented through some query helpers if <see cref="IEnumerable" /> is implemented
        /// (not the case here).</para>
        /// </summary>
        IEnumerable<IField> EnabledFields { get; }

        /// <summary>
        /// Get a field by its id.
        /// </summary>
        /// <param name="fieldId">Field id</param>
        /// <returns>Field with the given id</returns>
        /// <exception cref="KeyNotFoundException">If the field sought was not found</exception>
        IField GetField(string fieldId);

        /// <summary>
        /// Checks if a field exist, eventually disabled/enabled.
        /// </summary>
        /// <param name="fieldId">Field id</param>
        /// <returns>The field exist</returns>
        bool ContainsField(string fieldId);

        /// <summary>
        /// This checks based on the only enabled fields. This means that even if the field exist, through <see cref="ContainsField" />, and is disabled,
        /// <see cref="IsFieldEnabled" /> returns false;
        /// </summary>
        /// <param name="fieldId">Field id</param>
        /// <returns>True if the field is enabled</returns>
        bool IsFieldEnabled(string fieldId);
    }
}
