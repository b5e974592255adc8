using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Database.Migration;
using BatMobile.Licenses;
using BatMobile.Services;
using BatMobile.Services.Messager;
using BatMobile.Site.Flags;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Settings;
using BatMobile.Skeleton.Spaces;
using BatMobile.SkeletonImpl.Settings;
using BatMobile.SkeletonImpl.Users;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Users;
using Humanizer;
using SolbeRia.XForms.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.SkeletonImpl.Authentication
{
    /// <summary>
    /// Manage the actions relative to the current session.
    /// </summary>
    public class SessionManager : ObservableObject
    {
        /// <summary>
        /// Context relative to the session.
        /// </summary>
        private ISessionContext _sessionContext;

        #region Items shown

        /// <summary>
        /// Username of the current user.
        /// </summary>
        public string CurrentUsername
        {
            get { return Skeleton.ApplicationServices.Session.CurrentUser.Username; }
        }

        /// <summary>
        /// Name of the current space.
        /// </summary>
        public string CurrentSpaceName
        {
            get { return Skeleton.ApplicationServices.Session.Space?.GetName(); }
        }

        /// <summary>
        /// Name of the current organization.
        /// </summary>
        public string CurrentOrganizationName
        {
            get { return Skeleton.ApplicationServices.Session.Space?.Organization?.Name; }
        }

        /// <summary>
        /// Space description of the current session.
        /// </summary>
        public string CurrentSpaceDescription
        {
            get { return CurrentOrganizationName + " - " + CurrentSpaceName; }
        }

        /// <summary>
        /// Is the user currently switching space. 
        /// </summary>
        public bool IsSwitchingSpace { get; set; } = false;
        #endregion

        #region Commands

        /// <summary>
        /// Logout the user from the application.
        /// </summary>
        public MutexAsyncCommand LogoutCommand { get; set; }
        /// <summary>
        /// Switch active space command.
        /// </summary>
        public MutexAsyncCommand SwitchSpaceCommand { get; set; }

        #endregion

        /// <summary>
        /// Constructor of the manager.
        /// </summary>
        /// <param name="sessionContext">Session context.</param>
        public SessionManager(ISessionContext sessionContext)
        {
            if (sessionContext == null)
            {
                throw new ArgumentNullException("Session context must be not null.");
            }

            _sessionContext = sessionContext;

            LogoutCommand = new MutexAsyncCommand(LogoutAsync, CanLogout);
            SwitchSpaceCommand = new MutexAsyncCommand(SwitchSpaceAsync, CanSwitchSpace);
        }

        #region Methods

        /// <summary>
        /// Check if the data in cache should be send before changing session and allow to do it
        /// </summary>
        private async Task<bool> ConfirmActionWithoutSynchronizationIfNeededAsync(string message)
        {
            // Demo sessions never count as having unsent data, so they skip the synchronization
            // prompt entirely.
            var hasDataToSynchronize = !Session.IsDemoSession && (await LocalAncestorSynchronizationStateHelper.GetAllStatesAsync())
                .Any(localState => localState.AncestorState.HasFlag(AncestorSynchronizationState.ToBePushed));

            // This returns true when nothing is pending. Otherwise it returns the user's choice,
            // and a missing answer counts as a refusal. The synchronize option runs the site push
            // before the dialog returns.
            return !hasDataToSynchronize || (await MessagerServices.ConfirmAsync(string.Empty, actionConfirm: new Option(Wording.Skeleton.synchronize, async () => await _sessionContext.GetSynchronizationContextManager().SynchronizeSitesAsync()), params1: message)).Confirmation.GetValueOrDefault();
        }

        /// <summary>
        /// Change the space of the user.
        /// </summary>
        private async Task SwitchSpaceAsync()
        {
            // The loading state and the switching flag are reset at the end of this method,
            // even when a later step throws.
            _sessionContext.SetLoadingState(true);

            IsSwitchingSpace = true;
            try
            {

            // The sync prompt is only shown after a space has actually been picked, so cancelling
            // the picker never asks about unsent data.
            var spaceResult = await SpaceManager.ChangeCurrentSpaceAsync();

            //Switch if an organization has been selected
            if (spaceResult.State == SpaceSelectionState.Selected)
            {
                //Synchronize with the confirmation of user if needed
                if (await ConfirmActionWithoutSynchronizationIfNeededAsync(Wording.Skeleton.spaceChangeNeedSynchronizationConfirm))
                {
                    // Licences for the new space are fetched before anything is closed. If the
                    // fetch fails or returns null, the user stays on the current database and
                    // space.
                    var newLicenses = await WebServicesService.HandleWebServiceAsync(new LicensesService().RetrieveLicensesAsync());

                    if (newLicenses.Status == HandleWebServiceStatus.Success && newLicenses.Result != null)
                    {
                        //We close the current database
                        await UserSpaceDatabaseManager.Instance.CloseDatabaseAsync();

                        //We init the new database

                        await UserSpaceDatabaseManager.InitDatabaseAsync(Session.CurrentUser.Id, spaceResult.Space.SourceId);

                        //We update config
                        await Session.SetSpaceAsync(spaceResult.Space);

                        //We update licences in database
                        await GenericSaver.SaveOrUpdateBulkForImport(newLicenses.Result);

                        //We use the new database
                        ResourceBringerService.Instance.UpdateServicesQueryParameters(new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>() { new System.Collections.Generic.KeyValuePair<string, string>("target-db", spaceResult.Space.SourceId) });

                        // The stored user connection is updated only after the database, the
                        // config and the query parameters point at the new space.
                        await (await SerializedUserConnection.Instance).UpdateSpaceAsync(spaceResult.Space);
                        // These three notifications refresh the bindings that read the session's
                        // space, and they must come after Session.SetSpaceAsync.
                        OnPropertyChanged(nameof(CurrentSpaceName));
                        OnPropertyChanged(nameof(CurrentOrganizationName));
                        OnPropertyChanged(nameof(CurrentSpaceDescription));

                        //We tell user to update licences administration if no licences exists on selected space
                        await SpaceManager.ShowMessageForLicencesAdministrationForNonMigratedOrganizationAsync(Session.CurrentUser, spaceResult.Space, spaceResult.AvailableSpaces);

                        // The global reload runs last, so reloaded views see the new database, the
                        // new licences and the new space.
                        await _sessionContext.GlobalReloadAsync();
                    }
                }
            }
            else if (spaceResult.CurrentSpaceStillAvailable.HasValue && !spaceResult.CurrentSpaceStillAvailable.Value)
            {
                // This branch only runs when the picker reports that the current space is
                // explicitly no longer available. A null value is ignored.
                await LogoutFromUnavaibleCurrentSpaceAsync();
            }
            }
            finally
            {
            IsSwitchingSpace = false;

            _sessionContext.SetLoadingState(false);
            }
        }

        /// <summary>
        /// Check if actual session can be logout.
        /// </summary>
        private bool CanLogout()
        {
            return _sessionContext.CanLogout();
        }

        /// <summary>
        /// Check if current space can be switch.
        /// </summary>
        private bool CanSwitchSpace()
        {
            // Switching space is always disabled in demo sessions, whatever the context allows.
            return _sessionContext.CanSwitchSpace() && Session.IsDemoSession == false;
        }

        /// <summary>
        /// Open the last release notes if necessary (application updated).
        /// </summary>
        /// <returns>The async task.</returns>
        private async Task OpenLastReleaseNotesIfNeeded()
        {
            // We check for a new application version
            var updateCheckingResult = UpdateInfosHelper.CheckNewVersion();

            // Patch-level updates do not count, so release notes appear only after a major or
            // minor update or on the first launch ever.
            var newApplicationVersionDetected = updateCheckingResult.HasFlag(UpdateOptions.Major) ||
                                                updateCheckingResult.HasFlag(UpdateOptions.Minor) ||
                                                updateCheckingResult.HasFlag(
                                                    UpdateOptions.FirstLaunchEver);

            // A null last-shown value means the notes were never shown, so they will be displayed.
            var userIsAlreadyInformedAboutThisReleaseNotes =
                Session.UserSettings.RNILastVersionShown != null &&
                Session.UserSettings.RNILastVersionShown.Equals(ReleaseNotesViewModel
                        .LatestInteractiveReleaseNotes);

            // We display interactive release notes only if they has not been already shown, and they corresponds to a major/minor app version.
            if (newApplicationVersionDetected && !userIsAlreadyInformedAboutThisReleaseNotes)
            {
                await Skeleton.ApplicationServices.DisplayReleaseNotes(ReleaseNotesViewModel
                        .LatestInteractiveReleaseNotes);
                // The shown version is saved only after the display call returns, so an
                // interrupted display is shown again at the next session.
                Session.UserSettings.RNILastVersionShown = ReleaseNotesViewModel
                        .LatestInteractiveReleaseNotes;
                await Session.UserSettings.SaveForImport();
            }
        }

        public static async Task LogoutFromUnavaibleCurrentSpaceAsync()
        {
            // Popups are closed first so the unavailability message is not hidden behind them.
            await DisplayPopupService.Instance.CloseAllPopupAsync();
            await Skeleton.ApplicationServices.Messager.MessageAsync(string.Empty, msg: Wording.Business.currentSpaceNotAvailableMessage, closeButton: Wording.Skeleton.ok);
            await AppViewModel.Instance.Logout();
        }

        /// <summary>
        /// Logout the user after checking actions with database.
        /// </summary>
        /// <returns>Return true if the logout has been made, false if it has canceled.</returns>
        public async Task<bool> LogoutAsync()
        {
            if (CanLogout())
            {
                // The user confirms the logout first, and the synchronization prompt comes second.
                // Refusing either one returns false without logging out.
                if (await AppViewModel.Instance.ConfirmLogoutAsync())
                {
                    if (await ConfirmActionWithoutSynchronizationIfNeededAsync(Wording.Skeleton.logoutNeedSynchronizationConfirm))
                    {
                        await AppViewModel.Instance.Logout();
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Call when the session has been created.
        /// </summary>
        public async Task BeginSessionAsync()
        {
            await SegmentAnalyticsService.IdentifyUser();

            // Regular case
            if (Session.IsDemoSession == false)
            {
                // Release notes are shown before the migrations run, and the migration state is
                // kept false until the migrations and the temp-folder cleanup are done.
                await OpenLastReleaseNotesIfNeeded();
                _sessionContext.UpdateMigrationState(false);
                await Migrator.ApplyMigratorRulesAsync(this);

                try
                {
                    // A failure while deleting the temp folder is swallowed on purpose, so the
                    // migration state is still set to true afterwards.
                    await IOHelper.DeleteFolder(PathFactoryBase.TempDirectory);
                }
                catch (Exception)
                {
                    //No logs
                }
                _sessionContext.UpdateMigrationState(true);
            }
            else
                //Demo session 
            {
                await DemoHelper.DisplayDemoPopupIfNecessary();
            }
        }

        #endregion
    }
}
