using System.Collections.Generic;

namespace SolbeRia.Forms.Core.Values
{
    /// <summary>
    /// Encapsulates the values of a form following a <see cref="IFormTemplate" />.
    /// </summary>
    public interface IFormValues
    {
        /// <summary>
        /// Values of the form.
        /// </summary>
        IDictionary<string, object> FormValues { get; }
    }
}
