namespace SolbeRia.Annotations.Tools
{
    /// <summary>
    /// Stage of a touch. The screen names the stages Started, Progress and Complete, the view
    /// models Pressed, Moved and Released: both name the same values.
    /// </summary>
    public enum TouchType
    {
        None,
        Pressed,
        Moved,
        Released,
        Started = Pressed,
        Progress = Moved,
        Complete = Released
    }
}
