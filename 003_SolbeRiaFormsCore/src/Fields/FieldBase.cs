namespace SolbeRia.Forms.Core.Fields
{
    /// <summary>
    /// Base of all the fields.
    /// </summary>
    public abstract class FieldBase<T> : ICoreField<T>
    {
        /// <see cref="ICoreField.Id" />
        public virtual string Id { get; set; }

        /// <see cref="ICoreField.Label" />
        public virtual string Label { get; set; }

        /// <see cref="ICoreField.Description" />
        public virtual string Description { get; set; }

        /// <see cref="ICoreField.IsEnabled" />
        public virtual bool IsEnabled { get; set; }

        /// <see cref="ICoreField.GetDefaultValue" />
        public abstract T GetDefaultValue();
    }
}
