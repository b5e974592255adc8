using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.FormTemplates.Audit;
using static BatMobile.ResourceNavigation.Navigators.ThirdPartyNavigators;
using BatMobile.Services;
using BatMobile.Site.Audit.FormTemplates.Selection;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Synchronization.Referentiel;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Audit.FormTemplates.Composition
{
    /// <summary>
    /// Page to modify <see cref="AuditFormTemplateFormItemViewModel"/> selection.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompositionModificationPopup : TemplatedPopupPage
    {
        #region Fields

        private bool _isRefreshing;

        protected readonly AuditAccessService _auditAccessService;
        protected readonly List<string> _initialSelectedItems;

        protected TaskCompletionSource<List<AuditFormTemplateFormItemViewModel>> _tcs;
        protected List<AuditFormTemplateFormItemViewModel> _formTemplateItems;

        #endregion

        #region Bindable properties

        /// <summary>
        /// Refresh state: used to display loader.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Items to display inside the <see cref="FlowListView"/> ; can be <see cref="AuditFormTemplateGroupItemViewModel"/> or <see cref="AuditFormTemplateFormItemViewModel"/>
        /// </summary>
        public ObservableCollectionExtended<AuditFormTemplateItemViewModelBase> RootItems { get; set; }

        /// <summary>
        /// Command to validate and send back the result.
        /// </summary>
        public MutexAsyncCommand ValidateCommand { get; set; }

        /// <summary>
        /// Command used to modify all items visibility to visible
        /// </summary>
        public Command ExpandAllCommand { get; set; }

        /// <summary>
        /// Command used to modify all items visibility to not visible
        /// </summary>
        public Command CollapseAllCommand { get; set; }

        /// <summary>
        /// Command to open the environnement of audits forms edition in browser.
        /// </summary>
        public MutexAsyncCommand OpenFormsEditionCommand { get; set; }

        /// <summary>
        /// Command to fetch referentiel again.
        /// </summary>
        public MutexAsyncCommand FetchAuditReferentielCommand { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Instantiate a new instance of <see cref="CompositionModificationPopup"/>.
        /// </summary>
        /// <param name="accessService">Full access audit services.</param>
        public CompositionModificationPopup(AuditAccessService accessService)
        {
            _auditAccessService = accessService;
            _formTemplateItems = new List<AuditFormTemplateFormItemViewModel>();
            _initialSelectedItems = new List<string>();

            CloseCommand = new MutexAsyncCommand(CloseAsync);
            ValidateCommand = new MutexAsyncCommand(ValidateAsync);
            ExpandAllCommand = new Command(() => ModifyAllVisibilities(true));
            CollapseAllCommand = new Command(() => ModifyAllVisibilities(false));
            OpenFormsEditionCommand = new MutexAsyncCommand(OpenFormsEditionAsync);
            FetchAuditReferentielCommand = new MutexAsyncCommand(FetchAuditReferentielAsync);

            RootItems = new ObservableCollectionExtended<AuditFormTemplateItemViewModelBase>();

            // The binding context is set before InitializeComponent so the XAML bindings resolve
            // against this page straight away.
            BindingContext = this;
            InitializeComponent();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Fetch again all forms and files for audit environnement, including referentiel modifications, and load this page items.
        /// </summary>        
        private async Task FetchAuditReferentielAsync()
        {
            try
            {
                IsRefreshing = true;
                // The token is refreshed explicitly before synchronizing so the template fetch
                // does not fail on an expired session.
                await AuthenticationTokenRefresher.ExplicitRefreshAsync();
                var synchronizer = new ReferentielSynchronizer();
                await synchronizer.SynchronizeAuditTemplatesAsync();
                // Passes a copy because LoadAsync clears _initialSelectedItems before reading the
                // given sequence; passing the list itself would empty it first and lose the
                // selection.
                await LoadAsync(new List<string>(_initialSelectedItems));
            }
            catch (Exception e)
            {
                // Any failure during refresh, sync or reload is shown to the user instead of
                // propagating out of the command.
                await AppViewModel.Instance.MessageAsync(Wording.Audit.fetchFormsError, e.Message, Wording.Skeleton.ok);
            }
            finally
            {
                // The loader is hidden whether fetching succeeded or failed.
                IsRefreshing = false;
            }
        }

        private async void OnAppResumedAfterFormsEdition(object sender, EventArgs e)
        {
            // Unsubscribes first so the prompt is shown only once per trip to the form editor,
            // even if the app resumes several times.
            App.OnAppResumed -= OnAppResumedAfterFormsEdition;
            if (await AppViewModel.Instance.MessageAsync(
                Wording.Audit.fetchFormTitle,
                Wording.Audit.fetchFormContent,
                Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                await FetchAuditReferentielAsync();
            }
        }

        /// <summary>
        /// Open browser to navigate to audit forms environnement.
        /// </summary>
        private async Task OpenFormsEditionAsync()
        {
            if (await AppViewModel.Instance.MessageAsync(string.Empty,
                Wording.Audit.editFormsOnlineWarnTitle + "\n\n" + Wording.Audit.editFormsOnlineWarnContent,
                Wording.Skeleton.open,
                Wording.Skeleton.cancel))
            {
                await BelneRelWebNavigator.NavigateToAuditFormsAsync();
                // Subscribes after navigation so that returning from the browser offers to fetch
                // the templates again, picking up edits made online.
                App.OnAppResumed += OnAppResumedAfterFormsEdition;
            }
        }

        /// <summary>
        /// Modify all items visibility.
        /// </summary>
        /// <param name="visibility">New visibility value.</param>
        private void ModifyAllVisibilities(bool visibility)
        {
            // Only group items have children to expand or collapse; uncategorized forms at root
            // level are skipped.
            foreach (var groupItem in RootItems)
            {
                (groupItem as AuditFormTemplateGroupItemViewModel)?.ModifyAllVisibilities(visibility);
            }
        }

        /// <summary>
        /// Close the popup and send back result.
        /// </summary>
        private async Task ValidateAsync()
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);
            // TrySetResult is used because _tcs may already be completed by another close path; a
            // second completion is ignored instead of throwing.
            _tcs?.TrySetResult(_formTemplateItems);
        }

        /// <summary>
        /// Close the popup.
        /// </summary>
        private async Task CloseAsync()
        {
            // To prevent losing selection stat, if a change is detected, ask for confirmation before exiting
            bool modified = !_initialSelectedItems.OrderBy(s => s).ToList().SequenceEqual(
                _formTemplateItems.Where(form => form.IsSelected).Select(form => form.Id).OrderBy(s => s).ToList());
            if (!modified || await Messager.MessageAsync(Wording.Skeleton.cancel, Wording.Skeleton.cancelNavFormCancelModif, Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                await DisplayPopupService.Instance.ClosePopupAsync(this);
                // Restores the initial selection before completing, so a cancelled dialog returns
                // the forms exactly as they were given.
                _formTemplateItems.ForEach(item => item.IsSelected = _initialSelectedItems.Contains(item.Id));
                _tcs?.TrySetResult(_formTemplateItems);
            }
        }

        /// <summary>
        /// Loads groups and forms status structure depending on given selected items.
        /// </summary>
        /// <param name="selectedItems">Forms to display as selected.</param>
        private async Task LoadAsync(IEnumerable<string> selectedItems)
        {
            _initialSelectedItems.Clear();
            _initialSelectedItems.AddRange(selectedItems);

            var templates = (await AuditFormTemplateAccessor.GetAllAvailableAuditFormTemplatesAsync(_auditAccessService.SiteId))
                .OrderBy(template => template.GetName());

            // Groups and uncategorized forms build the displayed tree, while forms is the flat
            // list used for selection and returned to the caller.
            var (groups, uncategorizedForms, forms, _) = await AuditCompositionServices.GetCompositionItemsFromTemplatesAsync(templates);

            _formTemplateItems.Clear();
            _formTemplateItems.AddRange(forms);

            RootItems.Clear();
            var items = new List<AuditFormTemplateItemViewModelBase>();
            // Groups come first, then uncategorized forms, each sorted by label.
            items.AddRange(groups.OrderBy(g => g.LabelToDisplay));
            items.AddRange(uncategorizedForms.OrderBy(g => g.LabelToDisplay));
            RootItems.AddRange(items);

            // Group contents are refreshed in parallel; loading finishes only once every group has
            // been refreshed.
            await Task.WhenAll(RootItems.OfType<AuditFormTemplateGroupItemViewModel>()
                .Select(ri => ri.RefreshAsync(CompositionSort.GroupThenForm)).ToList());

            // The selection could contains removed form and should be cleaned.
            var formsIds = forms.Select(f => f.Id).ToList();
            // Pruning keeps CloseAsync's change check accurate: an id of a form that no longer
            // exists would otherwise always count as a modification.
            _initialSelectedItems.RemoveAll(item => !formsIds.Contains(item));

            foreach (var form in forms)
            {
                // Uses the caller's selectedItems, not the pruned _initialSelectedItems, so ids of
                // removed forms simply match nothing here.
                form.IsSelected = selectedItems.Contains(form.Id);
            }
        }

        #endregion

        #region Override methods

        /// <inheritdoc />
        protected override bool OnBackButtonPressed()
        {
            // The close runs without waiting and the back press is always consumed, so the popup
            // is only dismissed through CloseAsync and its confirmation.
            _ = CloseAsync();
            return true;
        }

        #endregion

        #region Public methods
        
        /// <summary>
        /// Launches the action of forms selection.
        /// </summary>
        /// <param name="selectedItems">Forms to display as selected.</param>
        /// <returns>List of forms, with its selection depending on input and user changes made in dialog.</returns>
        public async Task<List<AuditFormTemplateFormItemViewModel>> LaunchCompositionModificationAsync(IEnumerable<string> selectedItems)
        {
            // A new completion source per launch, so each call waits for its own validation or
            // cancellation.
            _tcs = new TaskCompletionSource<List<AuditFormTemplateFormItemViewModel>>();

            await LoadAsync(selectedItems);

            await DisplayPopupService.Instance.PushPopupAsync(this);

            // Completes only when ValidateAsync or CloseAsync sets the result after the popup is
            // closed.
            return await _tcs.Task;
        }

        #endregion
    }
}
