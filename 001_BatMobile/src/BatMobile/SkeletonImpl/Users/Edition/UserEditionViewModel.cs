/*
 * Edits the signed-in user's account: first and last name, email, password and a single profile
 * picture. The form writes only to `_clonedUser`, while `_originalUser` holds the last server
 * state. `CanValidate` compares the two, plus the pending password and the photo history, and
 * `NavigateBackAsync` uses it to choose between saving and cancelling. Loading refreshes the
 * authentication token, downloads the current user and only then sets `CanEdit`, which gates every
 * editing command. Saving commits the profile fields, then the photo, then the password, each
 * through its own service, and refreshes the session when the edited user is the session user.
 */
using BatMobile.CouchDB.Exceptions;
using static BatMobile.ResourceNavigation.Navigators.ThirdPartyNavigators;
using BatMobile.SDK.Controls.Notification;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.SDK.Utils;
using BatMobile.SDK.Utils.Exceptions;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Services;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Utils;
using BatMobile.Synchronization.Services.Users;
using BatMobile.Utils;
using BatMobile.Wording;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.SkeletonImpl.Users.Edition
{
    using Skeleton = BatMobile.Wording.Skeleton;
    using static BatMobile.Skeleton.ApplicationServices;

    /// <summary>
    /// View model d'édition du compte de l'utilisateur
    /// </summary>
    public class UserEditionViewModel : PageSkeletonViewModelBase
    {
        #region Private members

        /// <summary>
        /// Working copy bound to the form. Every property setter writes here, so the form can be
        /// abandoned without touching `_originalUser`.
        /// </summary>
        UserDto _clonedUser;
        /// <summary>
        /// Baseline for change detection and for attachment cache keys. `UpdateUser` replaces it
        /// after each download or successful commit.
        /// </summary>
        UserDto _originalUser;
        bool _isAnnotating;
        bool _canEdit;
        /// <summary>
        /// Pending password from `ModifyPassword`. A null result from the editor overwrites any
        /// earlier value, and only a non-empty value counts as a change.
        /// </summary>
        string _newPassword;
        bool _isValidEmail;
        ObservableCollection<IGalleryPhoto> _photos;

        /// <summary>
        /// Backing field of `CurrentItemGallery`. `CheckPhotoChanged` treats this selection as the
        /// picture that would be saved.
        /// </summary>
        protected PieceJointeViewModel _currentItemGallery;

        #endregion

        #region Properties

        /// <summary>
        /// Obtient l'identifiant de la navigation, pour aider à retrouver cette instance à
        /// tout moment.
        /// </summary>
        public override string NavigationId => _originalUser?.Id;

        public override string Title => Wording.Business.myAccount;

        public string Login => _clonedUser.Username;

        /// <summary>
        /// Joins the user type for the session space's source id with the space name in
        /// parentheses.
        /// </summary>
        public string Type => _clonedUser.GetUserType(Session.Space.SourceId).ValueToString() + " (" + Session.Space.GetName() + ")";

        public string FullName => _clonedUser.GetUserFullName();

        public string FirstName
        {
            get => _clonedUser.FirstName;
            // Each name setter raises `FullName`, its validity flag and `CanValidate`, because all
            // three are computed from the name and would otherwise show stale values.
            set
            {
                _clonedUser.FirstName = value;
                OnPropertyChanged();
                OnPropertyChanged("FullName");
                OnPropertyChanged("IsFirstNameValid");
                OnPropertyChanged("CanValidate");
            }
        }

        public string LastName
        {
            get => _clonedUser.LastName;
            set
            {
                _clonedUser.LastName = value;
                OnPropertyChanged();
                OnPropertyChanged("FullName");
                OnPropertyChanged("IsLastNameValid");
                OnPropertyChanged("CanValidate");
            }
        }

        /// <summary>
        /// Validity is delegated to the `IsStringNameValid` extension and recomputed on every read.
        /// </summary>
        public bool IsLastNameValid => LastName.IsStringNameValid();
        public bool IsFirstNameValid => FirstName.IsStringNameValid();

        public string Mail
        {
            get => _clonedUser.Email;
            set
            {
                _clonedUser.Email = value;
                // `IsValidEmail` is only updated here, so it stays false until the `Mail` setter
                // runs. It is updated before the notifications so that `CanValidate` reads the new
                // value.
                IsValidEmail = SolbeRia.XForms.SDK.Utils.Tools.CheckEmailAddress(value);
                OnPropertyChanged();
                OnPropertyChanged("CanValidate");
            }
        }

        public bool IsValidEmail
        {
            get { return _isValidEmail; }
            set
            {
                _isValidEmail = value;
                OnPropertyChanged();
            }
        }

        public bool CanEdit
        {
            get => _canEdit;
            // Each command whose can-execute predicate reads `CanEdit` is refreshed here, so the
            // buttons enable as soon as loading succeeds.
            set
            {
                _canEdit = value;
                OnPropertyChanged();
                CancelCommand.ChangeCanExecute();
                ModifyPasswordCommand.ChangeCanExecute();
                DeletePhotoCommand.ChangeCanExecute();
                AddPhotoCommand.ChangeCanExecute();
                AnnotatePhotoCommand.ChangeCanExecute();
            }
        }

        public ObservableCollection<IGalleryPhoto> Photos
        {
            get => _photos;
            set
            {
                _photos = value;
                OnPropertyChanged();
            }
        }

        public PieceJointeViewModel CurrentItemGallery
        {
            get => _currentItemGallery;
            set
            {
                _currentItemGallery = value;
                // A newly selected photo is marked selected only while editing is allowed.
                if (_currentItemGallery != null)
                {
                    _currentItemGallery.IsSelected = CanEdit;
                }
                OnPropertyChanged();
            }
        }

        public bool IsAnnotating
        {
            get => _isAnnotating;
            set
            {
                // `IsLoading` is raised as well because the override below includes
                // `IsAnnotating`.
                _isAnnotating = value;
                OnPropertyChanged();
                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Requires at least one pending change and all three fields valid. It is not cached, so
        /// every mutation that affects it raises `CanValidate` by name.
        /// </summary>
        public bool CanValidate => CheckUserChanged() && IsValidEmail && IsFirstNameValid && IsLastNameValid;

        /// <summary>
        /// Relies on `Photos` being non-null, which the constructor ensures.
        /// </summary>
        public bool HasPicture => Photos.Any();

        public override bool IsLoading
        {
            // Reports loading while either the base flag or the annotation flag is set, but the
            // setter only writes the base flag.
            get => base.IsLoading || IsAnnotating;
            set => base.IsLoading = value;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Obtient la commande d'annulation
        /// </summary>
        public MutexAsyncCommand CancelCommand { get; set; }

        /// <summary>
        /// Commande pour ouvrir le mode plein écran sur une pièce jointe
        /// </summary>
        public MutexAsyncCommand OpenFullScreenCommand { get; protected set; }

        /// <summary>
        /// Commande d'actualisation de la gallerie photo
        /// </summary>
        public MutexAsyncCommand ReloadCommand { get; protected set; }

        public MutexAsyncCommand<IGalleryPhoto> DeletePhotoCommand { get; set; }
        public MutexAsyncCommand<UpdateEnclosuresInfos> AddPhotoCommand { get; set; }
        public MutexAsyncCommand<UpdateEnclosuresInfos> AnnotatePhotoCommand { get; set; }

        /// <summary>
		/// Commande de modification du mot de passe
		/// </summary>
		public MutexAsyncCommand ModifyPasswordCommand { get; protected set; }

        /// <summary>
        /// Commande de navigation vers le navigateur pour voir les notifications
        /// </summary>
        public MutexAsyncCommand OpenNotificationsCommand { get; protected set; }

        #endregion

        #region Protected members

        /// <summary>
        /// Ordered log of gallery actions. `CheckPhotoChanged` needs any entry,
        /// `CommitUserPhotoAsync` uses only the last one, and cancel and save walk all entries to
        /// clean the cache. This class never clears it.
        /// </summary>
        protected List<GalleryAction> PhotosHistory = new List<GalleryAction>();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructeur de l'objet UserEditionViewModel
        /// </summary>
        public UserEditionViewModel(UserDto user) : base(true)
        {
            _originalUser = user;
            // The clone gives the form its own object, so the edits can be compared with the
            // untouched `_originalUser`.
            _clonedUser = _originalUser.Clone();
            Photos = new ObservableCollection<IGalleryPhoto>();
            CancelCommand = new MutexAsyncCommand(CancelFormPageAsync, () => CanEdit);
            OpenFullScreenCommand = new MutexAsyncCommand(OpenPieceJointeFullScreen);
            DeletePhotoCommand = new MutexAsyncCommand<IGalleryPhoto>(DeleteEnclosure, i => CanEdit);
            AddPhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(AddEnclosure, i => CanEdit);
            AnnotatePhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(AnnotateEnclosure, i => CanEdit);
            // Reruns the base initialisation with no navigation parameter.
            ReloadCommand = new MutexAsyncCommand(async () => await InitAsync(null));
            ModifyPasswordCommand = new MutexAsyncCommand(ModifyPassword, () => CanEdit);
            OpenNotificationsCommand = new MutexAsyncCommand(OpenNotificationsBrowserLinkAsync);
        }

        private async Task OpenNotificationsBrowserLinkAsync()
        {
            await BelneRelWebNavigator.NavigateToNotificationsAsync();
        }

        private async Task ModifyPassword()
        {
            // A null result means no new password was given, so nothing is recorded as pending.
            _newPassword = await new PasswordEditor().AskForNewPasswordAsync();

            if (_newPassword != null)
            {
                // Le mot de passe a été rempli correctement
                await Services.DisplayPopupService.Instance.MessageAsync(title: Skeleton.information,
                    msg: Skeleton.passwordModificationInfo,
                    closeButton: Skeleton.ok);
                // A non-empty `_newPassword` now makes `CheckUserPasswordChanged` true, so
                // `CanValidate` must be re-read.
                OnPropertyChanged("CanValidate");
            }
        }

        #endregion

        private async Task ReloadLocalServices()
        {
            // The session is updated only when the edited account is the current session user. The
            // user is then saved for import.
            if (string.Equals(_originalUser.Id, Session.CurrentUser.Id))
            {
                await Session.SetUserAsync(_originalUser);
                await CurrentUserServices.SaveCurrentUserForImportAsync(Session.CurrentUser).NoSync();
            }
        }

        private bool CheckUserJsonChanged()
        {
            // Compares with ordinal string equality, so a case change such as "ann" to "Ann"
            // counts as a change, and two nulls count as equal.
            return !string.Equals(_originalUser.FirstName, _clonedUser.FirstName) || !string.Equals(_originalUser.LastName, _clonedUser.LastName) || !string.Equals(_originalUser.Email, _clonedUser.Email);
        }

        private bool CheckUserPasswordChanged()
        {
            // An empty password counts as no change.
            return !string.IsNullOrEmpty(_newPassword);
        }

        private bool CheckUserChanged()
        {
            return (CheckUserJsonChanged() || CheckUserPasswordChanged()) || CheckPhotoChanged();
        }

        private bool CheckPhotoChanged()
        {
            // Both conditions are needed. Example: the stored picture is "p" and the user adds
            // "a.jpg"; the history is non-empty and "a.jpg" differs from "p", so this is true. If
            // the user deletes the only photo, the selection becomes null, which also differs from
            // "p".
            return PhotosHistory.Any() && !string.Equals(CurrentItemGallery?.PJ.FileName, _clonedUser.GetPictureIdentifier());
        }

        private async Task UpdateUser(UserDto newUser)
        {
            // Changes only the baseline and leaves `_clonedUser` untouched. Callers re-clone where
            // the form must reflect the new state.
            _originalUser = newUser;
            await CurrentUserServices.SaveCurrentUserForImportAsync(_originalUser).NoSync();
        }

        protected void UpdateUserProperties()
        {
            // Raises each displayed property so the bindings re-read from `_clonedUser` after it
            // has been replaced.
            OnPropertyChanged("FirstName");
            OnPropertyChanged("LastName");
            OnPropertyChanged("Mail");
            OnPropertyChanged("FullName");
            OnPropertyChanged("Type");
            OnPropertyChanged("Login");
            OnPropertyChanged("HasPicture");
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            // If the token refresh fails, nothing is downloaded and `CanEdit` stays false, leaving
            // the form read-only.
            HandleWebServiceStatus refreshStatus = await AuthenticationTokenRefresher.ExplicitRefreshAsync();
            if (refreshStatus == HandleWebServiceStatus.Success)
            {
                try
                {
                    await DownloadAndUpdateUserAsync();
                    // Reached only when the download did not throw, so a failed load keeps editing
                    // disabled.
                    CanEdit = true; // Permet d'activer les champs de saisie
                }
                catch (Exception e)
                {
                    await HandleException(e);
                }
                // Runs even after an error, so the form shows whichever clone is held, which may
                // still be the one made in the constructor.
                UpdateUserProperties();
                if (_clonedUser.HasPicture)
                {
                    // Clearing first prevents a duplicate entry when the page is reloaded.
                    Photos.Clear();
                    // The attachment's file name is the stored picture identifier, so this
                    // selection matches `_clonedUser` and `CheckPhotoChanged` sees no change.
                    Photos.Add(new PieceJointeViewModel(_clonedUser, new PieceJointe() { FileName = _clonedUser.GetPictureIdentifier() }));
                    CurrentItemGallery = Photos.First() as PieceJointeViewModel;
                    OnPropertyChanged("HasPicture");
                }
            }
        }

        protected async Task DownloadAndUpdateUserAsync()
        {
            // Only downloads when there is Internet access; otherwise it throws
            // `ConnectionFailedException` for the caller's handler.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await UpdateUser(await new CurrentUserService().GetCurrentUserAsync().NoSync()).NoSync();
                // Re-cloning after the download discards any edits in the form and resets it to
                // the server values.
                _clonedUser = _originalUser.Clone();
                await ReloadLocalServices().NoSync();
            }
            else
            {
                throw new CouchDB.Exceptions.ConnectionFailedException();
            }
        }

        protected async Task HandleException(Exception e)
        {
            // Checks are tried in order: network errors, version errors, status errors, then
            // specific HTTP codes, with a generic message last.
            string errorMessage = "";
            if (e.IsNetWorkException())
            {
                errorMessage = Skeleton.userEditionNoConnection;
            }
            else
            {
                CouchDB.Exceptions.ApiException ae = e as CouchDB.Exceptions.ApiException;
                if (ae != null)
                {
                    if (ae.IsVersionException())
                    {
                        // C'est une exception liée à une version obsolète ou incompatible, on laisse faire le WebServicesService
                        await WebServicesService.ManageVersionExceptionAsync(ae.ToVersionException());
                        // Version errors are handled entirely by `WebServicesService`, and no
                        // popup is shown here.
                        return;
                    }
                    if (ae.IsStatusErrorException() && ae.GetApiErrorDto() is ApiErrorDto  aed1)
                    {
                        // Processing does not stop after this call, so a message is still chosen
                        // below and shown as well.
                        await WebServicesService.ManageStatusErrorExceptionAsync(aed1.Infos, new HandleWebServiceOptions(true, true));
                    }
                    // A 409 Conflict carrying the known duplicate-mail error gets a dedicated
                    // message.
                    if (ae.StatusCode == System.Net.HttpStatusCode.Conflict && ae.GetApiErrorDto() is ApiErrorDto aed && aed.IsKnownError(CouchDB.Exceptions.ApiKnownError.DuplicateUserMail))
                    {
                        errorMessage = Wording.Business.userEditionMailConflict;
                    }
                    else if (ae.StatusCode == System.Net.HttpStatusCode.BadRequest && ae.GetApiErrorDto() is ApiErrorDto aed2 && aed2.IsKnownError(CouchDB.Exceptions.ApiKnownError.InvalidPasswordBlacklisted))
                    {
                        // A 400 Bad Request whose password is on the blacklist gets its own
                        // message.
                        errorMessage = Wording.Business.passwordEditionNotPossibleBlacklist;
                    }
                    else if (ae.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        errorMessage = Skeleton.userEditionBadLogin;
                    }
                    else
                    {
                        // Falls back to the status code, response content and service name joined
                        // with " - ".
                        errorMessage = $"{ae.StatusCode} - {ae.Content} - {ae.Service}";
                    }
                }
                else
                {
                    errorMessage = Skeleton.unknownError;
                }
            }
            // One error popup is shown for every path except version errors, which return early.
            await Messager.MessageAsync(Skeleton.error, errorMessage, Skeleton.ok);
        }

        /// <summary>
        /// Methode de callback de la navigation, pour gérer le retour vers la page précédente
        /// </summary>
        /// <returns></returns>
        protected async Task<bool> CancelFormPageAsync()
        {
            // Si rien n'a été modifié, ou que l'utilisateur confirme, on repasse à la page d'accueil
            if (CheckUserChanged())
            {
                // Confirmation is asked only when something changed. An unchanged form leaves
                // without prompting.
                bool result = await Messager.MessageAsync(title: Skeleton.confirm,
                    msg: Skeleton.cancelNavFormCancelModif,
                    acceptButton: Skeleton.yes,
                    cancelButton: Skeleton.no);
                if (!result)
                {
                    // Returning false keeps the user on the page with the edits intact.
                    return false;
                }
            }

            //Nettoyage du cache
            foreach (var gallerysAction in PhotosHistory)
            {
                if (gallerysAction.Action == GalleryPossibleAction.Added)
                {
                    // Added photos exist only in the local cache, so cancelling deletes them.
                    // Their keys are built from `_originalUser`.
                    await ResourceBringerService.Instance.DeleteFileFromCacheAsync(_originalUser.GetAttachmentKey(gallerysAction.FileName), ResourceFormat.NONE);
                }
            }

            await AppViewModel.Instance.NavigateBackAsync();
            return true;
        }

        protected async Task<bool> ValidateFormPageAsync()
        {
            // Raised first so the spinner covers the token refresh and every commit.
            IsLoading = true;

            HandleWebServiceStatus refreshStatus = await AuthenticationTokenRefresher.ExplicitRefreshAsync();
            if (refreshStatus == HandleWebServiceStatus.Success)
            {
                try
                {
                    //Nettoyage du cache
                    foreach (var gallerysAction in PhotosHistory)
                    {
                        // On save, deleted and replaced files are dropped from the cache. Added
                        // files are kept because `CommitUserPhotoAsync` uploads from the cache.
                        if(gallerysAction.Action == GalleryPossibleAction.Deleted || gallerysAction.Action == GalleryPossibleAction.Modified)
                        {
                            await ResourceBringerService.Instance.DeleteFileFromCacheAsync(_originalUser.GetAttachmentKey(gallerysAction.FileName), ResourceFormat.NONE);
                        }
                    }

                    // Order matters: the profile fields are committed first, then the photo, then
                    // the session is reloaded, and the password is sent last.
                    bool jsonChanged = CheckUserJsonChanged();
                    if (jsonChanged)
                    {
                        await CommitUserJsonAsync();
                    }

                    bool photoChanged = CheckPhotoChanged();
                    if (photoChanged)
                    {
                        await CommitUserPhotoAsync();
                    }

                    if (jsonChanged || photoChanged)
                    {
                        // The session is reloaded only when stored user data changed; a password
                        // change alone does not modify the user object.
                        await ReloadLocalServices();
                    }

                    bool passwordChanged = CheckUserPasswordChanged();
                    if (passwordChanged)
                    {
                        await CommitUserPasswordAsync();
                    }

                    // Tracked on every successful pass, even when nothing changed.
                    SegmentAnalyticsService.TrackAction(TrackingAction.ProfileUpdate);
                    //Navigation vers page d'accueil
                    await AppViewModel.Instance.NavigateBackAsync();
                    // Notification de confirmation
                    if (jsonChanged || photoChanged || passwordChanged)
                    {
                        // Confirmation appears only when at least one commit ran.
                        await NotificationPopup.LaunchNewNotificationAsync(text: Skeleton.modificationsSaved,
                                                 mode: NotificationMode.Success);
                    }
                }
                catch (Exception e)
                {
                    // Any failure stops later commits, clears the spinner, reports the error and
                    // returns false, so the page stays open.
                    IsLoading = false;
                    await HandleException(e);
                    return false;
                }
            }
            // Also reached when the token refresh did not succeed. In that case nothing is
            // committed and no navigation happens.
            IsLoading = false;
            return true;
        }

        #region INavigable implementation

        /// <summary>
        /// Methode de callback de la navigation, pour gérer le retour vers la page précédente
        /// </summary>
        /// <returns></returns>
        public override async Task<bool> NavigateBackAsync()
        {
            // A valid, changed form is saved; otherwise the cancel path runs, which may ask the
            // user for confirmation.
            if (CanValidate)
            {
                return await ValidateFormPageAsync();
            }
            return await CancelFormPageAsync();
        }

        /// <summary>
        /// Méthode de callback de la navigation, pour gérer le retour vers la page précédente
        /// via le back bentton du téléphone
        /// </summary>
        public override async Task NavigateBackPhysicallyAsync()
        {
            // The hardware back button always takes the cancel path and never saves.
            await CancelFormPageAsync();
        }

        #endregion

        #region Webservice calls

        protected async Task CommitUserPhotoAsync()
        {
            // Only the final action decides what is sent. Example: the history [Modified old,
            // Added new] uploads "new". The caller runs this only when the history is non-empty,
            // so `Last()` has an element.
            GalleryAction lastPhotoAction = PhotosHistory.Last();
            UserDto remoteUser = null;
            var currentUserPictureService = new CurrentUserPictureService();

            if (lastPhotoAction.Action == GalleryPossibleAction.Added)
            {
                // Fetches the picture file through its cache key in its original format.
                var photoResource = (await ResourceBringerService.Instance.BringResourceFileAsync(
                                _clonedUser.GetAttachmentKey(lastPhotoAction.FileName),
                                _clonedUser.GetAttachmentWebServiceRelativeURI(lastPhotoAction.FileName),
                                ResourceOutputFormat.ORIGINAL,
                                BringResourceErrorHandling.Nothing).NoSync());
                // If the file is unavailable, nothing is uploaded, `remoteUser` stays null and the
                // baseline is unchanged.
                if (photoResource.ResourceAvailable)
                {
                    // The MIME type comes from the file extension, which is always ".jpg" for
                    // files created in this class.
                    remoteUser = await currentUserPictureService.PutPictureAsync(photoResource.ResourcePath, BatMobile.Skeleton.Utils.MIME.tryGetMIMEType(Path.GetExtension(lastPhotoAction.FileName))).NoSync();
                    // Une fois l'image envoyé, on renomme le fichier cache pour que le mecanisme de cache fonctionne
                    await IOHelper.RenameFileAsync(photoResource.ResourcePath, remoteUser.GetPictureIdentifier());
               }
            }
            else if (lastPhotoAction.Action == GalleryPossibleAction.Deleted)
            {
                // Any other last action, such as Modified, sends nothing.
                remoteUser = await currentUserPictureService.DeletePictureAsync().NoSync();
            }
            // The baseline is replaced only when the server returned a user.
            if (remoteUser != null)
            {
                await UpdateUser(remoteUser);
            }
        }

        protected async Task CommitUserJsonAsync()
        {
            var currentUserService = new CurrentUserService();
            // Sends the baseline together with the form's current values, and the returned user
            // becomes the new baseline.
            UserDto remoteUser = await currentUserService.UpdateCurrentUserAsync(_originalUser, FirstName, LastName, Mail).NoSync();
            if(remoteUser != null)
            {
                await UpdateUser(remoteUser).NoSync();
            }
        }

        protected async Task CommitUserPasswordAsync()
        {
            var service = new CurrentUserPasswordService();
            // The response is not used, and `_newPassword` keeps its value afterwards.
            StandardResponse remoteUser = await service.UpdateCurrentUserPasswordAsync(_newPassword).NoSync();
            // Rien a faire
        }

        /// <summary>
        /// Callback de suppression d'élément dans la galerie
        /// </summary>
        /// <param name="item">L'élément à supprimer</param>
        protected virtual async Task DeleteEnclosure(IGalleryPhoto item)
        {
            bool result = await Messager.MessageAsync(title: Skeleton.imageCancelTitle,
                    msg: Skeleton.imageCancelMsg,
                    acceptButton: Skeleton.ok,
                    cancelButton: Skeleton.cancel);

            // Only `PieceJointeViewModel` items are removed; other items are ignored even after
            // the user confirms.
            if (result && item is PieceJointeViewModel itemPJ)
            {
                // The file name is recorded before removal so that the history keeps track of it.
                PhotosHistory.Add(new GalleryAction(itemPJ.PJ.FileName, GalleryPossibleAction.Deleted));
                Photos.Remove(item);
                // The selection moves to a remaining photo, or is cleared when none is left, so
                // CheckPhotoChanged compares its file name with the stored picture.
                CurrentItemGallery = Photos.LastOrDefault() as PieceJointeViewModel;
                // Both flags are raised because the removal changes the photo check and the photo
                // count.
                OnPropertyChanged("CanValidate");
                OnPropertyChanged("HasPicture");
            }
        }

        /// <summary>
        /// Callback d'ajout d'élément dans la galerie
        /// </summary>
        /// <param name="item">L'élément à ajouter</param>
        protected virtual async Task AddEnclosure(UpdateEnclosuresInfos item)
        {
            // The `using` disposes the supplied item once the attachment has been created.
            using (item)
            {
                // A GUID file name keeps each new file's cache key distinct from every earlier
                // one.
                string newFileName = Guid.NewGuid().ToString() + ".jpg";
                // Stores the final image under the clone's attachment key for the new name.
                PieceJointe newPj = await PieceJointe.Create(item.FinalSource, newFileName, _clonedUser.GetAttachmentKey(newFileName));
                var newPjVM = new PieceJointeViewModel(_clonedUser, newPj);
                // Logged as Added so that cancel removes the cached file and save uploads it, as
                // long as it is the last action.
                PhotosHistory.Add(new GalleryAction(newPjVM.PJ.FileName, GalleryPossibleAction.Added));
                Photos.Add(newPjVM);
                
                // Selecting the new photo makes it the candidate picture compared in
                // `CheckPhotoChanged`.
                CurrentItemGallery = newPjVM;
                OnPropertyChanged("CanValidate");
                OnPropertyChanged("HasPicture");
            }
        }

        /// <summary>
        /// Callback d'annotation d'élément dans la galerie
        /// </summary>
        /// <param name="item">L'élément à annoter</param>
        protected virtual async Task AnnotateEnclosure(UpdateEnclosuresInfos item)
        {
            using (item)
            {
                // Items that are not `PieceJointeViewModel` are skipped without any change.
                IGalleryPhoto photo = item.Pjvm;
                if (photo is PieceJointeViewModel itemPJ)
                {
                    string newFileName = Guid.NewGuid().ToString() + ".jpg";
                    PieceJointe newPj = await PieceJointe.Create(item.FinalSource, newFileName, _clonedUser.GetAttachmentKey(newFileName));
                    var newPjVM = new PieceJointeViewModel(_clonedUser, newPj);

                    // Two entries are logged: the old file as Modified, so save clears it from the
                    // cache, and the new file as Added, which becomes the last action and is
                    // uploaded.
                    PhotosHistory.Add(new GalleryAction(itemPJ.PJ.FileName, GalleryPossibleAction.Modified));
                    PhotosHistory.Add(new GalleryAction(newPjVM.PJ.FileName, GalleryPossibleAction.Added));

                    // Attachments are matched by reference so the new photo replaces the old one
                    // at the same position.
                    var oldItem = Photos.FirstOrDefault(p => (p as PieceJointeViewModel).PJ == itemPJ.PJ);
                    var index = Photos.IndexOf(oldItem);
                    Photos[index] = newPjVM;

                    CurrentItemGallery = newPjVM;
                    OnPropertyChanged("CanValidate");
                    OnPropertyChanged("HasPicture");
                }
            }
        }

        #endregion

        #region Internal calls

        /// <summary>
        /// Méthode d'ouverture de pièce jointe
        /// </summary>
        /// <param name="param">Pièce jointe à ouvrir</param>
        protected async Task OpenPieceJointeFullScreen(object param)
        {
            // Other parameter types are ignored.
            if (param is PieceJointeViewModel pjvm)
            {
                try
                {
                    // Opens the photo's URI through the platform's `IUriOpener` service.
                    await Xamarin.Forms.DependencyService.Get<IUriOpener>().OpenUri(pjvm.Photo);
                }
                catch (Exception ex)
                {
                    // Any failure is shown to the user with the exception message inserted into
                    // the localized error text.
                    await Messager.MessageAsync(Ged.openDocErrorTitle, string.Format(Ged.openDocErrorMsg, ex.Message), Skeleton.ok);                }
            }
        }

        #endregion
    }
}
