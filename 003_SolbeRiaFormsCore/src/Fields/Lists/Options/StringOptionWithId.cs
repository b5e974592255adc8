namespace SolbeRia.Forms.Core.Fields.Lists.Options
{
    /// <summary>
    /// An option with an id and a string for value.
    /// </summary>
    public class StringOptionWithId : OptionWithId<string>
    {
    }
}
