namespace SolbeRia.Forms.Core.Fields.Custom
{
    /// <summary>
    /// Represents a custom field with the minimal behavior (<see cref="IField" />).
    /// </summary>
    public class CustomField : IField
    {
        /// <see cref="IField.Id" />
        public virtual string Id { get; set; }

        /// <see cref="IField.IsEnabled" />
        public virtual bool IsEnabled { get; set; }

        /// <see cref="IField.Label" />
        public virtual string Label { get; set; }
    }
}
