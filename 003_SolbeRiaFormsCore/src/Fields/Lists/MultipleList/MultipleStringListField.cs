namespace SolbeRia.Forms.Core.Fields.Lists.MultipleList
{
    /// <summary>
    /// A multiple string list field.
    /// </summary>
    public class MultipleStringListField : MultipleListField<string>
    {
    }
}
