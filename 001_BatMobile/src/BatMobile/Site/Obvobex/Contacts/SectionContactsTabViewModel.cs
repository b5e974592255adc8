/*
 * Contacts tab for a set of plans, merging their residence type and property type into single
 * values. InitializeMatches passes each plan's infos through ObvobexTools.CopyIfEquals, then hands
 * the same plans to the owner, tenant and manager sub view models. Setting TypeResidence flags a
 * change, and ApplyChangesAsync writes that type and each sub view model's recorded changes into
 * an editor, then saves. The overload taking several editors runs this for all of them
 * concurrently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Utils;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Site.Clients.SharedAreas;
using BatMobile.Skeleton;
using BatMobile.Wording;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.Forms.Core;

namespace BatMobile.Site.Obvobex.Contacts
{
    public class SectionContactsTabViewModel : ContactsTabViewModel, ISectionTabViewModel
    {
        #region Properties

        private TypeResidence _typeResidence;
        private bool _typeResidenceChanged;
        private bool _typeResidenceInitialized;
        public override BienEnum BienType { get => _bienType; }
        private BienEnum _bienType;
        private bool _bienTypeInitialized;

        /// <summary>
        /// Only a real change sets the flag and raises notifications, so assigning the same value
        /// keeps HasChanged false.
        /// </summary>
        public override TypeResidence TypeResidence
        {
            get { return _typeResidence; }
            set
            {
                if (_typeResidence != value)
                {
                    _typeResidence = value;
                    _typeResidenceChanged = true;

                    OnPropertyChanged(nameof(TypeResidence));
                    OnValuesChanged();
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Each sub view model gets a callback to OnValuesChanged so its edits refresh this tab.
        /// </summary>
        public SectionContactsTabViewModel(PartBaseModel part, SharedAreasContacts sharedAreasContacts, IAccessService accessService, InfosEditionViewModelBase infosEVM) : base(part, sharedAreasContacts, accessService, infosEVM)
        {
            ProprietairesVM = new SectionProprietairesViewModel(this, () => OnValuesChanged(), accessService);
            LocatairesVM = new SectionLocatairesViewModel(this, () => OnValuesChanged());
            GestionnairesVM = new SectionGestionnairesViewModel(this, () => OnValuesChanged(), accessService);
        }

        #endregion

        #region Methods

        /// <summary>
        /// BienType here reads _bienType, so the new type is stored before the base refresh runs.
        /// </summary>
        public override void RefreshOnTypeChanged(BienEnum bien)
        {
            _bienType = bien;
            base.RefreshOnTypeChanged(bien);
        }

        ////ContactsTab
        public async Task ApplyChangesAsync(PlanInfosEditor planInfosEditor)
        {
            //Type résidence
            if (_typeResidenceChanged)
            {
                // Written only when the user changed it, so otherwise each plan keeps its own
                // residence type.
                planInfosEditor.SetTypeResidence(TypeResidence);
            }

            //Propriétaires
            ProprietairesVM.ApplyProprietairesChanges(planInfosEditor);

            //Locataires
            LocatairesVM.ApplyLocatairesChanges(planInfosEditor);

            //Gestionnaires
            GestionnairesVM.ApplyGestionnairesChanges(planInfosEditor);

            //Save
            await planInfosEditor.SaveChangesAsync().NoSync();
        }

        public void InitializeMatches(IEnumerable<PlanInfos> plansInfos)
        {
            foreach (PlanInfos planInfo in plansInfos)
            {
                // Assigns the fields directly, bypassing the setter, so loading does not mark
                // TypeResidence as changed.
                _typeResidence = ObvobexTools.CopyIfEquals(_typeResidence, planInfo.TypeResidence, ref _typeResidenceInitialized);
                _bienType = ObvobexTools.CopyIfEquals(_bienType, planInfo.BienType, ref _bienTypeInitialized);
            }

            (ProprietairesVM as SectionProprietairesViewModel).InitializeMatches(plansInfos);
            (LocatairesVM as SectionLocatairesViewModel).InitializeMatches(plansInfos);
            (GestionnairesVM as SectionGestionnairesViewModel).InitializeMatches(plansInfos);
            // Null when no listed entry matches the merged type.
            SelectedTypeResidence = TypesResidence.FirstOrDefault(tr => tr.TypeResidence == TypeResidence);
            OnPropertyChanged(nameof(TypeResidence));
            OnPropertyChanged(nameof(SelectedTypeResidence));
            RefreshValues();
        }

        ////ContactsTab
        public override bool HasChanged(PlanInfos source)
        {
            // The source is not used; changes are tracked by the flag and the sub view models'
            // histories.
            return _typeResidenceChanged || ProprietairesVM.HasChanged || LocatairesVM.HasChanged || GestionnairesVM.HasChanged;
        }

        ////Section adapter
        public async Task ApplyChangesAsync(IEnumerable<PlanInfosEditor> planInfosEditors)
        {
            // Every editor receives the same recorded changes, and the tasks run concurrently.
            List<Task> applyChangesTasks = planInfosEditors.Select((planInfosEditor) => ApplyChangesAsync(planInfosEditor)).ToList();
            await Task.WhenAll(applyChangesTasks).NoSync();
        }
        #endregion
    }
}
