namespace SolbeRia.Forms.Core.Fields.Lists.Options
{
    /// <summary>
    /// Option an to base multiple options fields.
    /// </summary>
    public interface IOptionWithId<T>
    {
        /// <summary>
        /// Id of the option for the values comparison.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Actual value.
        /// </summary>
        T Value { get; }
    }
}
