/*
 * Builds the pre-synchronization popup's whole visual tree in code and makes it the page content.
 * Each control is tied by name to a member of PreSynchroViewModel. The names resolve against the
 * binding context the controls inherit from the page, so that context must expose these members.
 * The page itself, the select-all checkbox and the outer PancakeView are kept in fields.
 */
using SolbeRia.XForms.SDK.Controls.Popups;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Synchronization.PreSynchronization
{
    public partial class PreSynchroPopup : TemplatedPopupPage
    {
        private void BuildLayout()
        {
            // Stores a reference to this page in the preSynchroPopup field.
            preSynchroPopup = this;

            var closeButton = new Button();
            // Each binding path is built with nameof, so renaming a view-model member in code
            // keeps these paths in step.
            closeButton.SetBinding(Button.CommandProperty, nameof(PreSynchroViewModel.CloseCommand));

            var searchEntry = new Entry();
            searchEntry.SetBinding(VisualElement.IsVisibleProperty, nameof(PreSynchroViewModel.IsSearchEntryVisible));
            // Two-way so typed text is written back to SearchValue, which SearchCommand can read
            // when Return is pressed.
            searchEntry.SetBinding(Entry.TextProperty, nameof(PreSynchroViewModel.SearchValue), BindingMode.TwoWay);
            searchEntry.SetBinding(Entry.ReturnCommandProperty, nameof(PreSynchroViewModel.SearchCommand));
            // Enabled state follows the same flag as visibility, so a hidden entry cannot take
            // focus or input.
            searchEntry.SetBinding(VisualElement.IsEnabledProperty, nameof(PreSynchroViewModel.IsSearchEntryVisible));

            var searchButton = new ImageButton();
            searchButton.SetBinding(ImageButton.CommandProperty, nameof(PreSynchroViewModel.OpenCloseSearchCommand));
            searchButton.SetBinding(ImageButton.SourceProperty, nameof(PreSynchroViewModel.SearchStateIcon));

            var searchIndicator = new ActivityIndicator();
            searchIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(PreSynchroViewModel.IsUpdatingSearch));
            searchIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(PreSynchroViewModel.IsUpdatingSearch));

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { closeButton, searchEntry, searchIndicator, searchButton }
            };

            // The checkbox ignores touches and binds one way, so it only mirrors
            // IsSelectAllChecked. Taps reach the row's gesture recogniser, and the state changes
            // only when the view model raises IsSelectAllChecked.
            switchAllCheckbox = new CheckBox { InputTransparent = true };
            switchAllCheckbox.SetBinding(CheckBox.IsCheckedProperty, nameof(PreSynchroViewModel.IsSelectAllChecked), BindingMode.OneWay);

            var switchAllTap = new TapGestureRecognizer();
            switchAllTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(PreSynchroViewModel.SwitchAllCommand));

            var switchAllRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { switchAllCheckbox }
            };
            switchAllRow.GestureRecognizers.Add(switchAllTap);

            var partsTreeView = new ContentView();
            // Replaces this view's binding context with the tree object, so anything inside it
            // binds against PreSynchroPartsTree rather than the popup's view model.
            partsTreeView.SetBinding(BindableObject.BindingContextProperty, nameof(PreSynchroViewModel.PreSynchroPartsTree));

            var emptyTreeLabel = new Label();
            emptyTreeLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(PreSynchroViewModel.IsTreeEmpty));

            var plansCheckbox = new CheckBox { InputTransparent = true };
            // Dotted path: first SynchroParametersVM is read, then NeedPlansToBeSynchronized on
            // that object.
            plansCheckbox.SetBinding(CheckBox.IsCheckedProperty,
                                     nameof(PreSynchroViewModel.SynchroParametersVM) + "." + nameof(SynchronizationParametersViewModel.NeedPlansToBeSynchronized));

            var plansTap = new TapGestureRecognizer();
            plansTap.SetBinding(TapGestureRecognizer.CommandProperty,
                                nameof(PreSynchroViewModel.SynchroParametersVM) + "." + nameof(SynchronizationParametersViewModel.TogglePlanSynchronizationCommand));

            // Like the select-all row, the whole row is the tap target and the transparent
            // checkbox only displays the flag.
            var plansRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { plansCheckbox }
            };
            plansRow.GestureRecognizers.Add(plansTap);

            var synchronizeButton = new Button();
            synchronizeButton.SetBinding(Button.CommandProperty, nameof(PreSynchroViewModel.SynchronizeSitesCommand));

            var selectedSitesLabel = new Label();
            selectedSitesLabel.SetBinding(Label.TextProperty, nameof(PreSynchroViewModel.SelectedSitesString));

            var loadingIndicator = new ActivityIndicator();
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(PreSynchroViewModel.IsLoading));
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(PreSynchroViewModel.IsLoading));

            // Children stack vertically in the listed order, from the header at the top to the
            // loading indicator at the bottom.
            pancakeGradient = new PancakeView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        header,
                        switchAllRow,
                        partsTreeView,
                        emptyTreeLabel,
                        plansRow,
                        selectedSitesLabel,
                        synchronizeButton,
                        loadingIndicator
                    }
                }
            };

            // Setting Content last attaches the finished tree in one step, after every binding is
            // in place.
            Content = pancakeGradient;
        }
    }
}
