/*
 * Wraps one ReservePriority as a selectable list entry whose display label is recomputed from the
 * priority on every read.
 */
using BatMobile.Site.Reserve.Base;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Priority
{
    /// <summary>
    /// For choosing a reserve's priority
    /// </summary>
    public class PriorityViewModel : ObservableObject
    {
        public ReservePriority Priority { get; set; }

        public string LabelToDisplay { get => this.Priority.ValueToString(); }
        public PriorityViewModel(ReservePriority priority)
        {
            this.Priority = priority;
        }
    }
}
