namespace SolbeRia.XForms.SDK.Controls.Gantt
{
    public enum GanttItemState
    {
        Todo, InProgress, Done
    }
}
