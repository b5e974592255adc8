/*
 * Counts reserve items by state for a progress display. SetAvancementAsync takes a delegate that
 * supplies the items and keeps them as a list. It tallies the items on the thread pool, skipping
 * those marked ToDelete, then writes the four totals through their properties. Each property
 * setter raises change notifications for both the raw count and its display string. IsCounting is
 * true while this work runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using BatMobile.Site.Reserve.Base;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Users;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Stats.Avancement
{
    public class AdvanceViewModel : AdvanceViewModelBase
    {
        #region Properties

        #region Notifier Properties
        private int _raisedCount;
        private int _correctedCount;
        private int _validatedCount;
        private int _pendingCount;

        public int PendingCount
        {
            get
            {
                return _pendingCount;
            }
            set
            {
                // The matching Shown property is computed from this field, so it must be notified
                // as well for bound views to refresh.
                _pendingCount = value;

                OnPropertyChanged(nameof(PendingCount));
                OnPropertyChanged(nameof(PendingCountShown));
            }
        }


        public int RaisedCount 
        {
            get 
            { 
                return _raisedCount;
            }
            set 
            {
                _raisedCount = value;

                OnPropertyChanged(nameof(RaisedCount));
                OnPropertyChanged(nameof(RaisedCountShown));
            }
        }

        public int CorrectedCount 
        {
            get 
            { 
                return _correctedCount; 
            }
            set 
            {
                _correctedCount = value;

                OnPropertyChanged(nameof(CorrectedCount));
                OnPropertyChanged(nameof(CorrectedCountShown));
            }
        }

        public int ValidatedCount 
        {
            get 
            { 
                return _validatedCount; 
            }
            set 
            {
                _validatedCount = value;

                OnPropertyChanged(nameof(ValidatedCount));
                OnPropertyChanged(nameof(ValidatedCountShown));
            }
        }

        #endregion

        /// <summary>
        /// Computed on every read from the backing field, with no notification of its own; the
        /// count setters raise it.
        /// </summary>
        public string PendingCountShown => GetShownCount(_pendingCount);

        public string RaisedCountShown => GetShownCount(_raisedCount);

        public string CorrectedCountShown => GetShownCount(_correctedCount);

        public string ValidatedCountShown => GetShownCount(_validatedCount);

        /// <summary>
        /// Read from the session user on each access, and no change notification is raised for it.
        /// </summary>
        public bool IsNotSubcontractor => !Session.CurrentUser.IsSubcontractor();

        #endregion

        #region Fields
        /// <summary>
        /// Holds the list from the last SetAvancementAsync call, so the items stay available after
        /// counting.
        /// </summary>
        protected IEnumerable<ReserveModelBase> _currentDataList;
        #endregion

        #region Constructors

        public AdvanceViewModel() : base()
        {
        }

        #endregion

        #region Methods

        public override async Task SetAvancementAsync(Func<Task<IEnumerable>> getItems, CancellationToken ct = default)
        {
            IsCounting = true;

            // Cast is lazy and ToList forces it, so getItems runs once and any item that is not a
            // ReserveModelBase throws InvalidCastException here.
            _currentDataList = (await getItems()).Cast<ReserveModelBase>().ToList();

            var correctedCount = 0;
            var raisedCount = 0;
            var validatedCount = 0;
            var pendingCount = 0;

            // Totals go into locals and are copied to the properties only after this await. On
            // cancellation the exception leaves the method before those assignments, so the
            // previous counts stay unchanged.
            await Task.Run(async () =>
            {
                foreach (var item in _currentDataList)
                {
                    // Checked before each item, so a long list can stop partway through.
                    ct.ThrowIfCancellationRequested();

                    if (item.ToDelete)
                        continue;

                    var state = await item.GetStateAsync();

                    // States other than these four are not counted. For example, the items Raised,
                    // Raised, Validated and a ToDelete Corrected give Raised 2, Validated 1,
                    // Corrected 0 and Pending 0.
                    switch (state)
                    {
                        case (int)ReserveState.Raised:
                            raisedCount++;
                            break;

                        case (int)ReserveState.Corrected:
                            correctedCount++;
                            break;

                        case (int)ReserveState.Validated:
                            validatedCount++;
                            break;

                        case (int)ReserveState.Pending:
                            pendingCount++;
                            break;
                    }
                }

            }, ct);

            // Each assignment goes through its setter so that both the count and its display
            // string notify.
            RaisedCount = raisedCount;
            CorrectedCount = correctedCount;
            ValidatedCount = validatedCount;
            PendingCount = pendingCount;

            IsCounting = false;
        }

        #endregion
    }
}
