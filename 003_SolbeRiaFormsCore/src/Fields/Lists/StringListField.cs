namespace SolbeRia.Forms.Core.Fields.Lists
{
    /// <summary>
    /// A string list field.
    /// </summary>
    public class StringListField: ListField<string>
    {
    }
}
