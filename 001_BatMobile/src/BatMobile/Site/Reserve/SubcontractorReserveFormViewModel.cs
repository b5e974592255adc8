/*
 * Runs the reserve edit form for a subcontractor, with a description tab backed by the edition
 * view model, a history tab and a plan-information command. InitNewForm wires these tabs and the
 * command and attaches the description change handler, which UnloadAsync detaches. LoadVMAsync
 * then resolves the reserve's root site, loads the description and evaluates whether the plan
 * command can run. Cancelling asks for confirmation only when the description has changes.
 * Successful validation adds an action item to the shared local history, flagged for refreshing
 * the next reserves when the state moves into or out of Validated or Aborted.
 */
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.Resolver;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Navigation;
using BatMobile.SDK.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve.FormTabs.History;
using SReserves = BatMobile.Site.Reserve.ReserveModules;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve
{
    using Wording = BatMobile.Wording.Skeleton;
    public class SubcontractorReserveFormViewModel : ReserveFormViewModel
    {
        public SubcontractorReserveFormViewModel(ReserveEditionSubcontractorViewModel reserveVM, ReserveAccessServiceBase accessService, DocumentEditionSequenceManager sequenceManager = null) 
            : base(reserveVM, accessService, sequenceManager)
        {
            // Links the edition view model back to this form so it can reach its parent.
            reserveVM.InitSubFormViewModel(this);
        }

        protected override void InitNewForm(ReserveEditionViewModelBase reserveVM)
        {
            _reserve = reserveVM.Model;

            // InitNewForm receives the base edition type, so only a subcontractor edition view
            // model is linked back to this form.
            if (reserveVM is ReserveEditionSubcontractorViewModel stVM)
            {
                stVM.InitSubFormViewModel(this);
            }

            // The plan info command is enabled only when OBVOBEX is enabled on the defect's root site
            // and the edition view model has a plan. IsLoading brackets the navigation.
            _planInfoCommandHelper = new AsyncCanExecuteCommandHelper(async () =>
            {
                 IsLoading = true;
                    await PlanHelper.NavigateToPlanInformationsAsync(reserveVM.Plan, _reserveAccessService);
                 IsLoading = false;
            }, async () =>
            {
                // The OBVOBEX check is made against the reserve's root site, not the site held in
                // _site, which may not be loaded yet.
                var site = await _reserve.GetRootAsync();
                return await ApplicationModule.OBVOBEX.IsEnabledAsync(site) && reserveVM.Plan != null;
            });
    
            DescriptionVM = reserveVM;
            // This subscription is removed in UnloadAsync, and without that the form would keep
            // receiving change events.
            DescriptionVM.FormValuesChanged += _descriptionVMFormValuesChangedHandler.Handler;

            HistoryVM = new HistoryTabViewModel(_reserve, null, () => false);
        }

        protected override async Task<bool> GetHasChangedState()
        {
            return await DescriptionVM.HasChanged();
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            // Order matters: the root site first, then the description, then the plan command's
            // can-execute value. ChangeCanExecute is raised afterwards so the bound control reads
            // the new value.
            _site = await _reserve.GetRootAsync();

            await LoadDescriptionAsync();

            await _planInfoCommandHelper.LoadCanExecute();
            OpenPlanInfosCommand.ChangeCanExecute();
        }

        protected override async Task<bool> CancelFormPageAsync()
        {
            // IsLoading stays set during the confirmation prompt. Answering no leaves the form
            // open and returns false.
            IsLoading = true;

            bool hasNavigated = false;

            if (await DescriptionVM.HasChanged())
            {
                bool result = await Messager.MessageAsync(Wording.cancelNavFormCancelModifTitle, Wording.cancelNavFormCancelModif, Wording.yes, Wording.no);

                if (result)
                {
                    await DescriptionVM.CancelAsync();
                    await GoBack(DocumentAction.Cancelled);
                    hasNavigated = true;
                }
            }
            else
            {
                await GoBack(DocumentAction.Cancelled);
                hasNavigated = true;
            }

            IsLoading = false;

            return hasNavigated;
        }

        protected override async Task<ReserveActionItem> GetCurrentReserveActionItem(DocumentAction action)
        {
            // OPR reserves are recorded with their plan id and GDC reserves with their IdBien. Any
            // other type yields null, which ValidateCurrentFormAsync still adds to the history.
            if (_reserve is ReserveOprModel iResOpr)
            {
                return new ReserveActionItem(_reserve, iResOpr.IdPlan, action);
            }
            else if (_reserve is ReserveGdcModel iResGdc)
            {
                return new ReserveGdcActionItem(_reserve, iResGdc.IdBien, null, null, null, action);
            }

            return null;
        }

        protected override ReserveEditionViewModelBase GetNewEditionVM(ReserveModelBase reserve)
        {
            // The resolver visits the reserve and returns the subcontractor edition view model
            // matching its concrete type.
            return reserve.Accept(new ReserveEditionSubcontractorViewModelResolver(_reserveAccessService as ReserveAccessServiceBase));
        }

        protected override Task UnloadAsync()
        {
            DescriptionVM.FormValuesChanged -= _descriptionVMFormValuesChangedHandler.Handler;
            // Nothing else needs releasing, so an already completed task is returned.
            return Task.FromResult(true);
        }

        protected override async Task<(bool success, DocumentAction action)> ValidateCurrentFormAsync(bool createNext)
        {
            bool success = false;
            // Compares the state before and after editing. Raised to Validated sets the first
            // flag, Aborted to Corrected sets the second, and Raised to Corrected sets neither.
            bool stateToCorrectedOrAborted = DescriptionVM.OriginalModel.State != (int)ReserveState.Validated && DescriptionVM.OriginalModel.State != (int)ReserveState.Aborted && (DescriptionVM.Model.State == (int)ReserveState.Validated || DescriptionVM.Model.State == (int)ReserveState.Aborted);
            bool stateFromCorrectedOrAborted = (DescriptionVM.OriginalModel.State == (int)ReserveState.Validated || DescriptionVM.OriginalModel.State == (int)ReserveState.Aborted) && DescriptionVM.Model.State != (int)ReserveState.Validated && DescriptionVM.Model.State != (int)ReserveState.Aborted;
            bool mustRefreshNextDefects = stateToCorrectedOrAborted || stateFromCorrectedOrAborted;

            DocumentAction reserveAction = DocumentAction.None;
            if (await DescriptionVM.ValidateAsync())
            {
                // The flags are combined with OR, so one action can carry both Modified and
                // RefreshNext, and it stays None when neither applies.
                reserveAction |= HasChanged ? DocumentAction.Modified : DocumentAction.None;
                reserveAction |= mustRefreshNextDefects ? DocumentAction.RefreshNext : DocumentAction.None;
                ReserveFormViewModel.ActionsLocalHistory.Add(await GetCurrentReserveActionItem(reserveAction));

                success = true;
            }

            // When description validation fails, this returns false with None and records nothing
            // in the history.
            return (success, reserveAction);
        }

    }    
}
