/*
 * Counts audit elements for the progress statistics. SetAvancementAsync awaits the supplied item
 * source, casts each item to AuditElementBase and stores the count in TotalCount, whose setter
 * also refreshes the TotalCountShown label. IsCounting is set before the count and cleared after
 * it, so bound views can show a busy state.
 */
namespace BatMobile.Site.Audit.Stats
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Site.Audit.Elements;
    using Site.Stats.Avancement;

    public class AuditAdvanceViewModel : AdvanceViewModelBase
    {
        #region Properties

        private int _totalCount;
        public int TotalCount
        {
            get => _totalCount;
            set
            {
                _totalCount = value;
                OnPropertyChanged(nameof(TotalCount));
                // TotalCountShown is computed from _totalCount, so it needs its own notification
                // whenever the count changes.
                OnPropertyChanged(nameof(TotalCountShown));
            }
        }

        public string TotalCountShown => $"{Wording.Audit.total} {_totalCount}";

        public override AdvanceMode AdvanceMode => AdvanceMode.Total;

        #endregion

        #region Functions

        public override async Task SetAvancementAsync(Func<Task<IEnumerable>> getItems, CancellationToken ct = default)
        {
            IsCounting = true;

            TotalCount = (await getItems()).Cast<AuditElementBase>().Count();

            IsCounting = false;
        }

        #endregion
    }
}
