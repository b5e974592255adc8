/*
 * Backs a status tab that shows and edits reception and delivery data for one or several plans at
 * once. `InitializeMatches` merges the plans' values into the backing fields without marking them
 * changed. The setters then record user edits in per-field change flags. `ApplyChangesAsync`
 * writes only the flagged fields to each plan's editor and saves it. One overload then runs the
 * planned migration for each plan after all saves complete.
 */
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Obvobex.Statut
{
    public class SectionStatutTabViewModel : StatutTabViewModel, ISectionTabViewModel
    {
        #region Champs de base

        private bool _isReceived;
        private bool _isDelivered;
        private DateTime? _dateReception;
        private DateTime? _dateLivraison;
        private DateModes _dateReceptionMode;
        private DateModes _dateLivraisonMode;

        /// <summary>
        /// Evaluated on each access. It is null when the part is not a `SectionBaseModel`.
        /// </summary>
        protected SectionBaseModel _section => _partModel as SectionBaseModel;

        #endregion

        #region Propriétés

        #region IsReceived

        /// <summary>
        /// Like the other five status properties, the setter acts only on a real change. It sets
        /// the matching change flag, notifies bindings, then calls `OnValuesChanged`. Assigning the
        /// current value does nothing.
        /// </summary>
        public override bool IsReceived
        {
            get => _isReceived;
            set
            {
                if (_isReceived != value)
                {
                    _isReceived = value;
                    _isReceivedChanged = true;
                    OnPropertyChanged();
                    OnValuesChanged();
                }
            }
        }

        #endregion

        #region DateReception

        /// <summary>
        /// Compares nullable dates with `!=`, so a switch between null and a date counts as a
        /// change.
        /// </summary>
        public override DateTime? DateReception
        {
            get => _dateReception;
            set
            {
                if (_dateReception != value)
                {
                    _dateReception = value;
                    _dateReceptionChanged = true;
                    OnPropertyChanged();
                    OnValuesChanged();
                }
            }
        }

        #endregion

        #region DateReceptionMode

        public override DateModes DateReceptionMode
        {
            get => _dateReceptionMode;
            set
            {
                if (_dateReceptionMode != value)
                {
                    _dateReceptionMode = value;
                    _dateReceptionModeChanged = true;
                    OnPropertyChanged();
                    OnValuesChanged();
                }
            }
        }

        #endregion

        #region IsDelivered

        public override bool IsDelivered
        {
            get => _isDelivered;
            set
            {
                if (_isDelivered != value)
                {
                    _isDelivered = value;
                    _isDeliveredChanged = true;
                    OnPropertyChanged();
                    OnValuesChanged();
                }
            }
        }

        #endregion

        #region DateLivraison

        public override DateTime? DateLivraison
        {
            get => _dateLivraison;
            set
            {
                if (_dateLivraison != value)
                {
                    _dateLivraison = value;
                    _dateLivraisonChanged = true;
                    OnPropertyChanged();
                    OnValuesChanged();
                }
            }
        }

        #endregion

        #region DateLivraisonMode

        public override DateModes DateLivraisonMode
        {
            get => _dateLivraisonMode;
            set
            {
                if (_dateLivraisonMode != value)
                {
                    _dateLivraisonMode = value;
                    _dateLivraisonModeChanged = true;
                    OnPropertyChanged();
                    OnValuesChanged();
                }
            }
        }

        #endregion

        #region Détection de modifications

        /// <summary>
        /// These flags are set only by the property setters. They decide which fields
        /// `ApplyChangesAsync` writes and what `HasChanged` reports.
        /// </summary>
        private bool _isReceivedChanged;
        private bool _dateReceptionChanged;
        private bool _dateReceptionModeChanged;
        private bool _isDeliveredChanged;
        private bool _dateLivraisonChanged;
        private bool _dateLivraisonModeChanged;

        #endregion

        #region Aggregation

        #region Initialisées

        /// <summary>
        /// These flags are passed by reference to `ObvobexTools.CopyIfEquals`, one per field. That
        /// call keeps them across all the plans merged in one `InitializeMatches` pass.
        /// </summary>
        private bool _isReceivedInitialized;
        private bool _dateReceptionInitialized;
        private bool _dateReceptionModeInitialized;
        private bool _isDeliveredInitialized;
        private bool _dateLivraisonInitialized;
        private bool _dateLivraisonModeInitialized;

        #endregion

        #endregion

        #endregion

        #region Constructeurs

        /// <summary>
        /// No field is set here, so every value starts at its default until `InitializeMatches`
        /// runs.
        /// </summary>
        public SectionStatutTabViewModel(PartBaseModel part, IAccessService accessService) : base(part, accessService)
        {
        }
        

        #endregion

        #region Méthodes

        /// <summary>
        /// Only flagged fields are sent to the editor, so fields the user did not touch keep each
        /// plan's own value. For example, after editing only `IsReceived`, just `SetIsReceived` is
        /// called before the save.
        /// </summary>
        public async Task ApplyChangesAsync(PlanInfosEditor planInfosEditor)
        {
            if (_isReceivedChanged)
                planInfosEditor.SetIsReceived(IsReceived);
            if (_dateReceptionChanged)
                planInfosEditor.SetDateReception(DateReception);
            if (_dateReceptionModeChanged)
                planInfosEditor.SetDateReceptionMode(DateReceptionMode);
            if (_isDeliveredChanged)
                planInfosEditor.SetIsDelivered(IsDelivered);
            if (_dateLivraisonChanged)
                planInfosEditor.SetDateLivraison(DateLivraison);
            if (_dateLivraisonModeChanged)
                planInfosEditor.SetDateLivraisonMode(DateLivraisonMode);

            await planInfosEditor.SaveChangesAsync().NoSync();
        }

        /// <summary>
        /// The result depends only on the six change flags. The `source` argument is not read.
        /// </summary>
        public override bool HasChanged(PlanInfos source = null) =>
            _isReceivedChanged || _dateReceptionChanged || _dateReceptionModeChanged || _isDeliveredChanged ||
            _dateLivraisonChanged || _dateLivraisonModeChanged;

        /// <summary>
        /// Merges the values of several plans into one shared display. ObvobexTools.CopyIfEquals is
        /// given each running value, the plan's value and that field's initialized flag, one plan
        /// at a time.
        /// </summary>
        public void InitializeMatches(IEnumerable<PlanInfos> plansInfos)
        {
            // Each plan's values are folded into the running fields in the order the sequence
            // yields them.
            foreach (var planInfos in plansInfos)
            {
                // Writes the backing field directly rather than through the setter. The merge
                // therefore sets no change flag and raises no `OnValuesChanged`.
                _isReceived = ObvobexTools.CopyIfEquals(_isReceived, planInfos.IsReceived, ref _isReceivedInitialized);
                _dateReception =
                    ObvobexTools.CopyIfEquals(_dateReception, planInfos.DateReception, ref _dateReceptionInitialized);
                _dateReceptionMode = ObvobexTools.CopyIfEquals(_dateReceptionMode, planInfos.DateReceptionMode,
                    ref _dateReceptionModeInitialized);
                _isDelivered = ObvobexTools.CopyIfEquals(_isDelivered, planInfos.IsDelivered, ref _isDeliveredInitialized);
                _dateLivraison =
                    ObvobexTools.CopyIfEquals(_dateLivraison, planInfos.DateLivraison, ref _dateLivraisonInitialized);
                _dateLivraisonMode = ObvobexTools.CopyIfEquals(_dateLivraisonMode, planInfos.DateLivraisonMode,
                    ref _dateLivraisonModeInitialized);
            }

            // These notifications are needed because the merge bypassed the setters, which would
            // otherwise have raised them.
            OnPropertyChanged(nameof(IsReceived));
            OnPropertyChanged(nameof(DateReception));
            OnPropertyChanged(nameof(DateReceptionMode));
            OnPropertyChanged(nameof(IsDelivered));
            OnPropertyChanged(nameof(DateLivraison));
            OnPropertyChanged(nameof(DateLivraisonMode));
        }

        /// <summary>
        /// Starts one apply-and-save per editor and waits for all of them. Every editor receives
        /// the same flagged fields.
        /// </summary>
        public async Task ApplyChangesAsync(IEnumerable<PlanInfosEditor> planInfosEditors)
        {
            var applyChangesTasks = planInfosEditors.Select(planInfosEditor => ApplyChangesAsync(planInfosEditor))
                .ToList();
            await Task.WhenAll(applyChangesTasks).NoSync();
        }

        public async Task ApplyChangesAsync(IEnumerable<PlanInfosEditor> planInfosEditor,
            IEnumerable<PlanModel> plans)
        {
            // All editors are saved before any migration starts, because this call is awaited
            // first.
            await ApplyChangesAsync(planInfosEditor);
            // Migrations for all plans then run together, and the method finishes when the last
            // one completes.
            await Task.WhenAll(
                plans.Select(plan => MigrationPlanned.ApplyMigrationAsync(plan)).ToList()).NoSync();
        }

        #endregion
    }
}
