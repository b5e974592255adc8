/*
 * Coordinates the quitus signatures of a reserve for both the client and the subcontractor,
 * holding their persisted records and exposing each signature as an image. LoadVMAsync makes sure
 * both records exist. LaunchConfirmationProcessAsync opens a fresh signature view model for the
 * chosen mode and, on confirmation, writes the rendered signature into the matching record and
 * marks that side changed. The change flags raise Changed and decide what ValidateAsync saves,
 * while CancelAsync drops the records from SerializationCache instead of saving. ResetValidation
 * clears both quituses.
 */
using BatMobile.Site.Reserve.OPR;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.OBVOBEX
{
    public class QuitusSignatureEditionViewModel : ObservableObject
    {
        #region Fields
        ReserveOprModel _reserve;
        IReserveAccessService _accessService;
        /// <summary>
        /// Set by the constructor whether or not one is passed in; its ClientReserve may still be
        /// null until InitClientReserveIfNeeded runs.
        /// </summary>
        ClientReserveViewModel _clientReserveViewModel;

        QuitusSignatureViewModel _quitusSubcontractorSignatureVM;
        /// <summary>
        /// Replaced on every client launch; UpdateClientReserveAsync reads the selection,
        /// observations and drawing from the latest one.
        /// </summary>
        QuitusClientSignatureViewModel _quitusClientSignatureVM;

        bool _hasSubcontractorChanged;
        bool _hasClientChanged;
        #endregion

        #region Events
        public event EventHandler Changed;
        #endregion

        #region Properties

        #region technical
        public bool HasChanged => HasClientChanged || HasSubcontractorChanged;
        public bool IsQuitusEnabled => _reserve != null && _reserve.IsObvobex;
        /// <summary>
        /// Signatures are shown only for quitus-enabled reserves whose State equals 2.
        /// </summary>
        public bool CanShowSignatures => IsQuitusEnabled && _reserve.State == 2;
        #endregion

        #region Client

        public bool HasClientChanged
        {
            get => _hasClientChanged;
            // Changed is raised only when the flag is set to true; clearing it notifies bindings
            // but raises no event.
            set
            {
                _hasClientChanged = value;
                OnPropertyChanged(nameof(HasClientChanged));
                OnPropertyChanged(nameof(HasChanged));

                if (value)
                {
                    Changed?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Requires a stored signature and a reserve; a subcontractor user sees it only when the
        /// reserve State is 2, other users whenever it exists.
        /// </summary>
        public bool ShowClientSignature => !string.IsNullOrEmpty(_clientReserveViewModel?.ClientReserve?.Signature) && _reserve != null && (!Skeleton.Users.UserExtensions.IsSubcontractor(Skeleton.ApplicationServices.Session.CurrentUser) || _reserve.State == 2);

        /// <summary>
        /// The stream factory decodes the base64 signature each time the image loads; a blank value
        /// or a decoding failure yields Stream.Null, an empty image, instead of throwing.
        /// </summary>
        public ImageSource ClientSignature => ImageSource.FromStream(() =>
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_clientReserveViewModel.ClientReserve?.Signature))
                {
                    return Stream.Null;
                }

                return new MemoryStream(Convert.FromBase64String(_clientReserveViewModel.ClientReserve.Signature));
            }
            catch (Exception)
            {
                return Stream.Null;
            }
        });
        #endregion

        #region Subcontractor

        public SubcontractorReserve SubcontractorReserve { get; set; }

        public QuitusSignatureViewModel QuitusSubcontractorSignatureVM => _quitusSubcontractorSignatureVM;

        public bool HasSubcontractorChanged
        {
            get => _hasSubcontractorChanged;
            set
            {
                _hasSubcontractorChanged = value;
                OnPropertyChanged(nameof(HasSubcontractorChanged));
                OnPropertyChanged(nameof(HasChanged));

                if (value)
                {
                    Changed?.Invoke(this, null);
                }
            }
        }

        public bool ShowSubcontractorSignature => !string.IsNullOrEmpty(SubcontractorReserve?.Signature);

        /// <summary>
        /// Same decoding as ClientSignature, reading the subcontractor record instead.
        /// </summary>
        public ImageSource SubcontractorSignature => ImageSource.FromStream(() =>
        {
            try
            {
                if (string.IsNullOrWhiteSpace(SubcontractorReserve?.Signature))
                {
                    return Stream.Null;
                }

                return new MemoryStream(Convert.FromBase64String(SubcontractorReserve.Signature));
            }
            catch (Exception)
            {
                return Stream.Null;
            }
        });
        #endregion

        #endregion

        #region Ctor
        public QuitusSignatureEditionViewModel(ReserveOprModel reserve, IReserveAccessService accessService, ClientReserveViewModel clientRVM = null)
        {
            _reserve = reserve;
            _accessService = accessService;
            // A view model is built from the reserve when the caller passes none, so later code
            // dereferences this field without checks.
            _clientReserveViewModel = clientRVM ?? new ClientReserveViewModel(reserve);

            // Created up front so QuitusSubcontractorSignatureVM is not null before the first
            // launch; each subcontractor launch replaces it.
            _quitusSubcontractorSignatureVM = new QuitusSignatureViewModel(QuitusSignatureMode.Subcontractor, reserve);
            
        }
        #endregion

        #region Private
        /// <summary>
        /// Copies the confirmed client view model into the record: quitus flag, the chosen
        /// contact's identity, observations, today's date and the rendered signature. It reads
        /// SelectedContact.Model, so it relies on a contact having been picked, and setting
        /// HasClientChanged then raises Changed.
        /// </summary>
        async Task UpdateClientReserveAsync()
        {
            await InitClientReserveIfNeeded();

            _clientReserveViewModel.ClientReserve.HasQuitus = true;
            _clientReserveViewModel.ClientReserve.QuitusIdentite = _quitusClientSignatureVM.SelectedContact.Model.Identite;

            _clientReserveViewModel.ClientReserve.QuitusObservation = _quitusClientSignatureVM.QuitusObservations;
            
            // Only the day is kept, as local midnight expressed in UTC.
            _clientReserveViewModel.ClientReserve.QuitusDate = DateTools.LocalTodayAtMidnightUtc();

            _clientReserveViewModel.ClientReserve.Signature = QuitusSignatureHelper.GetFinalSignature(_quitusClientSignatureVM.DrawingSize, _quitusClientSignatureVM.CompletedPaths, _quitusClientSignatureVM.HorodatageString);
            
            HasClientChanged = true;

            // Signatures
            OnPropertyChanged(nameof(ShowClientSignature));
            OnPropertyChanged(nameof(ClientSignature));
        }

        async Task InitClientReserveIfNeeded()
        {
            if (_clientReserveViewModel.ClientReserve == null)
            {
                await _clientReserveViewModel.InitClientReserveIfNeededAsync();
            }
        }

        /// <summary>
        /// Fetches or creates the subcontractor record under the reserve's IdRoot, keyed by
        /// SubcontractorReserve.Prefix plus the reserve Id, and attaches it to the reserve's plan;
        /// an instance already held is kept as is.
        /// </summary>
        async Task InitSubcontractorReserveIdNeeded()
        {
            if (SubcontractorReserve == null)
            {
                SubcontractorReserve = await LazySerialization.GetOrCreateAsync<SubcontractorReserve>(_reserve.IdRoot, SubcontractorReserve.Prefix + _reserve.Id);
                SubcontractorReserve.ContainerId = _reserve.IdPlan;
            }
        }

        async Task<bool> LaunchClientConfirmationProcessAsync()
        {
            await InitClientReserveIfNeeded();

            // A new view model per launch starts with no contact selected and no drawing.
            _quitusClientSignatureVM = new QuitusClientSignatureViewModel(_clientReserveViewModel.ClientReserve, _reserve, _accessService);

            var confirmation = await _quitusClientSignatureVM.LaunchConfirmationProcessAsync();

            // A declined confirmation leaves the record untouched and returns false.
            if (confirmation)
            {
                await UpdateClientReserveAsync().NoSync();
            }

            return confirmation;
        }

        async Task<bool> LaunchSubcontractorConfirmationProcessAsync()
        {
            _quitusSubcontractorSignatureVM = new QuitusSignatureViewModel(QuitusSignatureMode.Subcontractor, _reserve);

            var confirmation = await _quitusSubcontractorSignatureVM.LaunchConfirmationProcessAsync();

            if (confirmation)
            {
                await UpdateSubcontractorReserveAsync().NoSync();
            }

            return confirmation;
        }
        #endregion

        #region Public
        /// <summary>
        /// Clears every quitus field of the client record and the subcontractor signature when
        /// those records exist, and marks both sides changed so ValidateAsync saves the cleared
        /// state; Changed is raised once per side.
        /// </summary>
        public void ResetValidation()
        {
            if (_clientReserveViewModel.ClientReserve != null)
            {
                _clientReserveViewModel.ClientReserve.HasQuitus = false;
                _clientReserveViewModel.ClientReserve.QuitusDate = null;
                _clientReserveViewModel.ClientReserve.QuitusIdentite = null;
                _clientReserveViewModel.ClientReserve.QuitusObservation = null;
                _clientReserveViewModel.ClientReserve.Signature = null;
            }
            if (SubcontractorReserve != null)
            {
                SubcontractorReserve.Signature = null;
            }

            HasClientChanged = true;
            HasSubcontractorChanged = true;

            OnPropertyChanged(nameof(ShowClientSignature));
            OnPropertyChanged(nameof(ShowSubcontractorSignature));
        }

        /// <summary>
        /// With updateSignature false, or no stroke drawn, this only makes sure the record exists
        /// and leaves its signature and change flag alone.
        /// </summary>
        public async Task UpdateSubcontractorReserveAsync(bool updateSignature = true)
        {
            await InitSubcontractorReserveIdNeeded();

            if (updateSignature && _quitusSubcontractorSignatureVM.CompletedPaths.Any())
            {
                SubcontractorReserve.Signature = QuitusSignatureHelper.GetFinalSignature(_quitusSubcontractorSignatureVM.DrawingSize, _quitusSubcontractorSignatureVM.CompletedPaths, _quitusSubcontractorSignatureVM.HorodatageString);

                HasSubcontractorChanged = true;

                // Signatures
                OnPropertyChanged(nameof(ShowSubcontractorSignature));
                OnPropertyChanged(nameof(SubcontractorSignature));
            }
        }

        public async Task<bool> LaunchConfirmationProcessAsync(QuitusSignatureMode mode)
        {
            return mode == QuitusSignatureMode.Client ? await LaunchClientConfirmationProcessAsync() : await LaunchSubcontractorConfirmationProcessAsync();
        }

        /// <summary>
        /// Saves only records that exist and were marked changed, subcontractor first; the change
        /// flags are not reset here.
        /// </summary>
        public async Task ValidateAsync()
        {
            if (HasSubcontractorChanged && SubcontractorReserve != null)
            {
                await SubcontractorReserve.Save().NoSync();
            }

            if (HasClientChanged && _clientReserveViewModel.ClientReserve != null)
            {
                await _clientReserveViewModel.ClientReserve.Save().NoSync();
            }
        }

        /// <summary>
        /// Evicts both records from SerializationCache by Id without saving, so edits held in those
        /// instances are not written by this method.
        /// </summary>
        public Task CancelAsync()
        {
            if (_clientReserveViewModel.ClientReserve != null)
            {
                SerializationCache.Instance.RemoveObject(_clientReserveViewModel.ClientReserve.Id);
            }
            if (SubcontractorReserve != null)
            {
                SerializationCache.Instance.RemoveObject(SubcontractorReserve.Id);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Does nothing for reserves without quitus; otherwise loads both records before notifying
        /// the signature bindings.
        /// </summary>
        public async Task LoadVMAsync()
        {
            if (IsQuitusEnabled)
            {
                await InitClientReserveIfNeeded();
                await InitSubcontractorReserveIdNeeded();

                RefreshSignatures();
            }
        }

        /// <summary>
        /// Raises notifications for every signature display property so bindings re-read them,
        /// which also rebuilds both image sources.
        /// </summary>
        public void RefreshSignatures()
        {
            OnPropertyChanged(nameof(CanShowSignatures));
            OnPropertyChanged(nameof(ShowClientSignature));
            OnPropertyChanged(nameof(ShowSubcontractorSignature));
            OnPropertyChanged(nameof(ClientSignature));
            OnPropertyChanged(nameof(SubcontractorSignature));
        }
        #endregion
    }
}
