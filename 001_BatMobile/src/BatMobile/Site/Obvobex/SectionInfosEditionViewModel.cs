/*
 * Edits information for a whole section through a set of tab view models and carries the edits
 * down to each plan under that section. The constructor builds one tab view model per topic for
 * the section. Preloading reads each plan's infos so the tabs can match against them. Loading
 * gathers one editor per plan. After the user confirms, validation has every tab write into those
 * shared editors, then saves each plan's infos. Validation depends on LoadVMAsync having filled
 * the editor list for the current plans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Site.Clients.SharedAreas;
using BatMobile.Site.Obvobex.ElementRemis;
using BatMobile.Skeleton.Navigation;
using BatMobile.Utils;
using MoreLinq;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.Obvobex.Compteurs;
using BatMobile.Site.Obvobex.Statut;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Skeleton;
using BatMobile.Site.Obvobex.Synthese;
using BatMobile.Site.Obvobex.Bien;
using BatMobile.Site.Obvobex.Vente;
using BatMobile.Site.Obvobex.Paiement;
using BatMobile.Site.Obvobex.Livraison;
using BatMobile.Site.Obvobex.Contacts;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Obvobex
{
    public class SectionInfosEditionViewModel : InfosEditionViewModelBase
    {
        /// <summary>
        /// One editor per child plan, filled by LoadVMAsync and passed to every tab's
        /// ApplyChangesAsync during validation.
        /// </summary>
        protected List<PlanInfosEditor> _planInfosEditors;
        /// <summary>
        /// Reinterprets the base part as a section and yields null when the part is not a
        /// SectionBaseModel.
        /// </summary>
        protected new SectionBaseModel _section => _part as SectionBaseModel;
        public override string NavigationId => "section_infos";

        public SectionInfosEditionViewModel(
            SiteModel site,
            SectionBaseModel section,
            SharedAreasContacts sharedAreasContacts,
            IAccessService accessService)
            : base(site, section, accessService)
        {
            _planInfosEditors = new List<PlanInfosEditor>();

            SyntheseTabVM = new SectionSyntheseTabViewModel(_section, _accessService);
            StatutTabVM = new SectionStatutTabViewModel(_section, _accessService);
            CompteursTabVM = new SectionCompteursTabViewModel(section, _accessService);
            VenteTabVM = new SectionVenteTabViewModel(_section, _accessService);
            PaiementTabVM = new SectionPaiementTabViewModel(_section, _accessService);
            BienTabVM = new SectionBienTabViewModel(_section, _accessService);
            LivraisonTabVM = new SectionLivraisonTabViewModel(_section, _accessService);
            ElementsRemisTabVM = new SectionElementsRemisTabViewModel(_section, _accessService);
            ContactsTabVM = new SectionContactsTabViewModel(_section, sharedAreasContacts, _accessService, this);

            BienTabVM.BienTypeChanged += BienTabVM_BienTypeChanged;
        }

        /// <summary>
        /// Allows a report only if the base allows it. The PV reports for Livraison, Anticipe and
        /// Cles also need a contacts tab and a non-PSLA residence, while PVClesPsla needs a PSLA
        /// residence. For example, a PSLA residence enables PVClesPsla and disables PVCles. With no
        /// contacts tab, the PSLA check is false, so PVClesPsla is refused.
        /// </summary>
        protected override bool CanExportReservesReport(BatMobile.Export.Options.Report report)
        {
            bool isResidenceTypePsla = ContactsTabVM?.TypeResidence == TypeResidence.Psla;

            return base.CanExportReservesReport(report) && report switch {
                BatMobile.Export.Options.Report.PVLivraison
                or BatMobile.Export.Options.Report.PVAnticipe
                or BatMobile.Export.Options.Report.PVCles => ContactsTabVM != null && !isResidenceTypePsla,
                BatMobile.Export.Options.Report.PVClesPsla => isResidenceTypePsla,
                _ => true,
            };
        }

        protected override async Task PreLoadTabsAsync()
        {
            await base.PreLoadTabsAsync();

            var plans = await _section.GetChildrenOfTypeAsync<PlanModel>(default);
            var plansInfos = await Task.WhenAll(plans.Select(plan => plan.GetPlanInfosAsync()).ToList());

            // Every tab must implement ISectionTabViewModel, or the cast gives null and the call
            // throws. The export command's state is refreshed afterwards because the residence
            // type that drives CanExportReservesReport may only be known after matching.
            AllTabs.ForEach((tab) => (tab as ISectionTabViewModel).InitializeMatches(plansInfos));

            ((MutexAsyncCommand)ExportReportCommand)?.ChangeCanExecute();
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            await base.LoadVMAsync(initData, ct);

            var plans = await _section.GetChildrenOfTypeAsync<PlanModel>(default);

            // Clearing first keeps a repeated load from piling editors from earlier loads onto the
            // new ones.
            _planInfosEditors.Clear();
            _planInfosEditors.AddRange(await Task.WhenAll(plans
                .Select(plan => PlanInfosEditor.GetOrCreateEditorAsync(plan.IdRoot, plan.Id)).ToList()));
        }

        /// <summary>
        /// Cancelling needs no undo here and completes at once.
        /// </summary>
        protected override Task CancelTabsEditionAsync()
        {
            return Task.FromResult(true);
        }

        protected override async Task ValidateTabsEditionAsync()
        {
            var saveConfirmation = await Messager.MessageAsync(Wording.Skeleton.confirm, Wording.Business.obvobexSectionValidation,
                Wording.Skeleton.yes, Wording.Skeleton.no);

            // If the user declines, no tab applies changes and nothing is saved.
            if (!saveConfirmation)
                return;

            var plans = await _section.GetChildrenOfTypeAsync<PlanModel>(default).NoSync();

            // Each tab writes into the same editor list in this fixed order, one at a time. The
            // Statut tab also receives the plans themselves.
            await (CompteursTabVM as SectionCompteursTabViewModel).ApplyChangesAsync(_planInfosEditors);
            await (StatutTabVM as SectionStatutTabViewModel).ApplyChangesAsync(_planInfosEditors, plans);
            await (VenteTabVM as SectionVenteTabViewModel).ApplyChangesAsync(_planInfosEditors);
            await (PaiementTabVM as SectionPaiementTabViewModel).ApplyChangesAsync(_planInfosEditors);
            await (ElementsRemisTabVM as SectionElementsRemisTabViewModel).ApplyChangesAsync(_planInfosEditors);
            await (LivraisonTabVM as SectionLivraisonTabViewModel).ApplyChangesAsync(_planInfosEditors);
            await (BienTabVM as SectionBienTabViewModel).ApplyChangesAsync(_planInfosEditors);
            await (ContactsTabVM as SectionContactsTabViewModel).ApplyChangesAsync(_planInfosEditors);

            // Plan infos are read only after every tab has applied its changes. All plans are then
            // saved in parallel, and validation finishes only once each save has completed.
            var plansInfos = await Task.WhenAll(plans.Select(plan => plan.GetPlanInfosAsync()).ToList()).NoSync();

            var saveTasks = plansInfos.Select((planInfos) => planInfos.Save()).ToList();

            await Task.WhenAll(saveTasks).NoSync();
        }
    }
}
