/*
 * Picks the user's working space and handles related start-up chores. SelectSpaceAsync gets spaces
 * and pending invitations from GetSpacesSelectionInfosAsync and keeps only BELNEREL spaces. It
 * then reports that there are none, takes the single one, or lets the user choose through a
 * selection view model. ChangeCurrentSpaceAsync refreshes the token first and turns a reselection
 * of the session's own space into a cancel. Two separate helpers show a dismissable
 * licence-administration notice and move a legacy per-username database into a per-user-id folder
 * when that folder does not exist yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Licenses;
using BatMobile.Resources;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Services.Messager;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.Synchronization.Services;
using BatMobile.Synchronization.Services.Users;
using BatMobile.Utils;
using PCLStorage;

namespace BatMobile.Skeleton.Spaces
{
    public static class SpaceManager
    {
        public static async Task<SpaceSelectionResult> SelectSpaceAsync(UserDto user, SpaceDto currentSpace = null)
        {
            // The Tuple returned below is split into two variables through the standard
            // Deconstruct extension for Tuple<T1, T2>.
            var (spaces, invitations) = await GetSpacesSelectionInfosAsync();

            // Only BELNEREL spaces can be chosen; other types, such as LICENCES, are kept in the
            // full list for the licence check.
            var possibleSpaces = spaces.Where(space => space.IsOfType(SpaceType.BELNEREL)).ToList();
            // With no selectable space, the user sees an error with a link to licence invitations,
            // and the result state is None with no space chosen.
            if (!possibleSpaces.Any())
            {
                await MessagerServices.ShowMessageAsync(Wording.Skeleton.connecFailedTitle, Wording.Business.spaceSelectionEmptyMessage,
                                                new MessageLabel(Wording.Skeleton.hereLink, LicencesNavigator.LicencesInvitationsLink,
                                                                 MessageLabelType.Link),
                                                ".");
                // The full, unfiltered space list is still returned so callers can inspect
                // non-BELNEREL spaces.
                return new SpaceSelectionResult(SpaceSelectionState.None, null, spaces, false);
            }

            // False whenever there is no current space. Otherwise it is true only if some
            // selectable space has the same SourceId. The null-conditional lets null entries in
            // the list be skipped safely.
            var currentSpaceStillAvailable = currentSpace != null &&
                                             possibleSpaces.Any(space => string.Equals(space?.SourceId,
                                                                                       currentSpace.SourceId));

            //only one space = nothing to do
            if (possibleSpaces.Count() == 1 &&  !invitations.Any())
            {
                // With exactly one space and no pending invitations, no chooser is shown. A user
                // who already had a space is told it is kept, or told that it was replaced. For
                // example, if current space A is gone and only B remains, the message names both A
                // and B.
                if (currentSpace != null)
                    await ApplicationServices.Messager.MessageAsync(string.Empty,
                                                                    currentSpaceStillAvailable
                                                                        ? string.Format(Wording.Business.spaceSelectionUniqueCurrent,
                                                                                        currentSpace.GetName())
                                                                        : string.Format(Wording.Business.spaceSelectionUniqueOther,
                                                                                        currentSpace.GetName(),
                                                                                        possibleSpaces.First()
                                                                                              .GetName()),
                                                                    Wording.Skeleton.ok);
                // The only space is returned as Selected even when there was no current space to
                // compare against.
                return new SpaceSelectionResult(SpaceSelectionState.Selected, possibleSpaces.First(), spaces,
                                                currentSpaceStillAvailable);
            }

            // Spaces are ordered by organization name, then by space name. A null organization
            // gives a null key, and the default string comparer sorts that first.
            var spaceSelectionVM = new SpaceSelectionViewModel(possibleSpaces.OrderBy(ps => ps.Organization?.Name)
                                                                             .ThenBy(ps => ps.GetName())
                                                                             .ToList(),
                                                               invitations.ToList());
            // A null result means the user closed the chooser without picking, which the next line
            // maps to Cancel.
            var selectedSpace = await spaceSelectionVM.SelectSpaceAsync();

            return new SpaceSelectionResult(selectedSpace != null ? SpaceSelectionState.Selected : SpaceSelectionState.Cancel,
                                            selectedSpace?.Space, spaces, currentSpaceStillAvailable);
        }

        public static async Task<Tuple<IEnumerable<SpaceDto>, IEnumerable<InvitationDto>>> GetSpacesSelectionInfosAsync()
        {
            var spacesService = new SpacesService();
            var spaces = await spacesService.GetSpacesAsync();

            var invitationsService = new CurrentUserInvitationsService();
            // Only PENDING invitations are kept. A null service result becomes an empty list, so
            // callers can call Any on it without a null check.
            var invitationsDto = (await invitationsService.GetCurrentUserInvitationsAsync())?.Where(i => i.Status == InviteStatus.PENDING)
                                                                                          .ToList() ?? new List<InvitationDto>();
            return new Tuple<IEnumerable<SpaceDto>, IEnumerable<InvitationDto>>(spaces, invitationsDto);
        }

        public static async Task<SpaceSelectionResult> ChangeCurrentSpaceAsync()
        {
            var currentUser = ApplicationServices.Session.CurrentUser;

            // The token is refreshed before the space list is fetched. Any status other than
            // Success skips selection and falls through to a Cancel result.
            var refreshStatus = await AuthenticationTokenRefresher.ExplicitRefreshAsync();
            if (refreshStatus == HandleWebServiceStatus.Success)
            {
                // The current session user and space are passed in, so the single-space message
                // and the still-available flag refer to the active session.
                var spaceSelection = await WebServicesService.HandleWebServiceAsync(SelectSpaceAsync(currentUser, ApplicationServices.Session.Space));

                var spaceSelectionResult = spaceSelection.Result;
                // Choosing the space that is already active is reported as Cancel, so callers
                // treat it as no change.
                if (string.Equals(ApplicationServices.Session.Space.SourceId, spaceSelectionResult.Space?.SourceId))
                {
                    spaceSelectionResult.State = SpaceSelectionState.Cancel;
                }

                return spaceSelectionResult;
            }

            // The two-argument-plus-state constructor is used here, so no space list is returned
            // when the refresh fails.
            return new SpaceSelectionResult(SpaceSelectionState.Cancel, null, null);
        }

        public static async Task ShowMessageForLicencesAdministrationForNonMigratedOrganizationAsync(UserDto user,
                                                                                                     SpaceDto space,
                                                                                                     IEnumerable<SpaceDto> availableSpaces)
        {
            var userSettings = await UserSpaceSettings.GetCurrentSettingsAsync();

            // The notice is considered only for a real space and only while the user has not
            // turned it off in their settings.
            if (space != null &&
                userSettings.ShowMessageForLicencesAdministrationForNonMigratedOrganization)
            {
                // The user qualifies as an Administrator of this space, or by having access to a
                // LICENCES space in the same organization.
                var shouldShowMessage = user.GetUserType(space.SourceId) == ApplicationStatus.Administrator ||
                                        availableSpaces.Any(s => s.Organization.Id == space.Organization.Id &&
                                                                 s.Type == SpaceType.LICENCES);

                if (shouldShowMessage)
                    shouldShowMessage = await LicensesHelper.IsLegacyEnabledAsync(space.Organization.Id);

                if (shouldShowMessage)
                {
                    var result = await MessagerServices.ShowToggleMessageAsync(string.Empty,
                                                                       new Toggle(Wording.Skeleton.dontWarnMeAgain),
                                                                       Wording.Business.licencesNewAdminManagmentMessage1,
                                                                       "\n\n",
                                                                       new MessageLabel(AppSettingsManager.Settings[AppSetting.LicencesAppUrl, string.Empty],
                                                                                        AppSettingsManager.Settings[AppSetting.LicencesAppUrl, string.Empty],
                                                                                        MessageLabelType.Link),
                                                                       "\n\n",
                                                                       Wording.Business.licencesNewAdminManagmentMessage2,
                                                                       new MessageLabel(Wording.Skeleton.hereLink, EnvironmentStrings.OnlineSupportLicensesKnowledge,
                                                                                        MessageLabelType.Link),
                                                                       ".");
                    // Ticking "don't warn me again" clears the flag and saves the settings, so the
                    // check at the top stops any later display.
                    if (result.Toggle.IsChecked)
                    {
                        userSettings.ShowMessageForLicencesAdministrationForNonMigratedOrganization = false;
                        await userSettings.SaveForImportAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when no migration is needed or the file was moved. Returns false when
        /// migration was needed but could not be matched to the user, or when anything throws.
        /// </summary>
        public static async Task<bool> MigrateDatabaseIfNecessaryAsync(UserDto user)
        {
            try
            {
                var oldDatabasePath = UserSpaceDatabaseManager.GetDatabaseDefaultPath(user.Username, string.Empty);
                var newFolderPath = PathFactoryBase.GetUserDirectory(user.Id);
                // Migration is needed only when the per-id folder is missing and the old
                // per-username database file exists. Short-circuiting means the file is checked
                // only when the folder is absent.
                var shouldMigrate = !await IOHelper.CheckFolderExists(newFolderPath) &&
                                    await IOHelper.CheckFileExists(oldDatabasePath).NoSync();
                if (shouldMigrate)
                {
                    // The database at the old location is opened first so the obsolete user record
                    // stored in it can be read.
                    await UserSpaceDatabaseManager.InitDatabaseAsync(user.Username, string.Empty);
                    var savedOldUser = await ObsoleteUsersAccessor.GetObsoleteUserAsync(user.Username).NoSync();
                    if (savedOldUser != null)
                    {
                        // Only the first database listed for the old user is considered. An empty
                        // list yields null, which matches no space key.
                        var oldDatabaseName = savedOldUser.Databases.FirstOrDefault();
                        // The old database is moved only if its name matches one of the spaces the
                        // user currently has a role in.
                        if (user.TypeBySpace.Any(kvp => string.Equals(kvp.Key, oldDatabaseName)))
                        {
                            //clean the db in the new location
                            await UserSpaceDatabaseManager.Instance.DeleteAllAsync<SkeletonImpl.Users.User>().NoSync();
                            //move the db file to the new location
                            var newFileName = UserSpaceDatabaseManager.GetDatabaseDefaultFileName(oldDatabaseName);
                            // The target folder must exist before the move. The file name is
                            // derived from the old database name inside the user-id folder.
                            await IOHelper.CreateDirectoryStructureIfNeeded(newFolderPath).NoSync();
                            await IOHelper.MoveFileAsync(oldDatabasePath, System.IO.Path.Combine(newFolderPath, newFileName)).NoSync();
                            return true;
                        }
                    }

                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // Any failure, including one partway through the move, is reported as false rather
                // than thrown.
                return false;
            }
        }
    }
}
