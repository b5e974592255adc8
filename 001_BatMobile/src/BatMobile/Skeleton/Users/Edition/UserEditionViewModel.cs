 /*
  * Backs a user-profile edit page: the form edits a clone of the user, while the original holds
  * the last server state, and the differences between the two drive change detection, the update
  * payload and the cancel prompt. On load the user is fetched from the server and cloned again.
  * Adding, annotating and deleting photos change the clone's attachments and are logged in
  * PhotosHistory. Leaving the page either validates (photo commit, JSON update of changed fields,
  * cache eviction, session refresh) or cancels (optional confirmation, then eviction of the cached
  * files of added photos). When the edited account is the logged-in one, the session, its
  * credentials and the stored password are updated locally.
  */
 using BatMobile.CouchDB.Attachments;
using BatMobile.CouchDB.Connection;
using BatMobile.CouchDB.Document;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Database.Accessors;
using BatMobile.Services;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.SDK.Utils;
using BatMobile.SDK.Utils.Exceptions;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Skeleton.Synchronization.Sites;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton.Users.Edition
{
    public class UserEditionViewModel : PageSkeletonViewModelBase
    {
        #region fields

        /// <summary>
        /// Working copy bound to the form; the field setters and gallery actions write here, so it
        /// can be compared with _originalUser.
        /// </summary>
        private UserBase _clonedUser;
        protected PieceJointeViewModel _currentItemGallery;
        /// <summary>
        /// Baseline for every change check; UpdateUser replaces it after each server fetch or
        /// commit.
        /// </summary>
        private UserBase _originalUser;
        private bool _isAnnotating;
        private bool _canEdit;
        /// <summary>
        /// Password returned by the popup, or null. A non-empty value counts as a change, is sent
        /// in the update JSON and is applied to the local credentials.
        /// </summary>
        private string _newPassword;

        /// <summary>
        /// HasChanged is false whenever this is false, so edits cannot be saved through
        /// NavigateBackAsync while the mail is invalid.
        /// </summary>
        private bool _isValidEmail;
        public bool IsValidEmail
        {
            get { return _isValidEmail; }
            set
            {
                _isValidEmail = value;
                OnPropertyChanged("IsValidEmail");
            }
        }

        #endregion

        #region Properties

        public override string NavigationId => _originalUser?.Id;
        public override string Title => _originalUser?.Username;

        public string Login => _clonedUser.Username;

        public string Type => _clonedUser.Profil.ValueToString();

        public string FullName => FirstName + " " + LastName;

        public string FirstName
        {
            get => _clonedUser.FirstName;
            set
            {
                _clonedUser.FirstName = value;
                OnPropertyChanged("FirstName");
                OnPropertyChanged("FullName");
                OnPropertyChanged("HasChanged");
            }
        }

        public string LastName
        {
            get => _clonedUser.LastName;
            set
            {
                _clonedUser.LastName = value;
                OnPropertyChanged("LastName");
                OnPropertyChanged("FullName");
                OnPropertyChanged("HasChanged");
            }
        }

        public string Mail
        {
            get => _clonedUser.Mail;
            set
            {
                _clonedUser.Mail = value;
                // Validation runs on each set, so the HasChanged notification below is evaluated
                // against the current mail.
                IsValidEmail = Tools.CheckEmailAddress(value);
                OnPropertyChanged("Mail");
                OnPropertyChanged("HasChanged");
            }
        }

        public bool CanEdit
        {
            get => _canEdit;
            set
            {
                _canEdit = value;
                OnPropertyChanged("CanEdit");
                // These commands' CanExecute lambdas read CanEdit. CanEdit becomes true only after
                // a successful server load in LoadVMAsync, so editing stays disabled offline or
                // after an error.
                CancelCommand.ChangeCanExecute();
                ModifyPasswordCommand.ChangeCanExecute();
                DeletePhotoCommand.ChangeCanExecute();
                AddPhotoCommand.ChangeCanExecute();
                AnnotatePhotoCommand.ChangeCanExecute();
            }
        }

        private ObservableCollection<IGalleryPhoto> _photos;
        public ObservableCollection<IGalleryPhoto> Photos
        {
            get { return _photos; }
            set
            {
                _photos = value;
                OnPropertyChanged("Photos");
            }
        }

        public PieceJointeViewModel CurrentItemGallery
        {
            get { return _currentItemGallery; }
            set
            {
                _currentItemGallery = value;
                if (_currentItemGallery != null)
                {
                    // The selected flag of the new current item follows CanEdit.
                    _currentItemGallery.IsSelected = CanEdit;
                }
                OnPropertyChanged("CurrentItemGallery");
            }
        }

        public bool IsAnnotating
        {
            get { return _isAnnotating; }
            set
            {
                _isAnnotating = value;
                OnPropertyChanged("IsAnnotating");
                // IsLoading includes IsAnnotating, so its binding has to be notified as well.
                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Computed on each read with no backing field, which is why every mutation raises
        /// "HasChanged" by name.
        /// </summary>
        public bool HasChanged => CheckUserHasChanged();

        public override bool IsLoading
        {
            // An annotation in progress is also reported as loading.
            get { return base.IsLoading || IsAnnotating; }
            set { base.IsLoading = value; }
        }

        #endregion

        #region Commands

        public MutexAsyncCommand CancelCommand { get; set; }
        public MutexAsyncCommand OpenFullScreenCommand { get; protected set; }
        public MutexAsyncCommand ReloadCommand { get; protected set; }
        public MutexAsyncCommand<IGalleryPhoto> DeletePhotoCommand { get; set; }
        public MutexAsyncCommand<UpdateEnclosuresInfos> AddPhotoCommand { get; set; }
        public MutexAsyncCommand<UpdateEnclosuresInfos> AnnotatePhotoCommand { get; set; }
        public MutexAsyncCommand ModifyPasswordCommand { get; protected set; }
        public MutexAsyncCommand OpenBrowserCommand { get; protected set; }

        #endregion

        #region history fields

        /// <summary>
        /// Gallery actions since the page opened, keyed by file name. Cancel evicts the cached
        /// files of Added entries, and validate evicts those of Deleted and Modified entries. Any
        /// entry also makes cancel ask for confirmation.
        /// </summary>
        protected List<GalleryAction> PhotosHistory = new List<GalleryAction>();

        #endregion

        #region "Constructors"

        public UserEditionViewModel(UserBase user) : base(true)
        {
            _originalUser = user;
            // Form edits go to this clone so they can be compared against _originalUser until they
            // are validated.
            _clonedUser = new User().Clone(_originalUser);

            CancelCommand = new MutexAsyncCommand(CancelFormPageAsync, () => CanEdit);
            OpenFullScreenCommand = new MutexAsyncCommand(OpenPieceJointeFullScreen);
            DeletePhotoCommand = new MutexAsyncCommand<IGalleryPhoto>(DeleteEnclosure, i => CanEdit);
            AddPhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(AddEnclosure, i => CanEdit);
            AnnotatePhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(AnnotateEnclosure, i => CanEdit);
            ReloadCommand = new MutexAsyncCommand(async () => await InitAsync());
            ModifyPasswordCommand = new MutexAsyncCommand(ModifyPassword, () => CanEdit);
            OpenBrowserCommand = new MutexAsyncCommand<string>(Tools.OpenInBrowser);
        }

        async Task ModifyPassword()
        {
            var passwordEditor = new PasswordEditPopup();
            await DisplayPopupService.Instance.ShowPopupAsync(passwordEditor);

            // A null result sets _newPassword to null, so a second popup that returns null also
            // clears a password chosen earlier.
            _newPassword = await passwordEditor.WaitResult();
            if (_newPassword != null)
            {
                await DisplayPopupService.Instance.MessageAsync(Wording.Skeleton.information,
                    Wording.Skeleton.passwordModificationInfo, Wording.Skeleton.ok);
                OnPropertyChanged("HasChanged");
            }
        }

        /// <summary>
        /// Applies the server's user to the session only when the edited account is the logged-in
        /// one, matched by username.
        /// </summary>
        async Task ReloadLocalServices()
        {
            //if the user updated somehow is his own user, we must apply the changes locally
            if (string.Equals(_originalUser.Username, ApplicationServices.Session.CurrentUser.Username))
            {
                // Copying these from the session user first means SetUser keeps the session's
                // local password and tracking setting instead of those on _originalUser.
                _originalUser.LocalPwd = ApplicationServices.Session.CurrentUser.LocalPwd; //keeping the local connection
                _originalUser.IsTrackingAllowed = ApplicationServices.Session.CurrentUser.IsTrackingAllowed;
                ApplicationServices.Session.SetUser(_originalUser);

                //if a new pasword has been forged
                if (!string.IsNullOrEmpty(_newPassword))
                {
                    //resetting service credentials
                    ResourceBringerService.Instance.InitServicesCredentials(_originalUser.Username, _newPassword,
                        ApplicationServices.Host + "/" + ServerSettings.DefaultWebServiceName + "/");

                    // The password is encrypted once, and the same object is shared by the stored
                    // connection, the session and _originalUser.
                    var pwd = new SDK.Utils.Security.EncryptedString();
                    pwd.Encrypt(_newPassword);

                    // The stored connection is updated and saved only when it already holds a
                    // password.
                    if (ApplicationServices.UserConnection.Password != null)
                    {
                        ApplicationServices.UserConnection.Password = pwd;
                        await ApplicationServices.UserConnection.Save().NoSync();
                    }

                    //resetting session's password
                    ApplicationServices.Session.SetPassword(pwd);
                    _originalUser.LocalPwd = pwd;
                }

                // Persists the session's current user after the changes above.
                await ApplicationServices.Session.CurrentUser.SaveForImport().NoSync();
            }
        }

        /// <summary>
        /// Field changes compare the clone with the baseline. A photo change needs both a history
        /// entry and an attachment stub flagged ToUpdate or ToRemove. Either kind counts only when
        /// the mail is valid, so an edited first name combined with a failing address gives false.
        /// </summary>
        bool CheckUserHasChanged()
        {
            var userHasChanged = !string.Equals(_originalUser.FirstName, _clonedUser.FirstName) ||
                                 !string.Equals(_originalUser.LastName, _clonedUser.LastName) ||
                                 !string.Equals(_originalUser.Mail, _clonedUser.Mail) ||
                                 !string.IsNullOrEmpty(_newPassword);

            var photoHasChanged = PhotosHistory.Any() && _clonedUser.Attachments.GetAll().Any(kv =>
                                      kv.Value is ICouchDBAttachmentStub stub &&
                                      (stub.ActionFlag == ActionFlag.ToUpdate || stub.ActionFlag == ActionFlag.ToRemove));

            return ((userHasChanged || photoHasChanged) && IsValidEmail);
        }

        /// <summary>
        /// Replaces the baseline with a user returned by the server, carrying over
        /// IsTrackingAllowed from the locally stored current user (null when there is none), then
        /// saves it for import. It does not re-clone; DownLoadAndUpdateUser does that itself.
        /// </summary>
        private async Task UpdateUser(UserBase newUser)
        {
            var currentUser = await UsersAccessor.GetCurrentUserAsync().NoSync();
            newUser.IsTrackingAllowed = currentUser?.IsTrackingAllowed;

            _originalUser = newUser;
            await _originalUser.SaveForImport().NoSync();
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default(CancellationToken))
        {
            try
            {
                // _clonedUser supplies only the Id here, because the called method replaces
                // _clonedUser with a fresh clone.
                await DownLoadAndUpdateUser(_clonedUser);
                CanEdit = true;
            }
            catch (Exception e)
            {
                // After a failure CanEdit stays false, but the form below is still filled from the
                // clone as it stands.
                await HandleException(e);
            }

            // The clone may have been replaced, so the bound fields are refreshed explicitly.
            OnPropertyChanged("FirstName");
            OnPropertyChanged("LastName");
            OnPropertyChanged("Mail");
            IsValidEmail = Tools.CheckEmailAddress(Mail);

            //default gallery
            Photos = new ObservableCollection<IGalleryPhoto>();

            // The gallery starts with at most the user's single Photo, added only when it has a
            // file name.
            if (!string.IsNullOrEmpty(_clonedUser.Photo.FileName))
            {
                Photos.Add(new PieceJointeViewModel(_clonedUser, _clonedUser.Photo));
                CurrentItemGallery = Photos.First() as PieceJointeViewModel;
            }
        }


        /// <summary>
        /// Offline, this throws ConnectionFailedException so HandleException shows the
        /// no-connection message.
        /// </summary>
        protected async Task DownLoadAndUpdateUser(UserBase user)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                var serveurUser = await WebServicesClient
                    .Get<User>(UrlBuilder.Combine(WSConsts.USER, user.Id))
                    .NoSync();

                await UpdateUser(serveurUser).NoSync();
                // Cloning again after UpdateUser makes the form edit, and compare against, the
                // data just received.
                _clonedUser = new User().Clone(_originalUser);

                await ReloadLocalServices().NoSync();
            }
            else
            {
                throw new ConnectionFailedException();
            }
        }

        /// <summary>
        /// Only fields that differ from the baseline are sent. For example, with only Mail edited
        /// the body is a single "email" property, plus "password" when one was chosen. The response
        /// document becomes the new baseline.
        /// </summary>
        protected async Task UploadAndCommitUserJson()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var json = new JObject();
                if (!string.Equals(FirstName, _originalUser.FirstName)) json.Add("firstname", FirstName);
                if (!string.Equals(LastName, _originalUser.LastName)) json.Add("lastname", LastName);
                if (!string.Equals(Mail, _originalUser.Mail)) json.Add("email", Mail);
                if (!string.IsNullOrEmpty(_newPassword)) json.Add("password", _newPassword);

                var response = await WebServicesClient.Put<StandardResponse<User>>(UrlBuilder.Combine(WSConsts.USER, _originalUser.Id, "/update/"), json)
                    .NoSync();

                await UpdateUser(response.Doc).NoSync();
            }
            else
            {
                throw new ConnectionFailedException();
            }
        }

        /// <summary>
        /// Commits the clone's pending attachment changes. When the response carries a User
        /// document, that document becomes the baseline, and the JSON update that follows compares
        /// against it.
        /// </summary>
        protected async Task UploadAndCommitUserPhoto()
        {
            var photoResponse = (await _clonedUser.CommitAttachments().NoSync())?.Doc as User;

            if (photoResponse != null)
                await UpdateUser(photoResponse);
        }

        /// <summary>
        /// Maps the failure to a message: network failures give the no-connection text, 401 gives
        /// bad login, other API errors give "status - content - service", and anything else gives
        /// unknown error.
        /// </summary>
        protected Task HandleException(Exception e)
        {
            var message = "";
            if (e is ConnectionFailedException || e.IsNetWorkException())
            {
                message = Wording.Skeleton.userEditionNoConnection;
            }
            else if (e is ApiException ex)
            {
                if ((int)ex.StatusCode == 401) message = Wording.Skeleton.userEditionBadLogin;
                else message = $"{ex.StatusCode} - {ex.Content} - {ex.Service}";
            }
            else
            {
                message = Wording.Skeleton.unknownError;
            }
            return ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, message, Wording.Skeleton.ok);
        }

        /// <summary>
        /// Confirmation is asked only when something differs from the baseline or a photo action
        /// was logged, and answering no keeps the page open. Otherwise the cached files of photos
        /// added in this session are deleted, since cancelling does not commit them.
        /// </summary>
        protected async Task CancelFormPageAsync()
        {
            if (!string.Equals(FirstName, _originalUser.FirstName) ||
                !string.Equals(LastName, _originalUser.LastName) ||
                !string.Equals(Mail, _originalUser.Mail) ||
                !string.IsNullOrEmpty(_newPassword) ||
                PhotosHistory.Any())
            {
                if (!await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.confirm,
                    Wording.Skeleton.cancelNavFormCancelModif, Wording.Skeleton.yes, Wording.Skeleton.no)) return;
            }

            foreach (var action in PhotosHistory)
            {
                if (action.Action == GalleryPossibleAction.Added)
                {
                    await ResourceBringerService.Instance.DeleteFileFromCacheAsync(_originalUser.GetAttachmentKey(action.FileName), SolbeRia.PCL.ResourceBringer.ResourceFormat.NONE);
                }
            }

            await AppViewModel.Instance.NavigateBackAsync();
        }

        /// <summary>
        /// Runs the photo commit, then the JSON update, then evicts cached files of deleted or
        /// replaced photos, then refreshes the session, then navigates back and shows a success
        /// notice. An exception stops the remaining steps, resets IsLoading and shows a message;
        /// when it happens before navigation the page stays open.
        /// </summary>
        protected async Task ValidateFormPageAsync()
        {
            try
            {
                IsLoading = true;

                var hasPhotoChanged = PhotosHistory.Any() &&
                                      _clonedUser.Attachments.GetAll().Any(
                                          kv => kv.Value is ICouchDBAttachmentStub stub
                                                && (stub.ActionFlag == ActionFlag.ToUpdate ||
                                                    stub.ActionFlag == ActionFlag.ToRemove));

                if (hasPhotoChanged) await UploadAndCommitUserPhoto();

                var hasJsonChanged = !string.Equals(FirstName, _originalUser.FirstName) ||
                                     !string.Equals(LastName, _originalUser.LastName) ||
                                     !string.Equals(Mail, _originalUser.Mail) ||
                                     !string.IsNullOrEmpty(_newPassword);

                if (hasJsonChanged) await UploadAndCommitUserJson();

                foreach (var action in PhotosHistory)
                {
                    if (action.Action == GalleryPossibleAction.Deleted ||
                        action.Action == GalleryPossibleAction.Modified)
                    {
                        await ResourceBringerService.Instance.DeleteFileFromCacheAsync(_originalUser.GetAttachmentKey(action.FileName), SolbeRia.PCL.ResourceBringer.ResourceFormat.NONE);
                    }
                }


                // Session and credentials are refreshed only when something was actually sent.
                if (hasJsonChanged || hasPhotoChanged) await ReloadLocalServices();

                SegmentAnalyticsService.TrackAction(TrackingAction.ProfileUpdate);

                await AppViewModel.Instance.NavigateBackAsync();
                if (hasJsonChanged || hasPhotoChanged)
                    await NotificationPopup.LaunchNewNotificationAsync(Wording.Skeleton.modificationsSaved,
                        NotificationMode.Success);
            }
            catch (Exception e)
            {
                IsLoading = false;
                await HandleException(e);
            }

            // IsLoading ends false on both the success and failure paths.
            IsLoading = false;
        }

        /// <summary>
        /// Saveable changes are validated. Anything else, including edits with an invalid mail,
        /// goes through the cancel path, which may prompt. The method returns true in both cases.
        /// </summary>
        public override async Task<bool> NavigateBackAsync()
        {
            if (HasChanged)
            {
                await ValidateFormPageAsync();
            }
            else
            {
                await CancelFormPageAsync();
            }
            return true;
        }

        /// <summary>
        /// A physical back never saves; it always takes the cancel path.
        /// </summary>
        public override async Task NavigateBackPhysicallyAsync()
        {
            await CancelFormPageAsync();
        }

        #endregion

        #region Actions

        #region delete

        /// <summary>
        /// Deletion asks for confirmation first. The history entry records the removed file name so
        /// that validation can evict its cached copy.
        /// </summary>
        protected virtual async Task DeleteEnclosure(IGalleryPhoto item)
        {
            if (await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.imageCancelTitle, Wording.Skeleton.imageCancelMsg, Wording.Skeleton.ok, Wording.Skeleton.cancel) && item is PieceJointeViewModel itemPjVm)
            {
                PhotosHistory.Add(new GalleryAction(itemPjVm.PJ.FileName, GalleryPossibleAction.Deleted));

                _clonedUser.RemovePieceJointe(itemPjVm.PJ);
                Photos.Remove(item);
                CurrentItemGallery = null;

                OnPropertyChanged("HasChanged");
            }
        }

        #endregion

        #region ajout

        protected virtual async Task AddEnclosure(UpdateEnclosuresInfos item)
        {

            // A new GUID name gives each added photo its own attachment key.
            var filename = Guid.NewGuid() + ".jpg";

            var newPj = await PieceJointe.Create(item.PhotoData, filename, _clonedUser.GetAttachmentKey(filename));

            var newPjvm = new PieceJointeViewModel(_clonedUser, newPj);

            PhotosHistory.Add(new GalleryAction(newPjvm.PJ.FileName, GalleryPossibleAction.Added));
            _clonedUser.AddPieceJointe(newPj);
            Photos.Add(newPjvm);
            CurrentItemGallery = newPjvm;

            OnPropertyChanged("HasChanged");
        }

        #endregion

        #region annotation

        /// <summary>
        /// The annotated image becomes a new attachment with a new GUID name that replaces the old
        /// one. History records Modified for the old name, evicted on validate, and Added for the
        /// new name, evicted on cancel.
        /// </summary>
        protected virtual async Task AnnotateEnclosure(UpdateEnclosuresInfos item)
        {
            var currentPhoto = item.Pjvm;

            if (currentPhoto is PieceJointeViewModel itemPJ)
            {
                var newFileName = Guid.NewGuid() + ".jpg";
                var newPj = await PieceJointe.Create(item.PhotoData, newFileName, _clonedUser.GetAttachmentKey(newFileName));
                var newPjvm = new PieceJointeViewModel(_clonedUser, newPj);

                PhotosHistory.Add(new GalleryAction(itemPJ.PJ.FileName, GalleryPossibleAction.Modified));
                PhotosHistory.Add(new GalleryAction(newPjvm.PJ.FileName, GalleryPossibleAction.Added));

                _clonedUser.ReplacePieceJointe(itemPJ.PJ, newPj);

                // The entry is found by attachment reference, so the new view model takes the same
                // index and gallery order is kept.
                var actualItem = Photos.FirstOrDefault(p => (p as PieceJointeViewModel).PJ == itemPJ.PJ);
                var indexToModify = Photos.IndexOf(actualItem);
                Photos[indexToModify] = newPjvm;
                CurrentItemGallery = newPjvm;

                OnPropertyChanged("HasChanged");
            }
        }

        #endregion

        #region actions

        /// <summary>
        ///     Command to open the piece jointe in full screen
        /// </summary>
        protected async Task OpenPieceJointeFullScreen(object param)
        {
            // Other parameter types are ignored. An open failure shows an error that includes the
            // exception message.
            if (param is PieceJointeViewModel photoVM)
            {
                try
                {
                    await DependencyService.Get<SDK.Utils.IUriOpener>().OpenUri(photoVM.Photo);
                }
                catch (Exception e)
                {
                    await ApplicationServices.Messager.MessageAsync(Wording.Ged.openDocErrorTitle,
                        string.Format(Wording.Ged.openDocErrorMsg, e.Message), Wording.Skeleton.ok);
                }
            }
        }

        #endregion

        #endregion
    }
}
