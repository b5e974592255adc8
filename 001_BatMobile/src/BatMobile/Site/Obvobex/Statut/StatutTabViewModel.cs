/*
 * A tab view model that edits a plan's reception and delivery status, along with each date and
 * date mode, by reading and writing the PlanInfos object held by the base class. Each setter
 * ignores equal values, then raises a property change and calls OnValuesChanged. Commands built in
 * Initialize flip the flags or change date modes, can run only while IsEditable is true, and are
 * refreshed by IsEditableChanged. Toggling delivery asks the user to confirm a migration and
 * stores the answer in MigrationPlanned. ValidateEditionAsync writes all six values to the editor,
 * saves them, and then applies the planned migration.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Skeleton;
using BatMobile.Wording;

namespace BatMobile.Site.Obvobex.Statut
{
    public class StatutTabViewModel : TabViewModelBase
    {
        /// <summary>
        /// Starts as None and is overwritten by each delivery confirmation, so only the last answer
        /// given before validation is applied.
        /// </summary>
        public MigrationStatus MigrationPlanned { get; set; } = MigrationStatus.None;

        #region Hebergement

        public virtual bool IsReceived
        {
            get => _planInfos.IsReceived;
            set
            {
                // This equality guard stops a repeated value from raising notifications or calling
                // OnValuesChanged.
                if (_planInfos.IsReceived == value)
                {
                    return;
                }

                _planInfos.IsReceived = value;
                OnPropertyChanged(nameof(IsReceived));
                OnValuesChanged();
            }
        }

        public virtual System.DateTime? DateReception
        {
            get => _planInfos.DateReception;
            set
            {
                if (_planInfos.DateReception == value)
                {
                    return;
                }

                _planInfos.DateReception = value;
                OnPropertyChanged(nameof(DateReception));
                OnValuesChanged();
            }
        }

        public virtual DateModes DateReceptionMode
        {
            get => _planInfos.DateReceptionMode;
            set
            {
                if (_planInfos.DateReceptionMode == value)
                {
                    return;
                }

                _planInfos.DateReceptionMode = value;
                OnPropertyChanged(nameof(DateReceptionMode));
                OnValuesChanged();
            }
        }

        public Command   SwitchIsReceivedCommand      { get; set; }
        public Command<DateModes> ChangeDateReceptionModeCommand { get; set; }

        #endregion

        #region Livraison

        public virtual bool IsDelivered
        {
            get => _planInfos.IsDelivered;
            set
            {
                if (_planInfos.IsDelivered == value)
                {
                    return;
                }

                _planInfos.IsDelivered = value;
                OnPropertyChanged(nameof(IsDelivered));
                OnValuesChanged();
            }
        }

        public virtual System.DateTime? DateLivraison
        {
            get => _planInfos.DateLivraison;
            set
            {
                if (_planInfos.DateLivraison == value)
                {
                    return;
                }

                _planInfos.DateLivraison = value;
                OnPropertyChanged(nameof(DateLivraison));
                OnValuesChanged();
            }
        }

        public virtual DateModes DateLivraisonMode
        {
            get => _planInfos.DateLivraisonMode;
            set
            {
                if (_planInfos.DateLivraisonMode == value)
                {
                    return;
                }

                _planInfos.DateLivraisonMode = value;
                OnPropertyChanged(nameof(DateLivraisonMode));
                OnValuesChanged();
            }
        }

        public MutexAsyncCommand                    SwitchIsDeliveredCommand     { get; set; }
        public Command<DateModes> ChangeDateLivraisonModeCommand { get; set; }

        #endregion

        public StatutTabViewModel(PlanModel plan, PlanInfos planInfos, PlanInfosEditor planInfosEditor, IAccessService accessService)
            : base(plan, planInfos, planInfosEditor, accessService)
        {
        }

        /// <summary>
        /// This overload gives no PlanInfosEditor to the base, and ValidateEditionAsync casts the
        /// part to PlanModel, which yields null for other part types.
        /// </summary>
        public StatutTabViewModel(PartBaseModel part, IAccessService accessService)
            : base(part, accessService)
        {
        }

        #region Commands

        /// <summary>
        /// The mode is set first, and the date is then cleared under NoDate, so a NoDate mode never
        /// keeps an old date. The HasValue check avoids a pointless null assignment and its
        /// notification.
        /// </summary>
        private void ChangeDateLivraisonMode(DateModes dateMode)
        {
            DateLivraisonMode = dateMode;
            if (DateLivraisonMode == DateModes.NoDate
                && DateLivraison.HasValue)
            {
                DateLivraison = null;
            }
        }

        /// <summary>
        /// This follows the same order as ChangeDateLivraisonMode: switching reception to NoDate
        /// clears any existing reception date.
        /// </summary>
        private void ChangeDateReceptionMode(DateModes dateMode)
        {
            DateReceptionMode = dateMode;
            if (DateReceptionMode == DateModes.NoDate
                && DateReception.HasValue)
            {
                DateReception = null;
            }
        }

        private async Task SwitchDeliverStatusAsync()
        {
            // The flag flips before the confirmation dialog. Answering no only sets
            // MigrationPlanned to None, and IsDelivered stays toggled.
            IsDelivered = !IsDelivered;
            if (IsDelivered)
            {
                // An empty date or the NO_DATE_SELECTED marker is replaced by
                // DateTools.LocalTodayAtMidnightUtc with the mode set to Date. A real date already
                // set is kept.
                if (!DateLivraison.HasValue || DateLivraison == ApplicationServices.NO_DATE_SELECTED)
                {
                    DateLivraisonMode = DateModes.Date;
                    DateLivraison = DateTools.LocalTodayAtMidnightUtc();
                }

                await DeliverAsync();
            }
            else
            {
                await UndeliverAsync();
            }
        }

        private async Task DeliverAsync()
        {
            // The dialog has an empty title. Yes plans OprToObvobex, and no resets the plan to
            // None, replacing any earlier answer.
            if (await ApplicationServices.Messager.MessageAsync(string.Empty,
                MigrationStatus.OprToObvobex.GetTemporaryConfirmationString(),
                Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                MigrationPlanned = MigrationStatus.OprToObvobex;
            }
            else
            {
                MigrationPlanned = MigrationStatus.None;
            }
        }

        private async Task UndeliverAsync()
        {
            // This is the mirror of DeliverAsync: yes plans ObvobexToOpr, and no resets the plan
            // to None.
            if (await ApplicationServices.Messager.MessageAsync(string.Empty,
                MigrationStatus.ObvobexToOpr.GetTemporaryConfirmationString(),
                Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                MigrationPlanned = MigrationStatus.ObvobexToOpr;
            }
            else
            {
                MigrationPlanned = MigrationStatus.None;
            }
        }

        #endregion

        protected override void Initialize()
        {
            // Receiving is a plain synchronous toggle with no dialog. Delivery goes through
            // SwitchDeliverStatusAsync because it awaits user confirmation.
            SwitchIsReceivedCommand = new Command(() => IsReceived = !IsReceived, () => IsEditable);
            SwitchIsDeliveredCommand = new MutexAsyncCommand(SwitchDeliverStatusAsync, () => IsEditable);
            ChangeDateReceptionModeCommand = new Command<DateModes>(dm => ChangeDateReceptionMode(dm), _ => IsEditable);
            ChangeDateLivraisonModeCommand = new Command<DateModes>(dm => ChangeDateLivraisonMode(dm), _ => IsEditable);
        }

        /// <summary>
        /// The null-conditional calls cover the case where Initialize has not yet created the
        /// commands.
        /// </summary>
        protected override void IsEditableChanged()
        {
            ChangeDateLivraisonModeCommand?.ChangeCanExecute();
            ChangeDateReceptionModeCommand?.ChangeCanExecute();
            SwitchIsDeliveredCommand?.ChangeCanExecute();
            SwitchIsReceivedCommand?.ChangeCanExecute();
        }
        /// <summary>
        /// There is nothing to load, because every property reads straight from _planInfos.
        /// </summary>
        protected override Task LoadVMAsync() => Task.FromResult(true);

        /// <summary>
        /// MigrationPlanned is not compared. If delivery is toggled twice, IsDelivered matches the
        /// source again, this returns false, and the planned migration is skipped.
        /// </summary>
        public override bool HasChanged(PlanInfos source)
        {
            return IsReceived != source.IsReceived
                   || DateReception != source.DateReception
                   || DateReceptionMode != source.DateReceptionMode
                   || IsDelivered != source.IsDelivered
                   || DateLivraison != source.DateLivraison
                   || DateLivraisonMode != source.DateLivraisonMode;
        }

        public override async Task ValidateEditionAsync(PlanInfos source)
        {
            if (HasChanged(source))
            {
                _planInfosEditor.SetIsReceived(IsReceived);
                _planInfosEditor.SetDateReception(DateReception);
                _planInfosEditor.SetDateReceptionMode(DateReceptionMode);
                _planInfosEditor.SetIsDelivered(IsDelivered);
                _planInfosEditor.SetDateLivraison(DateLivraison);
                _planInfosEditor.SetDateLivraisonMode(DateLivraisonMode);
                // Saving comes before the migration, so if the save throws, no migration is
                // applied.
                await _planInfosEditor.SaveChangesAsync();

                await MigrationPlanned.ApplyMigrationAsync(_partModel as PlanModel);
            }
        }
    }
}
