/*
 * View model for one company's row in a multi-recipient follow-up list. It keeps a private copy of
 * that company's reserves and a state value that drives the row's icon and action label. Its
 * single command moves the row through two phases: the first run prepares a mail through a lazily
 * created service, and a later run from the Prepared or Completed state sends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Base;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Relance
{
    public class RelanceMultipleItemViewModel : ObservableObject
    {
        private readonly List<ReserveModelBase> _reserves;
        /// <summary>
        /// Stays null until the first prepare, then is reused for every later prepare and send.
        /// </summary>
        private ReserveRelanceService _relanceService;

        private RelanceMultipleItemState _relanceState;
        public RelanceMultipleItemState RelanceState
        {
            get => _relanceState;
            // Also raises change notifications for StateIcon and StateLabel, because both are
            // computed from this state and have no setters of their own.
            set
            {
                _relanceState = value;
                OnPropertyChanged(nameof(RelanceState));
                OnPropertyChanged(nameof(StateIcon));
                OnPropertyChanged(nameof(StateLabel));
            }
        }

        public string StateIcon
        {
            get
            {
                // Returns a glyph string for each state, or an empty string for any unlisted
                // value.
                switch (RelanceState)
                {
                    case RelanceMultipleItemState.InProgress: return "\uf021";
                    case RelanceMultipleItemState.InError: return "\uf6ac";
                    case RelanceMultipleItemState.Prepared: return "\uf1d8";
                    case RelanceMultipleItemState.Completed: return "\uf00c";
                    case RelanceMultipleItemState.NotCompleted: return "\uf6e3";
                    default: return string.Empty;
                }
            }
        }

        public string StateLabel
        {
            get
            {
                // The label names the next action the command will take, or is empty while a call
                // runs or after a send succeeds.
                switch (RelanceState)
                {
                    case RelanceMultipleItemState.InProgress: return string.Empty;
                    case RelanceMultipleItemState.InError: return Wording.Skeleton.retry;
                    case RelanceMultipleItemState.Prepared: return Wording.Skeleton.send;
                    case RelanceMultipleItemState.Completed: return string.Empty;
                    case RelanceMultipleItemState.NotCompleted: return Wording.Skeleton.relanceMultiplePrepare;
                    default: return string.Empty;
                }
            }
        }

        public string EntrepriseName { get; set; }

        public MutexAsyncCommand SendRelanceCommand { get; set; }

        public RelanceMultipleItemViewModel(string entrepriseName, IEnumerable<ReserveModelBase> reserves)
        {
            // Copies the sequence once, so later changes to the caller's collection do not affect
            // this row.
            _reserves = new List<ReserveModelBase>(reserves);
            EntrepriseName = !string.IsNullOrEmpty(entrepriseName) ? entrepriseName : Wording.Business.noValue;
            SendRelanceCommand = new MutexAsyncCommand(SendRelanceAsync);
        }

        public async Task SendRelanceAsync()
        {
            // Completed is included so the mail can be sent again. If no service has been prepared
            // yet, the send counts as failed and the state becomes InError.
            if (RelanceState == RelanceMultipleItemState.Prepared || RelanceState == RelanceMultipleItemState.Completed)
            {
                RelanceState = RelanceMultipleItemState.InProgress;
                var completed = _relanceService != null && await _relanceService.SendRelanceMailAsync();
                RelanceState = completed ? RelanceMultipleItemState.Completed : RelanceMultipleItemState.InError;
            }
            else
            {
                RelanceState = RelanceMultipleItemState.InProgress;
                // Creates the service only once, with the reserves sorted by Number. A retry
                // reuses the same instance.
                _relanceService = _relanceService ?? new ReserveRelanceService(
                        _reserves.OrderBy(r => r.Number)
                    );

                var prepared = await _relanceService.PrepareMailAsync();
                RelanceState = prepared ? RelanceMultipleItemState.Prepared : RelanceMultipleItemState.InError;
            }
        }
    }
}
