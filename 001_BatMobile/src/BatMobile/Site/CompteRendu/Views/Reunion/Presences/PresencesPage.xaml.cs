namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences {
    using Skeleton;
    using Site.CompteRendu.Assignation;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Skeleton.Framework;
    using Xamarin.Forms.Xaml;
    using Site.CompteRendu.Views.Reunion.Presences.Lists;
    using SolbeRia.XForms.SDK.Utils;

    /// <summary>
    /// Page des présences d'une minute
    /// </summary>
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class PresencesPage : PageSkeleton {

        public PresencesPage(IPageSkeletonViewModel vm) : base(vm, false, true) {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each list is loaded on its first display, and loaded again after OnAssignationChanged
        /// clears its IsLoaded flag.
        /// </summary>
        private async void TabbedView_TabChanged(object sender, EventArgs e) {
            if ((this.BindingContext as PresencesViewModelBase) is PresencesViewModelBase vm) {
                if (this.tabbedView.CurrentTab == this.companyView && !vm.PresencesByEntreprises.IsLoaded) {
                    await vm.LoadPresencesByEntreprisesAsync();
                }
                else if (this.tabbedView.CurrentTab == this.taskView && !vm.PresencesByTaches.IsLoaded) {
                    await vm.LoadPresencesByTachesAsync();
                }
            }
        }
    }

    /// <summary>
    /// ViewModel de la page des présences
    /// </summary>
    public abstract class PresencesViewModelBase : PageSkeletonViewModelBase {

        /// <summary>
        /// Liste de toutes les assignations
        /// </summary>
        IEnumerable<AssignationMetadata> _allAssignations;

        private SiteMinuteViewModel _minuteVM;

        protected abstract string SubSectionPresencesId { get; }

        /// <summary>
        /// Event handler de l'évènement lors d'une mise à jour d'une assignation
        /// </summary>
        protected WeakEventHandler<EventArgs> _onAssignationChanged;

        /// <summary>
        /// Titre de la page
        /// </summary>
        public override string Title => _minuteVM.Name;
        /// <summary>
        /// Identifiant de page
        /// </summary>
        public override string NavigationId => "MINUTE_PRESENCES";

        /// <summary>
        /// Liste des présences groupées par tâches
        /// </summary>
        public PresencesListViewModelBase PresencesByTaches { get; protected set; }

        /// <summary>
        /// Liste des présences groupées par sociétés
        /// </summary>
        public PresencesListViewModelBase PresencesByEntreprises { get; protected set; }

        /// <summary>
        /// VM associé à la page
        /// </summary>
        public PresencesViewModelBase(SiteMinuteViewModel minuteVM, IEnumerable<AssignationMetadata> assignations) : base(true) {
            this._allAssignations = assignations;
            this._minuteVM = minuteVM;
            this._onAssignationChanged = new WeakEventHandler<EventArgs>(this.OnAssignationChanged);
        }

        /// <summary>
        /// A change made in one grouping leaves the other out of date, so only the other list is
        /// marked for reload; the sender's list stays as is.
        /// </summary>
        private void OnAssignationChanged(object sender, EventArgs e) {
            if (sender == this.PresencesByTaches) {
                this.PresencesByEntreprises.IsLoaded = false;
            }
            else if (sender == this.PresencesByEntreprises) {
                this.PresencesByTaches.IsLoaded = false;
            }
        }

        /// <summary>
        /// Handlers are attached before the first load so changes made during it are still tracked;
        /// only the task list loads at start, matching the XAML's default tab.
        /// </summary>
        protected override async Task LoadVMAsync(Skeleton.Navigation.INavigationParameter initData, CancellationToken ct = default(CancellationToken)) {
            this.PresencesByTaches.AssignationChanged += this._onAssignationChanged.Handler;
            this.PresencesByEntreprises.AssignationChanged += this._onAssignationChanged.Handler;
            await this.LoadPresencesByTachesAsync();
        }

        /// <summary>
        /// Charge la liste des présences groupées par sociétés
        /// </summary>
        /// <returns></returns>
        public async Task LoadPresencesByEntreprisesAsync() {
            // IsLoading is not reset if the load throws.
            this.IsLoading = true;
            await this.PresencesByEntreprises.LoadVMAsync(_allAssignations);
            this.IsLoading = false;
        }

        /// <summary>
        /// Charge la liste des présences groupées par tâches
        /// </summary>
        /// <returns></returns>
        public async Task LoadPresencesByTachesAsync() {
            this.IsLoading = true;
            await this.PresencesByTaches.LoadVMAsync(_allAssignations);
            this.IsLoading = false;
        }

    }
}
