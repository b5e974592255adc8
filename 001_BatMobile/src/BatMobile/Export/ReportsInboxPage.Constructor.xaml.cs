/*
 * Builds the reports inbox page around its view model and supplies the row template for export
 * jobs. The constructor assigns the item-options command before InitializeComponent runs, so the
 * command already has its value when the page's markup loads. It also keeps the download command's
 * enabled state in step with job changes. The template builds fresh controls for each job row.
 * Each control binds to one property of an ExportJobViewModel, and the tap gesture and action
 * button pass the job itself as their command parameter.
 */
namespace BatMobile.Export
{
    using BatMobile.Export.Jobs;
    using BatMobile.Skeleton.Framework;
    using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using XFG = SolbeRia.XForms.SDK.Utils;

    public partial class ReportsInboxPage : PageSkeleton
    {
        /// <summary>
        /// The job-change handler below reads the view model through BindingContext, not through
        /// this parameter. It does nothing if BindingContext is not a ReportsInboxViewModel or if
        /// its download command is null.
        /// </summary>
        public ReportsInboxPage(ReportsInboxViewModel viewModel) : base(viewModel, false, false)
        {
            // The command runs OpenItemActionsAsync with whatever command parameter it receives.
            OpenItemOptionsCommand = new XFG.MutexAsyncCommand<object>(OpenItemActionsAsync);
            this.InitializeComponent();

            // This handler subscribes to a static service, which keeps a reference to this page
            // for as long as the handler stays attached. A scheduled, failed or downloaded job can
            // change whether downloading is allowed, so the download command re-queries CanExecute.
            ExportPipelinesFetchService.Instance.JobChanged += (_, __) => (BindingContext as ReportsInboxViewModel)?.DownloadSelectedJobsCommand?.ChangeCanExecute();
        }

        /// <summary>
        /// The factory lambda runs once per row, so rows never share controls. Every binding path
        /// is resolved against that row's binding context, which is expected to be an
        /// ExportJobViewModel.
        /// </summary>
        private static DataTemplate CreateExportJobTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The path "." binds the parameter to the row's binding context itself, so a tap
                // hands the whole job view model to the command rather than one of its properties.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var actionButton = new Button();
                // As with the tap gesture, the button's parameter is the whole row object.
                actionButton.SetBinding(Button.CommandParameterProperty, ".");

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, nameof(ExportJobViewModel.Name));

                var typeLengthLabel = new Label();
                typeLengthLabel.SetBinding(Label.TextProperty, nameof(ExportJobViewModel.TypeLength));

                var groupLabel = new Label();
                groupLabel.SetBinding(Label.TextProperty, nameof(ExportJobViewModel.ExportGroupDescription));

                var expirationLabel = new Label();
                expirationLabel.SetBinding(Label.TextProperty, nameof(ExportJobViewModel.ExpirationInfo));

                // The error, analysing and timed-out views have no content of their own here. Only
                // their visibility is bound, each to one boolean state of the job.
                var errorView = new ContentView();
                errorView.SetBinding(VisualElement.IsVisibleProperty, nameof(ExportJobViewModel.IsInError));

                var analysingView = new ContentView();
                analysingView.SetBinding(VisualElement.IsVisibleProperty, nameof(ExportJobViewModel.IsAnalysing));

                var pendingIndicator = new ActivityIndicator();
                pendingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ExportJobViewModel.IsPendingOrRunning));

                var timedOutView = new ContentView();
                timedOutView.SetBinding(VisualElement.IsVisibleProperty, nameof(ExportJobViewModel.IsTimedOut));

                var selectedCheckBox = new CheckBox();
                selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(ExportJobViewModel.IsSelected));

                var actionItemsLayout = new StackLayout();
                // BindableLayout rebuilds this stack's children from the row's ActionItems
                // collection.
                actionItemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(ExportJobViewModel.ActionItems));

                var loadingIndicator = new ActivityIndicator();
                loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ExportJobViewModel.IsLoading));

                // A StackLayout stacks vertically by default, so the checkbox is the top entry of
                // the row and the loading indicator is the bottom one.
                var content = new StackLayout
                {
                    Children =
                    {
                        selectedCheckBox,
                        nameLabel,
                        typeLengthLabel,
                        groupLabel,
                        expirationLabel,
                        errorView,
                        analysingView,
                        pendingIndicator,
                        timedOutView,
                        actionItemsLayout,
                        actionButton,
                        loadingIndicator,
                    },
                };
                // The tap gesture is attached to the outer stack, so it covers the whole row
                // rather than a single child.
                content.GestureRecognizers.Add(tapGesture);

                return content;
            });
        }
    }
}
