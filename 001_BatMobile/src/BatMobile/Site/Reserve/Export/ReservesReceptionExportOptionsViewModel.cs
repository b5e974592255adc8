/*
 * Gathers the options of a reception report, either whole-site or per trade and contractor,
 * through a popup and stores them for the next export. LoadReceptionAsync must run first. It
 * fetches the reserves of the site or container and drops those already processed in another
 * report. For the per-trade report it also builds the trade and contractor choices. It then
 * restores the last saved options and picks a default acceptance status.
 * CollectReceptionExportOptionsAsync then shows the popup and waits until EndProcessCommand
 * supplies a bool, and SaveOptionsForNextUsageAsync writes the current choices into a
 * SerializedReceptionInfos record keyed by report and site.
 */
using BatMobile.Database.Accessors;
using BatMobile.Export.Options;
using BatMobile.Referentiel.Contact;
using BatMobile.SDK.Controls;
using BatMobile.Site.Assignation;
using BatMobile.Site.Infos;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Site.ViewModels;
using BatMobile.Skeleton.Utils;
using BatMobile.Wording;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using BatMobile.Services;
using BatMobile.SDK.Utils;
using AcceptanceStatusChoice = BatMobile.Site.Reserve.Export.Options.AcceptanceStatus;

namespace BatMobile.Site.Reserve.Export
{
    public class ReservesReceptionExportOptionsViewModel : ReservesExportOptionsViewModel
    {
        /// <summary>
        /// The per-trade report (PVReceptionLot) uses a different heading text from the whole-site
        /// reception report.
        /// </summary>
        public string Title => _report == Report.PVReceptionLot ? Business.receptionByTradeInfos
                                                                : Business.receptionInfos;

        #region Fields
        /// <summary>
        /// Created anew by each CollectReceptionExportOptionsAsync call and completed by
        /// EndProcessCommand; the bool it carries becomes that call's result.
        /// </summary>
        private TaskCompletionSource<bool> _tcsReceptionProcess;

        private DateTime? _effectiveDate;
        private DateTime? _deadline;
    
        /// <summary>
        /// Starts empty, so a status built before LoadReceptionAsync counts zero reserves;
        /// LoadReceptionAsync replaces it with the unprocessed reserves.
        /// </summary>
        private IEnumerable<ReserveModelBase> _reserves;

        #endregion


        #region Bindable Properties
        #region Properties for SerializedReceptionInfos initialization
        public ObservableCollection<SignatoryViewModel> Signatories { get; set; }
        public ObservableCollectionExtended<AcceptanceStatusViewModel> AcceptanceStatus { get; set; }

        private AcceptanceStatusViewModel _selectedAcceptanceStatus;
        public AcceptanceStatusViewModel SelectedAcceptanceStatus
        {
            get => _selectedAcceptanceStatus;
            // The three visibility flags below depend on the chosen status, so each is raised
            // again here for the popup to show or hide the deadline, reject reason and effective
            // date fields.
            set
            {
                _selectedAcceptanceStatus = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsDeadlineVisible));
                OnPropertyChanged(nameof(IsRejectReasonVisible));
                OnPropertyChanged(nameof(IsEffectiveDateVisible));
            }
        }

        public string Comment { get; set; }
        public string RejectReason { get; set; }
        #endregion
        #region Properties for choice of LotEntreprise
        public ObservableCollectionExtended<LotEntrepriseViewModel> LotsEntreprises { get; set; }

        private LotEntrepriseViewModel _selectedLotEntreprise;
        public LotEntrepriseViewModel SelectedLotEntreprise
        {
            get => _selectedLotEntreprise;
            // Starts a new load of signatory suggestions without awaiting it, so the setter
            // returns before the suggestions and the signatory contact are filled in.
            set
            {
                _selectedLotEntreprise = value;
                OnPropertyChanged();
                LoadEntrepriseSignatorySuggestionsAsync();

                // Status is rebuilt from the reserves of the new trade and contractor, which
                // resets the selected status to AcceptedWithDefects or Accepted.
                LoadAcceptanceStatus();
            }
        }
        #endregion
        #region Properties for choice of Entreprise signatory
        public SignatoryViewModel EntrepriseSignatory { get; set; }
        public ObservableCollectionExtended<SimpleEmphasizableItem> EntrepriseSignatorySuggestions { get; set; }
        #endregion
        #region Effective date of reception
        public DateTime? EffectiveDate
        {
            get => _effectiveDate;
            set
            {
                _effectiveDate = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(EffectiveDateIsNull));
            }
        }

        public bool EffectiveDateIsNull => !EffectiveDate.HasValue;

        /// <summary>
        /// The effective date belongs only to the per-trade report and only to an accepted status,
        /// with or without defects.
        /// </summary>
        public bool IsEffectiveDateVisible => SelectedAcceptanceStatus.Choice.In(AcceptanceStatusChoice.Accepted, 
                                                                                 AcceptanceStatusChoice.AcceptedWithDefects) && _report == Report.PVReceptionLot;

        public Command ResetEffectiveDateCommand { get; set; }
        #endregion
        #region Deadline if required
        public DateTime? Deadline
        {
            get => _deadline;
            set
            {
                _deadline = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(DeadlineIsNull));
            }
        }

        public bool DeadlineIsNull => !Deadline.HasValue;

        /// <summary>
        /// The deadline is narrower than the effective date: only the per-trade report with the
        /// status accepted with defects shows it.
        /// </summary>
        public bool IsDeadlineVisible => SelectedAcceptanceStatus.Choice == AcceptanceStatusChoice.AcceptedWithDefects && _report == Report.PVReceptionLot;

        public Command ResetDeadlineCommand { get; set; }
        #endregion
        #region Is LotEntrepriseSignatory visible
        /// <summary>
        /// The contractor signatory field exists only in the per-trade report;
        /// SaveOptionsForNextUsageAsync likewise stores that signatory only for it.
        /// </summary>
        public bool IsLotEntrepriseSignatoryVisible => _report == Report.PVReceptionLot;
        #endregion
        #region Reject reason
        /// <summary>
        /// Unlike the dates, the reject reason is shown for a rejected status in either report
        /// type.
        /// </summary>
        public bool IsRejectReasonVisible => SelectedAcceptanceStatus.Choice == AcceptanceStatusChoice.Rejected;
        #endregion
        #endregion

        #region Commands
        public Command<bool> EndProcessCommand { get; set; }
        #endregion

        /// <summary>
        /// Builds the two default signatories and empty collections; the actual data arrives later
        /// through LoadReceptionAsync.
        /// </summary>
        public ReservesReceptionExportOptionsViewModel(ReservesExportContext rec,
                                                       Report report,
                                                       SiteInfosModel siteInfos,
                                                       ReportRequestSource requestSource)
            : base(rec, report, requestSource)
        {
            _reserves = new List<ReserveModelBase>();

            // Initialize properties for SerializedReceptionInfos initialization
            Signatories = new ObservableCollection<SignatoryViewModel>
            {
                new SignatoryViewModel(new SignatoryDto
                {
                    Id = "signatory1",
                    Entreprise = siteInfos?.Client ?? string.Empty,
                    Type = ContractorType.ProjectOwner.ValueToString()
                })
                {
                    // In the per-trade report any ContractorType can be picked for this first
                    // signatory; in the whole-site report it is fixed to the project owner.
                    Types = new ObservableCollection<string>(report == Report.PVReceptionLot
                                                                      ? Enum.GetValues(typeof(ContractorType))
                                                                            .Cast<ContractorType>()
                                                                            .Select(a => a.ValueToString())
                                                                            .ToList()
                                                                      : new List<string> { ContractorType.ProjectOwner.ValueToString() })
                },
                new SignatoryViewModel(new SignatoryDto
                {
                    Id = "signatory2",
                    Entreprise = string.Empty,
                    Type = ContractorType.ProjectManager.ValueToString()
                })
                {
                    // In the whole-site report the second signatory is limited to project manager
                    // or general contractor, and only the per-trade report lets it be hidden.
                    Types = new ObservableCollection<string>(report == Report.PVReceptionLot
                                                                      ? Enum.GetValues(typeof(ContractorType))
                                                                            .Cast<ContractorType>()
                                                                            .Select(a => a.ValueToString())
                                                                            .ToList()
                                                                      : new List<string> { ContractorType.ProjectManager.ValueToString(),
                                                                                           ContractorType.GeneralContractor.ValueToString() }),
                    CanBeHidden = report == Report.PVReceptionLot
                },
            };

            LotsEntreprises = new ObservableCollectionExtended<LotEntrepriseViewModel>();

            // Initialize properties for EntrepriseSignatory choice
            EntrepriseSignatorySuggestions = new ObservableCollectionExtended<SimpleEmphasizableItem>();

            AcceptanceStatus = new ObservableCollectionExtended<AcceptanceStatusViewModel>();
            // LoadInitialReceptionOptionsAsync finds saved signatories by the ids
            // EntrepriseFieldId, signatory1 and signatory2, so changing any of them loses the
            // matching saved signatory.
            EntrepriseSignatory = new SignatoryViewModel(new SignatoryDto
            {
                Id = "EntrepriseFieldId",
                Entreprise = string.Empty,
            });

            // Clearing a date goes through the property setter, so the matching IsNull flag is
            // raised as well.
            ResetEffectiveDateCommand = new Command(() => EffectiveDate = null);
            ResetDeadlineCommand = new Command(() => Deadline = null);

            // Completes the task awaited in CollectReceptionExportOptionsAsync with the bool
            // passed by the popup.
            EndProcessCommand = new Command<bool>((ep) => _tcsReceptionProcess.SetResult(ep));
        }

        #region Initializations tasks
        /// <summary>
        /// Restores the options saved for this report and site; when nothing was saved, every value
        /// stays as it is. It runs after the lots and suggestions are loaded, so the saved comment,
        /// dates and reject reason take the place of current values.
        /// </summary>
        private async Task LoadInitialReceptionOptionsAsync()
        {
            // Get options
            var serializedOptions = await SerializedReceptionInfos.GetCurrentReceptionInfosAsync(_report, _exportContext.Site);

            if(serializedOptions != null)
            {
                // Set comment
                Comment = serializedOptions.Comment;

                // Set signatories
                SignatoryDto projectOwnerSig = serializedOptions.Signatories.SignatoriesList.FirstOrDefault(sig => sig.Id == Signatories[0].Model.Id);

                // A saved signatory is applied only when its id matches; when the record has no
                // such entry, the default signatory built in the constructor stays.
                if(projectOwnerSig != null)
                {
                    Signatories[0].UpdateModel(projectOwnerSig.Clone());
                }

                SignatoryDto projectManagerSig = serializedOptions.Signatories.SignatoriesList.FirstOrDefault(sig => sig.Id == Signatories[1].Model.Id);

                if(projectManagerSig != null)
                {
                    Signatories[1].UpdateModel(projectManagerSig.Clone());
                }

                SignatoryDto entrepriseSig = serializedOptions.Signatories.SignatoriesList.FirstOrDefault(sig => sig.Id == "EntrepriseFieldId");

                if(entrepriseSig != null)
                {
                    EntrepriseSignatory.UpdateModel(entrepriseSig.Clone());
                }

                // The dates are stored only for the per-trade report, so for the whole-site report
                // they come back null.
                EffectiveDate = serializedOptions.EffectiveDate;
                Deadline      = serializedOptions.Deadline;
                RejectReason = serializedOptions.RejectReason;
            }
        }

        /// <summary>
        /// Builds the trade and contractor choices from the site's prestataires, adds pairs found
        /// only on reserves, loads each one and keeps the enabled ones. They are ordered by trade
        /// number converted with StringToDouble, with trades without a number last
        /// (double.MaxValue), then by label; numbers 2 and 10 sort as 2 then 10. The last step sets
        /// SelectedLotEntreprise, whose setter loads suggestions and status for the first entry.
        /// </summary>
        private async Task LoadLotsEntreprisesAsync()
        {
            // We need to get data in "done reserves" but it may have lost because of clear cache
            // In order not to display reserve problems we handle this case by iterating reserves and
            // adding missing LotEntreprise

            LotsEntreprises.Clear();

            var lotsEntreprises = new List<LotEntrepriseViewModel>();

            var prestataires = await  AssignationsAccessor.GetPrestatairesByChantierAsync(_exportContext.Site.Id);

            // Create all lot entreprises (no ReserveCount for now)
            foreach (PrestataireModel prestataire in prestataires)
            {
                // Pairs are unique by contractor id and trade id, so a second prestataire with the
                // same pair is skipped.
                if (!(lotsEntreprises.Any(e => e.EntrepriseId == prestataire.EntrepriseId && e.TacheId == prestataire.LotId)))
                {
                    lotsEntreprises.Add(new LotEntrepriseViewModel(prestataire.LotId, prestataire.EntrepriseId));
                }
            }

            // Check in current reserves if missing LotEntreprise
            foreach (var reserve in _reserves)
            {
                // A reserve adds a pair only when both ids are set, the pair is not yet listed and
                // its trade resolves to a LotChantierModel.
                bool missing = !string.IsNullOrEmpty(reserve.EntrepriseId)
                            && !string.IsNullOrEmpty(reserve.TacheId)
                            && !lotsEntreprises.Any(e => e.EntrepriseId == reserve.EntrepriseId && e.TacheId == reserve.TacheId);

                if (missing && (await reserve.TacheId.GetTacheAsync() is LotChantierModel))
                {
                    lotsEntreprises.Add(new LotEntrepriseViewModel(reserve.TacheId, reserve.EntrepriseId));
                }
            }

            // Load VMs
            await lotsEntreprises.ForEachAsync(le => le.LoadVMAsync());

            // Add enabled LotEntreprises to display
            LotsEntreprises.AddRange(lotsEntreprises.Where(le => le.IsEnabled)
                                                    .OrderBy(lotEntreprise => lotEntreprise.Tache?.Num?.StringToDouble() ?? double.MaxValue)
                                                    .ThenBy(le => le.LabelToDisplay));

            // Select the first element
            SelectedLotEntreprise = LotsEntreprises.FirstOrDefault();
        }

        /// <summary>
        /// Fills the contractor signatory suggestions with the contacts of the selected contractor
        /// and preselects the contact assigned to the selected trade and contractor on this site.
        /// With no selection or no contractor the list is only emptied and the signatory contact is
        /// left as it was.
        /// </summary>
        private async Task LoadEntrepriseSignatorySuggestionsAsync()
        {
            EntrepriseSignatorySuggestions.Clear();

            if (SelectedLotEntreprise != null
             && SelectedLotEntreprise.Entreprise != null)
            {
                // Suggestions
                var contacts = await ContactAccessor.GetContactsByEntrepriseAsync(SelectedLotEntreprise.EntrepriseId);
                EntrepriseSignatorySuggestions.AddRange(contacts.Select(c => new SimpleEmphasizableItem(c.Label)));

                // Current prestataire
                var prestataires = await AssignationsAccessor.GetPrestatairesByChantierAsync(_exportContext.Site.Id);
                var prestataire = prestataires.FirstOrDefault(p => p.TacheId.Equals(SelectedLotEntreprise.TacheId)
                                        && p.EntrepriseId.Equals(SelectedLotEntreprise.EntrepriseId));
                var prestataireContact = await ContactAccessor.GetContactAsync(prestataire?.ContactId);
                // The contact is set only to a suggestion whose label equals the assigned
                // contact's label; without a match it becomes null.
                EntrepriseSignatory.Contact = EntrepriseSignatorySuggestions.FirstOrDefault(contact => contact.StringToDisplay.Equals(prestataireContact?.Label))?.StringToDisplay;
            }
        }

        /// <summary>
        /// Reserve count behind the default status: LoadReceptionAsync sets the total, and
        /// LoadAcceptanceStatus narrows it to the selected trade and contractor.
        /// </summary>
        private int _contextReservesCount = 0;
        private void LoadAcceptanceStatus()
        {
            // Without a selected pair, as in the whole-site report, the previous count is kept.
            // Example: 5 unprocessed reserves of which 2 belong to the selected pair give 2 and a
            // default of AcceptedWithDefects; 0 gives Accepted.
            if(SelectedLotEntreprise != null)
            {
                _contextReservesCount = _reserves.Where(r => r.DoesReserveBelongToLotEntreprise(SelectedLotEntreprise.Tache, SelectedLotEntreprise.Entreprise)).Count();
            }

            AcceptanceStatus.Clear();
            // Every status the report offers is rebuilt with the current count.
            AcceptanceStatus.AddRange(AcceptanceStatusExtensions.GetAvailableStatus(_report).Select(rc => new AcceptanceStatusViewModel(rc, _contextReservesCount)));
            // With no reserves the default status is Accepted (no defect), otherwise it is
            // AcceptedWithDefects. The selection is null if the report does not offer that status.
            SelectedAcceptanceStatus = AcceptanceStatus.FirstOrDefault(a => a.Choice == (_contextReservesCount > 0 ? AcceptanceStatusChoice.AcceptedWithDefects
                                                                                                                   : AcceptanceStatusChoice.Accepted));
        }
        #endregion

        /// <summary>
        /// The base options are saved first, then a new record is written with the same id that
        /// GetCurrentReceptionInfosAsync reads.
        /// </summary>
        protected override async Task SaveOptionsForNextUsageAsync()
        {
            await base.SaveOptionsForNextUsageAsync();

            var serializedOptions = new SerializedReceptionInfos(_exportContext.Site.Id, SerializedReceptionInfos.GetIdForReceptionInfos(_report, _exportContext.Site));

            serializedOptions.Comment = Comment;
            serializedOptions.Signatories = new SignatoriesDto()
            {
                SignatoriesList = new List<SignatoryDto>(Signatories.Select(s => s.Model))
            };
            serializedOptions.RejectReason = RejectReason;

            // Only the per-trade report stores the contractor signatory, the selected pair and the
            // dates; for the whole-site report they stay null in the record.
            if(_report == Report.PVReceptionLot)
            {
                serializedOptions.Signatories.SignatoriesList.Add(EntrepriseSignatory.Model);
                serializedOptions.LotId = SelectedLotEntreprise?.TacheId;
                serializedOptions.EntrepriseId = SelectedLotEntreprise?.EntrepriseId;
                serializedOptions.EffectiveDate = EffectiveDate;
                serializedOptions.Deadline = Deadline;
            }

            await serializedOptions.SaveForImport();
        }

        /// <summary>
        /// Must complete before CollectReceptionExportOptionsAsync. Reserves come from the
        /// container when the context has one, otherwise from the whole site.
        /// </summary>
        public async Task LoadReceptionAsync()
        {
            var reserves = _exportContext.Container != null ? await _exportContext.AccessService.GetReservesAsync(_exportContext.Site, _exportContext.Container)
                                                            : await _exportContext.AccessService.GetReservesAsync(_exportContext.Site);

            // Exclude reserves already processed
            // Ideally we could take in account reserves that are 'levees de réserve' but
            // there is no VisitReserveContext in database if it is not processed in _report
            _reserves = reserves.Where(r => r.State != (int)ReserveState.ProcessedInFuturRapport
                                         && r.State != (int)ReserveState.ProcessedInPreviousRapport)
                                .ToList();

            // Starts from the full count; LoadAcceptanceStatus narrows it when a trade and
            // contractor are selected.
            _contextReservesCount = _reserves.Count();

            if (_report == Report.PVReceptionLot)
            {
                await LoadLotsEntreprisesAsync();
                // Selecting the first pair inside the call above already starts a suggestion load
                // that is not awaited. Awaiting here makes sure the suggestions are complete
                // before the saved options are applied.
                await LoadEntrepriseSignatorySuggestionsAsync();
            }

            await LoadInitialReceptionOptionsAsync();
            // The status is built last so that the default reflects the final selection and count.
            LoadAcceptanceStatus();
        }

        /// <summary>
        /// Shows the popup and returns the bool the popup passes through EndProcessCommand, closing
        /// the popup before returning whichever value it got.
        /// </summary>
        public async Task<bool> CollectReceptionExportOptionsAsync()
        {
            var receptionProcessPopup = new ReservesReceptionExportOptionsPopup(this);

            await DisplayPopupService.Instance.ShowPopupAsync(receptionProcessPopup);

            // A new completion source for each call keeps an earlier result from being returned
            // again.
            _tcsReceptionProcess = new TaskCompletionSource<bool>();
            bool receptionProcessResult = await _tcsReceptionProcess.Task;

            await DisplayPopupService.Instance.ClosePopupAsync(receptionProcessPopup);

            return receptionProcessResult;
        }
    }
}
