namespace SolbeRia.Forms.Core.Fields.Lists
{
    /// <summary>
    /// An open string list field..
    /// </summary>
    public class OpenStringListField : OpenListField<string>
    {
    }
}
