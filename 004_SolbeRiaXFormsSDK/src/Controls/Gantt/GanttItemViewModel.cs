/*
 * Row model for a Gantt item. It works out which bars to draw from State, the real dates, the
 * expected dates and a reference date that acts as "now". CanShowRealPeriod and
 * CanShowExpectedPeriod decide which bars exist. ValidPeriod and ExpectedPeriod return their
 * ranges, and MinDate and MaxDate bound the item on the time axis. Most members are virtual, so
 * subclasses can replace any rule.
 */
using System;
using System.Windows.Input;
using SolbeRia.XForms.SDK.Utils;

namespace SolbeRia.XForms.SDK.Controls.Gantt
{
    public class GanttItemViewModel : ObservableObject
    {
        public string Title { get; set; }
        public virtual DateTime? StartDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
        public virtual DateTime? ExpectedEndDate { get; set; }
        public virtual DateTime? ExpectedStartDate { get; set; }
        public virtual int Delay { get; set; }
        public virtual DateFormat DateFormat { get; set; }

        public DateTime? MaxDate
        {
            get
            {
                // Null only when both RealEndDate and ExpectedEndDate are null. A hidden period
                // becomes MinValue so it loses the comparison, which means the result is MinValue
                // when neither can be shown.
                if ((RealEndDate ?? ExpectedEndDate) == null)
                    return null;
                DateTime? real = CanShowRealPeriod ? RealEndDate : DateTime.MinValue;
                DateTime? expected = CanShowExpectedPeriod ? ExpectedEndDate : DateTime.MinValue;
                // Example: real end at day 10 and expected end at day 20 gives day 20. When either
                // side is null, the lifted comparison is false and expected is returned.
                return real > expected ? real : expected;
            }
        }
        public virtual DateTime? RealEndDate
        {
            get
            {
                switch (State)
                {
                    case GanttItemState.Todo: return ExpectedEndDate;
                    case GanttItemState.InProgress: return _referenceDate;
                    case GanttItemState.Done:
                    default: return EndDate;
                }
            }
        }
        public DateTime? MinDate
        {
            get
            {
                if ((StartDate ?? ExpectedStartDate) == null)
                    return null;
                // Mirror of MaxDate: hidden periods become MaxValue so they lose the minimum.
                DateTime? real = CanShowRealPeriod ? StartDate : DateTime.MaxValue;
                DateTime? expected = CanShowExpectedPeriod ? ExpectedStartDate : DateTime.MaxValue;
                return real < expected ? real : expected;
            }
        }

        public virtual bool CanShowExpectedPeriod
        {
            // Needs both expected dates, with the start not after the end.
            get => ExpectedStartDate != null && ExpectedEndDate != null && ExpectedStartDate <= ExpectedEndDate;
        }

        public virtual bool CanShowRealPeriod
        {
            get
            {
                switch (State)
                {
                    case GanttItemState.Todo:
                        return false;
                    case GanttItemState.InProgress:
                        // An in-progress item must have started on or before the reference date.
                        return StartDate != null && StartDate <= _referenceDate;
                    case GanttItemState.Done:
                        return StartDate != null && EndDate != null && StartDate.Value <= EndDate.Value;
                    default:
                        // Reached only by values cast into the enum outside its three states.
                        return true;
                }
            }
        }

        public virtual (DateTime StartDate, DateTime EndDate)? ExpectedPeriod
        {
            get => CanShowExpectedPeriod ? (ExpectedStartDate.Value, ExpectedEndDate.Value) : ((DateTime StartDate, DateTime EndDate)?)null;
        }

        public virtual (DateTime StartDate, DateTime EndDate)? ValidPeriod
        {
            get
            {
                if (CanShowRealPeriod)
                {
                    switch (State)
                    {
                        case GanttItemState.InProgress:
                            return (StartDate.Value, _referenceDate);
                        case GanttItemState.Done:
                            return (StartDate.Value, EndDate.Value);
                        default:
                            return null;
                    }
                }
                return null;
            }
        }

        public bool CanShow
        {
            get => CanShowExpectedPeriod || CanShowRealPeriod;
        }

        public int Progression { get; set; }
        public int DepthLevel { get; set; }
        public GanttItemState State { get; set; }

        /// <summary>
        /// The constructor assigns this, so the "now" used for in-progress items comes from the
        /// caller.
        /// </summary>
        private DateTime _referenceDate = DateTools.LocalTodayAtMidnightUtc();

        public GanttItemViewModel(DateTime referenceDate)
        {
            _referenceDate = referenceDate;
        }

        public virtual int ComputedProgression
        {
            get => State.GetProgressionToDisplay(Progression);
        }

        public virtual string ProgressionToDisplay
        {
            get => $"{ComputedProgression}%";
        }

        public virtual bool HasDelay
        {
            get => Delay > 0;
        }

        public virtual string DelayToDisplay
        {
            // The delay count followed by the singular initial letter that DateFormat supplies.
            get => $"{Delay}{DateFormat.GetDateFormatInitialLetter(isSingular: true)}";
        }

        public ICommand ClickCommand { get; set; }

        public virtual bool IsTodoLate(DateTime referenceDate) => State == GanttItemState.Todo && ExpectedEndDate < referenceDate;
    }

}
