/*
 * Row model for a group, overriding the item rules. It never shows an expected period or a delay.
 * A real bar exists whenever both StartDate and EndDate are set, whatever the State. Progression
 * is shown raw instead of mapped by state.
 */
using System;

namespace SolbeRia.XForms.SDK.Controls.Gantt
{
    public class GanttGroupViewModel : GanttItemViewModel
    {
        public override bool CanShowExpectedPeriod
        {
            get => false;
        }

        public override bool CanShowRealPeriod
        {
            get => EndDate.HasValue && StartDate.HasValue;
        }

        public override DateTime? RealEndDate
        {
            get => EndDate;
        }

        public override (DateTime StartDate, DateTime EndDate)? ValidPeriod
        {
            // Reads .Value on both dates and throws when either is null, so callers check
            // CanShowRealPeriod first.
            get => (StartDate.Value, EndDate.Value);
        }

        public override (DateTime StartDate, DateTime EndDate)? ExpectedPeriod
        {
            get => null;
        }

        public override int ComputedProgression
        {
            get => Progression;
        }

        public override bool HasDelay
        {
            get => false;
        }

        public GanttGroupViewModel(DateTime referenceDate) : base(referenceDate) { }

    }

}
