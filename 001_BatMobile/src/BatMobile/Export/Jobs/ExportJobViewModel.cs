/*
 * Wraps one ExportJob for a report inbox list: it exposes status flags, size and expiration texts
 * and a selection state for binding, and offers email, download, GED and signature actions as
 * commands. The constructor reads the job's Type and GenerationDate tags to fix the report kind
 * and the timeout flag. LoadVMAsync must then be awaited to fill the display name and the user's
 * GED rights, which gate two of the commands. Refresh swaps in a newer job and raises change
 * notifications for the derived properties. ApplySearch matches a search word against the same
 * texts shown in the list.
 */
using BatMobile.Export.Options;
using BatMobile.Export.Options.Mail;
using BatMobile.Modules;
using static BatMobile.ResourceNavigation.Navigators.ThirdPartyNavigators;
using BatMobile.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using BatMobile.SDK.Search;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Services.Messager;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Models;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Report = BatMobile.Export.Options.Report;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Export.Jobs
{
    public class ExportJobViewModel : ObservableObject, IReportInboxSelectable
    {
        #region Private properties
        private bool _isSelected;
        private bool _isTimedOut;
        /// <summary>
        /// Six hours in milliseconds (6 × 3,600,000); a job that is not in a final status and was
        /// generated longer ago than this is treated as timed out.
        /// </summary>
        private static readonly int TimeoutLimit = 21600000;
        #endregion

        /// <summary>
        /// Raised only when IsSelected actually changes value.
        /// </summary>
        public event EventHandler SelectionChanged;

        #region Public properties

        public ExportJob Model { get; set; }

        /// <summary>
        /// Format text followed by the readable size in parentheses, or by "-" when Length is 0.
        /// </summary>
        public string TypeLength { get => Model.FileFormat.ValueToString() + "(" + (Model.Length != 0 ? Model.Length.GetReadableFromSize() : "-") + ")"; }

        public ExportStatus Status { get => Model.ExportStatus; }

        public bool IsFinished { get => Status == ExportStatus.Finished; }

        public bool IsInError { get => Status == ExportStatus.Failed; }

        /// <summary>
        /// A timed-out job reports none of the in-progress states, neither analysing nor
        /// pending/running.
        /// </summary>
        public bool IsAnalysing { get => Status == ExportStatus.Analysing && !IsTimedOut; }

        public bool IsPendingOrRunning { get => (Status == ExportStatus.Pending || Status == ExportStatus.Running) && !IsTimedOut; }

        /// <summary>
        /// True once a finished job's expiration moment is at or before the current UTC time; a job
        /// that is not finished is never expired.
        /// </summary>
        public bool IsExpired { get => IsFinished && Model.ExpirationDate.Ticks - DateTime.UtcNow.Ticks <= 0; }

        public string ExpirationInfo { get => GetExpirationInfo(); }

        public bool IsTimedOut
        {
            get => _isTimedOut;
            // IsAnalysing and IsPendingOrRunning depend on this flag, so their change
            // notifications are raised here too.
            set
            {
                _isTimedOut = value;
                OnPropertyChanged(nameof(IsTimedOut));
                OnPropertyChanged(nameof(IsAnalysing));
                OnPropertyChanged(nameof(IsPendingOrRunning));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                    SelectionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private ReportType? _reportType;

        /// <summary>
        /// Report kind parsed from the Type tag in the constructor; it drives the signature rule
        /// and the default display name.
        /// </summary>
        private Report _report;

        public ReportType? ReportType
        {
            get => _reportType;
            set
            {
                _reportType = value;
                OnPropertyChanged(nameof(ReportType));
            }
        }


        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        private bool _isLoading;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        /// <summary>
        /// Short text for the report type, or "-" when the type is null.
        /// </summary>
        public string ExportGroupDescription
        {
            get
            {
                return ReportType?.ValueToShortString() ?? "-";
            }
        }
        public bool IsEnabled
        {
            get => IsFinished && !IsExpired;
        }

        #endregion

        private List<DropDownItem> _actionItems;

        /// <summary>
        /// Filtered on every read, so only actions whose command can run at that moment are listed;
        /// the full list stays in _actionItems.
        /// </summary>
        public List<DropDownItem> ActionItems
        {
            get => _actionItems.Where(ai => ai.Command.CanExecute(ai.CommandParameter)).ToList();
        }

        public MutexAsyncCommand SendByEmailCommand { get; set; }

        public MutexAsyncCommand DownloadCommand { get; set; }

        public MutexAsyncCommand AddToGedCommand { get; set; }

        public MutexAsyncCommand SendForSignatureCommand { get; set; }

        /// <summary>
        /// Both flags stay false until RetrieveUserGedRightsAsync sets them, so the GED and
        /// signature commands cannot run before LoadVMAsync completes.
        /// </summary>
        public bool CanUserAddToGed { get; set; } = false;

        public bool CanUserSendSignature { get; set; } = false;


        #region Constructors

        public ExportJobViewModel(ExportJob model)
        {
            Model = model;

            string typeString = Model.GetTagFromContainer(ExportTag.Type);
            bool success = Enum.TryParse(typeString, out Report typeReport);
            // A missing or unparseable Type tag falls back to CompteRenduReunion.
            _report = success ? typeReport : Report.CompteRenduReunion;

            SendByEmailCommand = new MutexAsyncCommand(SendByEmailAsync);
            DownloadCommand = new MutexAsyncCommand(DownloadAsync);
            // Email and download can always run; adding to the GED needs the GED edit right and a
            // user who is not a subcontractor.
            AddToGedCommand = new MutexAsyncCommand(AddToGedAsync, () => CanUserAddToGed && !Session.CurrentUser.IsSubcontractor());
            // Signature is offered only for PDF reports that are OBVOBEX-restricted or reception
            // minutes, and never to subcontractors.
            SendForSignatureCommand = new MutexAsyncCommand(SendForSignatureAsync, () => CanUserSendSignature && !Session.CurrentUser.IsSubcontractor() && Model.FileFormat == ReportFileFormat.PDF
                && (_report.IsObvobexRestricted() || _report.In(Report.PVReception, Report.PVReceptionLot)));
            // Each entry is tied to one command, and ActionItems hides any entry whose command
            // cannot execute.
            _actionItems = new List<DropDownItem>()
            {
                new DropDownItem(Wording.Skeleton.sendByEmail, SendByEmailCommand) { Icon = "\uF0E0" },
                new DropDownItem(Wording.Business.gedImportDocument, AddToGedCommand) { Icon = "\uF56F" },
                new DropDownItem(Wording.Business.download, DownloadCommand) { Icon =  "\uF019" },
                new DropDownItem(Wording.Business.sendToSignature, SendForSignatureCommand) { Icon =  "\uF5B7" },
            };

            ReportType = Model.GetReportType();

            string generationDateString = Model.GetTagFromContainer(ExportTag.GenerationDate);
            // The timeout is decided once, here, by comparing DateTime.Now with the parsed
            // generation date. A missing or unparseable date leaves it false, and Refresh does not
            // recompute it.
            if (DateTime.TryParse(generationDateString, out var generationDate))
            {
                IsTimedOut = !Status.IsFinalStatus() && (DateTime.Now - generationDate).TotalMilliseconds > TimeoutLimit;
            }
        }
        #endregion


        /// <summary>
        /// Offline, a message is shown. Online, the job's context is resolved and the signature
        /// page opens for that context id and job id; without a context nothing happens.
        /// </summary>
        private async Task SendForSignatureAsync()
        {
            IsLoading = true;
            if (!ConnectionHelper.HasInternetConnection)
            {
                await MessagerServices.ShowMessageAsync(string.Empty, Wording.Business.signDocumentNoConnection);
            }
            else
            {
                // Récupérer le contexte
                IAffectationsSource context = await Model.GetContextAsync();
                if (context != null)
                {
                    await BelneRelWebNavigator.NavigateToSiteNewDocumentSignatureAsync(context.Id, Model.Id);
                }
            }
            IsLoading = false;
        }

        /// <summary>
        /// The sending is queued on the main thread rather than awaited here; on iOS the queued
        /// work first waits one second before building the sender.
        /// </summary>
        private async Task SendByEmailAsync()
        {
            IsLoading = true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Device.RuntimePlatform == Device.iOS)
                    await Task.Delay(1000);
                // Lancer l'envoi mail
                ExportJobMailSender emailSender = Model.GetExportMailSender();
                await emailSender.LaunchJobMailSendingAsync();
            });
            IsLoading = false;
        }

        /// <summary>
        /// Hands off to DownloadJobDocumentAsync, which checks the connection and the direct link.
        /// </summary>
        private async Task DownloadAsync()
        {
            Model.DownloadJobDocumentAsync();
        }

        private async Task AddToGedAsync()
        {
            IsLoading = true;
            await Model.AddJobToGedAsync();
            IsLoading = false;
        }

        #region Private Methods

        /// <summary>
        /// Name starts as "-" and is replaced only when the tagged entity is found. LotRoleGroup
        /// tries the lot's Nom, then the role's Nom; EntrepriseGroup uses the EntrepriseModel's Nom
        /// and BienGroup uses the BienModel's Label. Full, GrilleGroup and a null ReportType keep
        /// "-", and any other report type uses the Full wording for this report kind.
        /// </summary>
        private async Task InitJobNameAsync()
        {
            Name = "-";
            if (ReportType != null)
                switch (ReportType)
                {
                    case Options.ReportType.Full:
                        break;
                    case Options.ReportType.LotRoleGroup:
                        string lotId = Model.GetTagFromContainer(ExportTag.Lot);
                        LotChantierModel lot = null;
                        if (!string.IsNullOrWhiteSpace(lotId))
                            lot = await LazySerialization.GetAsync<LotChantierModel>(lotId);
                        if (lot != null)
                        {
                            Name = lot.Nom;
                        }
                        else
                        {
                            string roleId = Model.GetTagFromContainer(ExportTag.Role);
                            RoleChantierModel role = null;
                            if (!string.IsNullOrWhiteSpace(roleId))
                                role = await LazySerialization.GetAsync<RoleChantierModel>(roleId);
                            if (role != null)
                            {
                                Name = role.Nom;
                            }
                        }
                        break;
                    case Options.ReportType.EntrepriseGroup:
                        string entrepriseId = Model.GetTagFromContainer(ExportTag.Entreprise);
                        EntrepriseModel entreprise = null;
                        if (!string.IsNullOrWhiteSpace(entrepriseId))
                            entreprise = await LazySerialization.GetAsync<EntrepriseModel>(entrepriseId);
                        if (entreprise != null)
                        {
                            Name = entreprise.Nom;
                        }
                        break;
                    case Options.ReportType.BienGroup:
                        string bienId = Model.GetTagFromContainer(ExportTag.Bien);
                        BienModel bien = null;
                        if (!string.IsNullOrWhiteSpace(bienId))
                            bien = await LazySerialization.GetAsync<BienModel>(bienId);
                        if (bien != null)
                        {
                            Name = bien.Label;
                        }
                        break;
                    case Options.ReportType.GrilleGroup:
                        break;
                    default:
                        Name = Options.ReportType.Full.ValueToString(_report);
                        break;
                }
        }

        /// <summary>
        /// Expired jobs show the expired wording and unfinished jobs an empty string. Otherwise the
        /// whole days remaining are shown when there is at least one, e.g. 2 days 5 hours gives
        /// remainingDays with 2. Below one day the hour count is the remaining hours plus one,
        /// truncated: 3.4 hours left gives 4.4, shown as 4, while 0.5 hours gives 1.5, which is
        /// below 2 and uses the single-hour wording.
        /// </summary>
        private string GetExpirationInfo()
        {
            if (IsExpired)
                return Wording.Skeleton.expired;
            else if (IsFinished)
            {
                int dayCount = (Model.ExpirationDate - DateTime.UtcNow).Days;
                if (dayCount >= 1)
                    return dayCount > 1 ? string.Format(Wording.Skeleton.remainingDays, dayCount) : Wording.Skeleton.remainingDay;
                else
                {
                    double hoursCount = (Model.ExpirationDate - DateTime.UtcNow).TotalHours + 1;
                    return hoursCount >= 2 ? string.Format(Wording.Skeleton.remainingHours, Math.Truncate(hoursCount)) : Wording.Skeleton.remainingHour;
                }
            }
            else return string.Empty;
        }

        /// <summary>
        /// Rights are checked only when the pipeline named by the job's AncestorId loads and the
        /// job has a context. ChangeCanExecute after each flag makes the matching command
        /// re-evaluate.
        /// </summary>
        private async Task RetrieveUserGedRightsAsync()
        {
            var pipeline = await LazySerialization.GetAsync<ExportPipeline>(Model.AncestorId).NoSync();
            if (pipeline != null)
            {
                IAffectationsSource context = await Model.GetContextAsync();
                if (context != null)
                {
                    CanUserAddToGed = await PermissionsController.CanEditModuleAsync(context, ApplicationModule.GED);
                    AddToGedCommand?.ChangeCanExecute();
                    CanUserSendSignature = await PermissionsController.CanSendGedSignatureAsync(context);
                    SendForSignatureCommand?.ChangeCanExecute();
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only the model is replaced: Name is not recomputed and IsTimedOut keeps its value,
        /// though notifications are raised for both, along with the properties derived from the
        /// model.
        /// </summary>
        public void Refresh(ExportJob newJob)
        {
            Model = newJob;
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(TypeLength));
            OnPropertyChanged(nameof(IsAnalysing));
            OnPropertyChanged(nameof(IsEnabled));
            OnPropertyChanged(nameof(IsFinished));
            OnPropertyChanged(nameof(IsInError));
            OnPropertyChanged(nameof(IsPendingOrRunning));
            OnPropertyChanged(nameof(IsExpired));
            OnPropertyChanged(nameof(ExpirationInfo));
            OnPropertyChanged(nameof(IsTimedOut));
        }

        /// <summary>
        /// Name is resolved before the GED rights. Call this once after construction so that the
        /// name and the command availability reflect the job.
        /// </summary>
        public async Task LoadVMAsync()
        {
            await InitJobNameAsync().NoSync();
            await RetrieveUserGedRightsAsync().NoSync();
        }

        #endregion

        #region IReportInboxSelectable implementation

        public bool ApplySearch(string searchingWord) => SearchService.ConfirmSearchOnMultiple(new List<string>
        {
            Name,
            TypeLength,
            ExportGroupDescription,
            ExpirationInfo
        }, searchingWord);

        #endregion
    }
}
