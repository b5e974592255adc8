namespace SolbeRia.Forms.Core.Fields
{
    /// <summary>
    /// Base of all the fields.
    /// </summary>
    public interface ICoreField<T> : IField
    {
        /// <summary>
        /// Description of the field.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Get the default value for the field.
        /// </summary>
        /// <returns>Default value</returns>
        T GetDefaultValue();
    }
}
