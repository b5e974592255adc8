namespace BatMobile.Site.CompteRendu.Views.Reunion {
    using Skeleton.Framework;
    using Skeleton;
    using Site.Decoupage.Model.Infos;
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Skeleton.Navigation;
    using SolbeRia.XForms.SDK.Utils;
    using System.Threading;

    /// <summary>
    /// Page d'édition des informations de la réunion
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReunionInfosPage : Skeleton.Framework.PageSkeleton {

        /// <summary>
        /// The view is built here, after InitializeComponent, because the base constructor is told
        /// not to build it.
        /// </summary>
        public ReunionInfosPage(ReunionInfosViewModel vm) : base(vm, constructView: false) {
            InitializeComponent();
            this.InitializeViewComponents();
        }

        public new ReunionInfosViewModel VM => base.ViewModel as ReunionInfosViewModel;
    }

    /// <summary>
    /// VM de la page d'édition des Informations de la réunion
    /// </summary>
    public class ReunionInfosViewModel : PageSkeletonViewModelBase {
        /// <summary>
        /// ViewModel associé à la minute
        /// </summary>
        public SiteMinuteViewModel MinuteVM { get; private set; }
        /// <summary>
        /// Identifiant de page
        /// </summary>
        public override string NavigationId => "CR_REUNION_INFOS";
        /// <summary>
        /// Titre de la page
        /// </summary>
        public override string Title => this.MinuteVM.Name;
        /// <summary>
        /// Sous-titre page
        /// </summary>
        public override string Subtitle => Wording.Minutes.information;
        /// <summary>
        /// Valeur de la prochaine date de réunion
        /// </summary>
        private DateTime? _nextDateTime;
        /// <summary>
        /// Nom initial de la minute
        /// </summary>
        private string _initialMinuteName;
        /// <summary>
        /// Nom de la minute
        /// </summary>
        private string _minuteName;
        /// <summary>
        /// Object held by the minute VM; edits go to the clone in _minuteInfos and are copied back
        /// into this one only on save.
        /// </summary>
        private SiteMinuteInfos _initialMinuteInfos;
        /// <summary>
        /// Informations de la minute
        /// </summary>
        private SiteMinuteInfos _minuteInfos;
        /// <summary>
        /// Set by every edited setter and never reset here, so one change keeps the page dirty even
        /// if the value is put back.
        /// </summary>
        private bool _hasChanged;
        /// <summary>
        /// Si les informations ont été modifiées
        /// </summary>
        public bool HasChanged {
            get => this._hasChanged;
            set {
                this._hasChanged = value;
                this.OnPropertyChanged(nameof(this.HasChanged));
            }
        }
        /// <summary>
        /// Titre du compte rendu
        /// </summary>
        public string ReportTitle {
            get { return this._minuteName; }
            set {
                // Equality check keeps rebinding from marking the page dirty; the setter also
                // refreshes title validity, back-button visibility and GoBackCommand, which all
                // depend on the title.
                if (value != this._minuteName) {
                    this._minuteName = value;
                    this.OnPropertyChanged();
                    this.OnPropertyChanged(nameof(this.IsReportTitleValid));
                    this.OnPropertyChanged(nameof(this.IsBackButtonVisible));
                    this.GoBackCommand?.ChangeCanExecute();
                    this.HasChanged = true;
                }
            }
        }
        /// <summary>
        /// Si le titre du compte rendu est valide
        /// </summary>
        public bool IsReportTitleValid => !string.IsNullOrWhiteSpace(this.ReportTitle);
        /// <summary>
        /// Numéro de compte rendu
        /// </summary>
        public int ReportNumber {
            get => this._minuteInfos.ReportNumber;
            set {
                if (value != this._minuteInfos.ReportNumber) {
                    this._minuteInfos.ReportNumber = value;
                    this.OnPropertyChanged();
                    this.HasChanged = true;
                }
            }
        }
        /// <summary>
        /// Date de la réunion
        /// </summary>
        public DateTime Date {
            get => this._minuteInfos.Date;
            set {
                if (value != this._minuteInfos.Date) {
                    this._minuteInfos.Date = value;
                    this.OnPropertyChanged();
                    this.HasChanged = true;
                }
            }
        }
        /// <summary>
        /// Heure de la réunion
        /// </summary>
        public TimeSpan Time {
            get => this._minuteInfos.Time;
            set {
                if (value != this._minuteInfos.Time) {
                    this._minuteInfos.Time = value;
                    this.OnPropertyChanged();
                    this.HasChanged = true;
                }
            }
        }
        /// <summary>
        /// Date de la prochaine réunion
        /// </summary>
        public DateTime NextDate {
            get => this._minuteInfos.NextDate;
            set {
                if (value != this._minuteInfos.NextDate) {
                    this._minuteInfos.NextDate = value;
                    this.OnPropertyChanged();
                    this.HasChanged = true;
                }
            }
        }
        /// <summary>
        /// S'il y a une prochaine date
        /// </summary>
        public bool HasNextDate => this.NextDateMode == DateModes.Date;
        /// <summary>
        /// Heure de la prochaine réunion
        /// </summary>
        public TimeSpan NextTime {
            get => this._minuteInfos.NextTime;
            set {
                if (value != this._minuteInfos.NextTime) {
                    this._minuteInfos.NextTime = value;
                    this.OnPropertyChanged();
                    this.HasChanged = true;
                }
            }
        }
        /// <summary>
        /// Valeur à binder pour le date picker de la date suivante
        /// </summary>
        public DateTime? NextDateTime {
            // This setter always writes NextDateMode and NextDate, even when the value is
            // unchanged, so assigning it can set HasChanged.
            get { return this._nextDateTime; }
            set {
                this._nextDateTime = value;
                // A value means a real next date; null switches the mode to Unknown and stores the
                // NO_DATE_SELECTED sentinel in NextDate.
                if (value.HasValue) {
                    this.NextDateMode = DateModes.Date;
                    this.NextDate = value.Value;
                }
                else {
                    // NextDateMode is set before NextDate so HasNextDate is already current when
                    // NextDate notifies.
                    this.NextDateMode = DateModes.Unknown;
                    this.NextDate = ApplicationServices.NO_DATE_SELECTED;
                }
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Mode de définition de la prochaine date
        /// </summary>
        public DateModes NextDateMode {
            get => this._minuteInfos.NextDateMode;
            set {
                if (value != this._minuteInfos.NextDateMode) {
                    this._minuteInfos.NextDateMode = value;
                    this.OnPropertyChanged();
                    this.OnPropertyChanged(nameof(this.HasNextDate));
                    this.HasChanged = true;
                }
            }
        }
        /// <summary>
        /// Lieu de la réunion
        /// </summary>
        public string Location {
            get => this._minuteInfos.Location;
            set {
                if (value != this._minuteInfos.Location) {
                    this._minuteInfos.Location = value;
                    this.OnPropertyChanged();
                    this.HasChanged = true;
                }
            }
        }
        /// <summary>
        /// Lieu de la prochaine réunion
        /// </summary>
        public string NextLocation {
            get => this._minuteInfos.NextLocation;
            set {
                if (value != this._minuteInfos.NextLocation) {
                    this._minuteInfos.NextLocation = value;
                    this.OnPropertyChanged();
                    this.HasChanged = true;
                }
            }
        }
        /// <summary>
        /// Texte de l'agenda
        /// </summary>
        public string Agenda {
            get => this._minuteInfos.Agenda;
            set {
                if (value != this._minuteInfos.Agenda) {
                    this._minuteInfos.Agenda = value;
                    this.OnPropertyChanged();
                    this.HasChanged = true;
                }
            }
        }
        /// <summary>
        /// Nombre de jours avant l'envoi du compte rendu
        /// </summary>
        public int DaysDeadline {
            get => this._minuteInfos.DaysDeadline;
            set {
                if (value != this._minuteInfos.DaysDeadline) {
                    this._minuteInfos.DaysDeadline = value;
                    this.OnPropertyChanged();
                    this.HasChanged = true;
                }
            }
        }
        /// <summary>
        /// Si le profil peut éditer la minute
        /// </summary>
        public bool CanProfileEdit => this.MinuteVM.CanProfileEdit;
        /// <summary>
        /// Commande d'annulation d'édition
        /// </summary>
        public MutexAsyncCommand CancelCommand { get; private set; }

        /// <summary>
        /// Shows the back button while the title is empty or blank, whatever the base decides.
        /// </summary>
        public override bool IsBackButtonVisible => base.IsBackButtonVisible || !this.IsReportTitleValid;

        /// <summary>
        /// Est-on sauvegardé
        /// </summary>
        private bool _save = true;

        public ReunionInfosViewModel(SiteMinuteViewModel minuteVM) : base() {
            this.MinuteVM = minuteVM;
            // Clone first so edits never touch the shared infos until BeforeNavigateBackAsync
            // copies them back.
            this._initialMinuteInfos = this.MinuteVM.MinuteInfos;
            this._minuteInfos = this._initialMinuteInfos.Clone() as SiteMinuteInfos;
            // Both name fields start equal; the minute is saved under a new name only if they
            // differ on exit.
            this._initialMinuteName = minuteVM.Name;
            this._minuteName = minuteVM.Name;
            // Runs after _minuteInfos is set because HasNextDate reads it; the NextDateTime setter
            // may then mark the page dirty.
            if (this.HasNextDate) {
                this.NextDateTime = this.NextDate;
            }
            else {
                this.NextDateTime = null;
            }
            // MutexAsyncCommand wraps CancelAsync so that repeated taps share one guarded command.
            this.CancelCommand = new MutexAsyncCommand(this.CancelAsync);
        }

        /// <summary>
        /// Annule les modifications éventuelles et retourne à la page précédente
        /// </summary>
        /// <returns>Tâche d'annulation</returns>
        private async Task CancelAsync() {
            // Asks for confirmation only when something changed; answering no keeps the user on
            // the page with edits intact.
            if (this.HasChanged
                && !await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.cancelNavFormCancelModif,
                    Wording.Skeleton.changesLost, Wording.Skeleton.yes, Wording.Skeleton.no)) {
                return;
            }
            // Must be cleared before navigating, since BeforeNavigateBackAsync runs during the
            // navigation and reads it.
            this._save = false;
            await this.NavigateBackAsync();
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default) {
            // Nothing to load asynchronously; all state comes from the minute VM in the
            // constructor.
            await Task.CompletedTask;
        }

        protected override async Task BeforeNavigateBackAsync() {
            await base.BeforeNavigateBackAsync();
            // On sauvegarde les informations si l'utilisateur ne les a pas annulées
            if (this._save && this.HasChanged) {
                // The copy back happens only now, so cancelled or unchanged edits never reach the
                // stored infos.
                this.IsLoading = true;
                this._initialMinuteInfos.Copy(this._minuteInfos);
                await this._initialMinuteInfos.Save();
                // The name lives on SiteMinute, not on the infos, so it needs its own save, done
                // only when it differs.
                if (this._minuteName != this._initialMinuteName) {
                    this.MinuteVM.SiteMinute.Name = this._minuteName;
                    await this.MinuteVM.SiteMinute.Save();
                }
                this.IsLoading = false;
            }
        }
        /// <summary>
        /// Leaving with changes is blocked until the title is valid; unchanged pages can always
        /// leave.
        /// </summary>
        public override bool CanGoBack() => !this.HasChanged || this.IsReportTitleValid;

        /// <inheritdoc/>
        public override async Task NavigateBackPhysicallyAsync() {
            // The hardware back button goes through the same confirm-and-discard path as Cancel,
            // so it never saves.
            await this.CancelAsync();
        }
    }
}
