/*
 * Supplies static accessor functions that bind page controls to a BienViewModel and to its
 * SelectedPlan without reflection. Each bound property gets a reader that returns a pair of the
 * current value and a flag, and often a writer that stores a new value only when its target object
 * exists and then returns the view model. One or two selectors per property return the objects
 * that own it: the view model itself, or the view model and its SelectedPlan. Plan properties are
 * always reached through SelectedPlan, so they follow whichever plan is selected at the time.
 */
using System.IO;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Site.Plan.Mesure;
using HtmlAgilityPack;
using PCLStorage;
using Rg.Plugins.Popup.Services;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.GrillesCotation.View
{
    public partial class PlanGDCPage : ContentView
    {
        #region BINDINGS MANAGEMENT

        /// <summary>
        /// Reads PlansDisplayed into the first element, and the second element is true when it was
        /// read. A null view model yields the default pair (false, false), so a missing source
        /// differs from a real false. No writer is defined, so this value only flows from the view
        /// model.
        /// </summary>
        private static (bool hasValue, bool value) DontBindInputs(BienViewModel viewModel) => viewModel != null ? (viewModel.PlansDisplayed, true) : default;
        private static object DontBindInputsHandler(BienViewModel viewModel) => viewModel;

        /// <summary>
        /// Unlike most readers here, the flag stays true when the view model or plan is null: with
        /// vm null this returns (null, true), so a null stream is passed on as an actual value.
        /// </summary>
        private static (Stream hasValue, bool value) PlanSourceBinder(BienViewModel vm) => (vm?.SelectedPlan?.PlanSource, true);
        /// <summary>
        /// With no selected plan the new stream is dropped without error; the view model is
        /// returned either way.
        /// </summary>
        private static object PlanSourceBinder(BienViewModel vm, Stream newValue)
        {
            if (vm?.SelectedPlan != null)
                vm.SelectedPlan.PlanSource = newValue;
            return vm;
        }

        /// <summary>
        /// These two selectors return both objects on the path vm.SelectedPlan.PlanSource: the view
        /// model, which owns SelectedPlan, and the plan, which owns PlanSource.
        /// </summary>
        private static object PlanSourceHandler(BienViewModel vm) => vm;
        private static object PlanSourcePlanHandler(BienViewModel vm) => vm?.SelectedPlan;

        private static object CurrentPDFInfosExporterBidner(BienViewModel vm) => vm;

        /// <summary>
        /// A null view model gives (null, false); otherwise the current exporter, even if null,
        /// with true.
        /// </summary>
        private static (PdfInfosExporter hasValue, bool value) CurrentPDFInfosExporterBidner1(BienViewModel vm) => vm != null ? (vm.CurrentPDFInfosExporter, true) : default;
        private static object CurrentPDFInfosExporterBidner(BienViewModel vm, PdfInfosExporter newValue)
        {
            if (vm != null)
                vm.CurrentPDFInfosExporter = newValue;
            return vm;
        }

        private static object PointToMoveDocumentToHandler(BienViewModel viewModel) => viewModel;
        /// <summary>
        /// Returns the selected plan, which owns PointToMoveDocumentTo, while the handler above
        /// returns the view model that owns SelectedPlan.
        /// </summary>
        private static object PointToMoveDocumentToBinder(BienViewModel viewModel) => viewModel?.SelectedPlan;
        /// <summary>
        /// Point is a struct, so a missing view model or plan gives (Point(0,0), false) rather than
        /// a null value.
        /// </summary>
        private static (Point hasValue, bool value) PointToMoveDocumentToBinder1(BienViewModel viewModel) => viewModel?.SelectedPlan != null ? (viewModel.SelectedPlan.PointToMoveDocumentTo, true) : default;
        /// <summary>
        /// A point set while no plan is selected is lost, and later selecting a plan does not apply
        /// it.
        /// </summary>
        private static object PointToMoveDocumentToBinder(BienViewModel viewModel, Point newValue)
        {
            if (viewModel?.SelectedPlan != null)
                viewModel.SelectedPlan.PointToMoveDocumentTo = newValue;
            return viewModel;
        }

        /// <summary>
        /// With ViewerHeight at 480 this returns (480, true); with vm null it returns (0, false).
        /// </summary>
        private static (double hasValue, bool value) ViewerHeightBinder(BienViewModel vm) => vm != null ? (vm.ViewerHeight, true) : default;
        /// <summary>
        /// The writer lets the control push its measured height back into the view model; it does
        /// nothing on a null view model.
        /// </summary>
        private static object ViewerHeightBinder(BienViewModel vm, double newValue)
        {
            if (vm != null)
                vm.ViewerHeight = newValue;
            return vm;
        }

        private static object ViewerHeightHandler(BienViewModel vm) => vm;

        /// <summary>
        /// Same pattern as the height pair, applied to ViewerWidth.
        /// </summary>
        private static (double hasValue, bool value) ViewerWidthBinder(BienViewModel vm) => vm != null ? (vm.ViewerWidth, true) : default;
        private static object ViewerWidthBinder(BienViewModel vm, double newValue)
        {
            if (vm != null)
                vm.ViewerWidth = newValue;
            return vm;
        }

        private static object ViewerWidthHandler(BienViewModel vm) => vm;

        /// <summary>
        /// CanMovePlan lives on the selected plan; if no plan is selected the pair is (false,
        /// false).
        /// </summary>
        private static (bool hasValue, bool value) MovePlanBinder(BienViewModel viewModel) => viewModel?.SelectedPlan != null ? (viewModel.SelectedPlan.CanMovePlan, true) : default;

        /// <summary>
        /// Writes CanMovePlan of the plan selected at the time of the call, not of a plan selected
        /// later.
        /// </summary>
        private static object MovePlanBinder(BienViewModel viewModel, bool newValue)
        {
            if(viewModel?.SelectedPlan != null)
                viewModel.SelectedPlan.CanMovePlan = newValue;
            return viewModel;
        }

        private static object MovePlanHandler(BienViewModel viewModel) => viewModel;
        private static object MovePlanPlanHandler(BienViewModel viewModel) => viewModel?.SelectedPlan;

        /// <summary>
        /// Read-only pair: ConnectionDisabled has no writer here, and a null view model gives
        /// (false, false).
        /// </summary>
        private static (bool hasValue, bool value) ConnectionDisabledBinder(BienViewModel viewModel) => viewModel != null ? (viewModel.ConnectionDisabled, true) : default;
        private static object ConnectionDisabledHandler(BienViewModel viewModel) => viewModel;

        private static object DownloadAgainHandler(BienViewModel vm) => vm;
        private static object DownloadAgainBinder(BienViewModel vm) => vm?.SelectedPlan;
        /// <summary>
        /// The flag is always true, so a missing plan passes a null command rather than reporting
        /// no value.
        /// </summary>
        private static (Command hasValue, bool value) DownloadAgainBinder1(BienViewModel vm) => (vm?.SelectedPlan?.DownloadAgainCommand, true);
        private static object DownloadAgainBinder(BienViewModel vm, Command newValue)
        {
            if (vm?.SelectedPlan != null)
                vm.SelectedPlan.DownloadAgainCommand = newValue;
            return vm;
        }

        private static object SwitchToElementsCommandHandler(BienViewModel vm) => vm;
        private static object SwitchToElementsCommandBinder(BienViewModel vm) => vm?.SelectedPlan;
        /// <summary>
        /// Same shape as the download reader: always true, with a null command when no plan is
        /// selected.
        /// </summary>
        private static (MutexAsyncCommand hasValue, bool value) SwitchToElementsCommandBinder1(BienViewModel vm) => (vm?.SelectedPlan?.SwitchToElementsCommand, true);
        private static object SwitchToElementsCommandBinder(BienViewModel vm, MutexAsyncCommand newValue)
        {
            if (vm?.SelectedPlan != null)
                vm.SelectedPlan.SwitchToElementsCommand = newValue;
            return vm;
        }

        /// <summary>
        /// IsInAddMode has both a reader and a writer, so a control can switch add mode on the view
        /// model.
        /// </summary>
        private static (bool hasValue, bool value) IsInAddModeBinder(BienViewModel viewModel) => viewModel != null ? (viewModel.IsInAddMode, true) : default;
        private static object IsInAddModeBinder(BienViewModel viewModel, bool newValue)
        {
            if (viewModel != null)
                viewModel.IsInAddMode = newValue;
            return viewModel;
        }

        private static object IsInAddModeHandler(BienViewModel viewModel) => viewModel;

        /// <summary>
        /// ShowAddButton is read-only here; ShowAddButtonBinder1 below reads the same property.
        /// </summary>
        private static (bool hasValue, bool value) ShowAddButtonBinder(BienViewModel vm) => vm != null ? (vm.ShowAddButton, true) : default;
        private static object ShowAddButtonHandler(BienViewModel vm) => vm;

        private static object ShowAddButtonsBinder(BienViewModel vm) => vm;

        /// <summary>
        /// ShowAddButtons is a separate property from ShowAddButton; a null view model gives
        /// (false, false).
        /// </summary>
        private static (bool hasValue, bool value) ShowAddButtonsBinder1(BienViewModel vm) => vm != null ? (vm.ShowAddButtons, true) : default;

        /// <summary>
        /// Reads and writes OpenCloseMessageCommand, the same property as the
        /// OpenCloseMessageCommand accessors below.
        /// </summary>
        private static (Command hasValue, bool value) AddMessageCommandBinder(BienViewModel viewModel) => viewModel != null ? (viewModel.OpenCloseMessageCommand, true) : default;

        private static object AddMessageCommandBinder(BienViewModel vm, Command newValue)
        {
            if (vm != null)
                vm.OpenCloseMessageCommand = newValue;
            return vm;
        }

        private static object AddMessageCommandHandler(BienViewModel vm) => vm;


        private static (Command hasValue, bool value) CancelInputModeCommandBinder(BienViewModel viewModel) => viewModel != null ? (viewModel.CancelInputModeCommand, true) : default;

        private static object CancelInputModeCommandBinder(BienViewModel vm, Command newValue)
        {
            if (vm != null)
                vm.CancelInputModeCommand = newValue;
            return vm;
        }

        private static object CancelInputModeCommandHandler(BienViewModel vm) => vm;

        /// <summary>
        /// Despite its name, this pair reads and writes CreateWithoutPositionCommand.
        /// </summary>
        private static (Command hasValue, bool value) CreateReserveCommandBinder(BienViewModel viewModel) => viewModel != null ? (viewModel.CreateWithoutPositionCommand, true) : default;

        private static object CreateReserveCommandBinder(BienViewModel vm, Command newValue)
        {
            if (vm != null)
                vm.CreateWithoutPositionCommand = newValue;
            return vm;
        }

        private static object CreateReserveCommandHandler(BienViewModel vm) => vm;

        /// <summary>
        /// Identical in effect to the AddMessageCommand pair above; both target
        /// OpenCloseMessageCommand.
        /// </summary>
        private static (Command hasValue, bool value) OpenCloseMessageCommandBinder(BienViewModel viewModel) => viewModel != null ? (viewModel.OpenCloseMessageCommand, true) : default;

        private static object OpenCloseMessageCommandBinder(BienViewModel vm, Command newValue)
        {
            if (vm != null)
                vm.OpenCloseMessageCommand = newValue;
            return vm;
        }

        private static object OpenCloseMessageCommandHandler(BienViewModel vm) => vm;


        /// <summary>
        /// AddModeButtonsVisible can be read and written; a null view model gives (false, false)
        /// and ignores writes.
        /// </summary>
        private static (bool hasValue, bool value) AddModeButtonsVisibleBinder(BienViewModel vm) => vm != null ? (vm.AddModeButtonsVisible, true) : default;

        private static object AddModeButtonsVisibleBinder(BienViewModel vm, bool newValue)
        {
            if (vm != null)
                vm.AddModeButtonsVisible = newValue;
            return vm;
        }

        private static object AddModeButtonsVisibleHandler(BienViewModel vm) => vm;


        private static object AddButtonBinder(BienViewModel vm) => vm;

        /// <summary>
        /// Reads AddReserveCommand, a command whose parameter is a PointControleChantierViewModel.
        /// </summary>
        private static (Command<PointControleChantierViewModel> hasValue, bool value) AddButtonBinder1(BienViewModel vm) => vm != null ? (vm.AddReserveCommand, true) : default;

        private static object AddButtonBinder(BienViewModel vm, Command<PointControleChantierViewModel> newValue)
        {
            if (vm != null)
                vm.AddReserveCommand = newValue;
            return vm;
        }

        /// <summary>
        /// Duplicates ShowAddButtonBinder: same property, same result for every input.
        /// </summary>
        private static (bool hasValue, bool value) ShowAddButtonBinder1(BienViewModel vm) => vm != null ? (vm.ShowAddButton, true) : default;
        private static object ShowAddButtonHandler1(BienViewModel vm) => vm;

        private static object PreviousPlanBinder(BienViewModel vm) => vm;
        /// <summary>
        /// Reads SwitchToPreviousPlanCommand from the view model, not from a plan, so it does not
        /// depend on SelectedPlan.
        /// </summary>
        private static (Command hasValue, bool value) PreviousPlanBinder1(BienViewModel vm) => vm != null ? (vm.SwitchToPreviousPlanCommand, true) : default;
        private static object PreviousPlanBinder(BienViewModel vm, Command newValue)
        {
            if (vm != null)
                vm.SwitchToPreviousPlanCommand = newValue;
            return vm;
        }

        private static object NextPlanBinder(BienViewModel vm) => vm;

        /// <summary>
        /// Mirror of the previous-plan pair for SwitchToNextPlanCommand.
        /// </summary>
        private static (Command hasValue, bool value) NextPlanBinder1(BienViewModel vm) => vm != null ? (vm.SwitchToNextPlanCommand, true) : default;
        private static object NextPlanBinder(BienViewModel vm, Command newValue)
        {
            if (vm != null)
                vm.SwitchToNextPlanCommand = newValue;
            return vm;
        }

        /// <summary>
        /// Reads the Plans collection instance itself, not a copy of its items.
        /// </summary>
        private static (ObservableCollectionExtended<PlanGdcViewModel> hasValue, bool value) PlansBinder(BienViewModel viewModel) => viewModel != null ? (viewModel.Plans, true) : default;

        /// <summary>
        /// Replaces the whole collection reference on the view model rather than changing its
        /// contents.
        /// </summary>
        private static object PlansBinder(BienViewModel viewModel, ObservableCollectionExtended<PlanGdcViewModel> newValue)
        {
            if (viewModel != null)
                viewModel.Plans = newValue;
            return viewModel;
        }

        private static object PlansHandler(BienViewModel viewModel) => viewModel;

        /// <summary>
        /// SelectedPlan is the object that the plan-based readers and writers above go through, so
        /// a value written here changes what they read and where they write.
        /// </summary>
        private static (PlanGdcViewModel hasValue, bool value) PlanBinder(BienViewModel viewModel) => viewModel != null ? (viewModel.SelectedPlan, true) : default;

        private static object PlanBinder(BienViewModel viewModel, PlanGdcViewModel newValue)
        {
            if (viewModel != null)
                viewModel.SelectedPlan = newValue;
            return viewModel;
        }

        private static object PlanHandler(BienViewModel viewModel) => viewModel;

        /// <summary>
        /// IsInMeasureMode is read-only here; a null view model gives (false, false).
        /// </summary>
        private static (bool hasValue, bool value) InMeasureModeBinder(BienViewModel viewModel) => viewModel != null ? (viewModel.IsInMeasureMode, true) : default;

        private static object InMeasureModeHandler(BienViewModel viewModel) => viewModel;


        #endregion
    }
}
