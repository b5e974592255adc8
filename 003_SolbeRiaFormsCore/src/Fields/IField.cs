namespace SolbeRia.Forms.Core.Fields
{
    /// <summary>
    /// Contract about fields composing a form template.
    /// </summary>
    public interface IField
    {
        /// <summary>
        /// Id of the field.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Label of the field.
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Is the field enabled.
        /// </summary>
        bool IsEnabled { get; }
    }
}
