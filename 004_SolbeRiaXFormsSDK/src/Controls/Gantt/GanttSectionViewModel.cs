/*
 * Section row: a group row whose progression text is always empty.
 */
using System;

namespace SolbeRia.XForms.SDK.Controls.Gantt
{
    public class GanttSectionViewModel : GanttGroupViewModel
    {
        public override string ProgressionToDisplay
        {
            // Not shown.
            get => string.Empty;
        }

        public GanttSectionViewModel(DateTime referenceDate) : base(referenceDate) { }

    }

}
