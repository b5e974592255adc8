namespace SolbeRia.Forms.Core.Fields.Lists.Options
{
    /// <summary>
    /// A option of a <see cref="OptionsField" /> with an id for value equals.
    /// </summary>
    public class OptionWithId<T> : IOptionWithId<T>
    {
        /// <see cref="OptionWithId.OptionWithId.Id" />
        public string Id { get; set; }

        /// <see cref="OptionWithId.OptionWithId.Value" />
        public T Value { get; set; }
    }
}
