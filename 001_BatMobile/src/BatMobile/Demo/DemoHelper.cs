/*
 * Prepares and drives demo mode. It first checks that the demo database folder exists and holds a
 * current user, and otherwise extracts a zip bundled as a platform-specific manifest resource into
 * the app data directory. It then decides when to show the demo popup: at once on first use, or
 * after a cancellable background delay. Closing the popup stores the carousel position in
 * _previousPosition so the next display restores it, and on the first close it may show release
 * notes. _isFirstLoad, _previousPosition, _demoPopup and _postponeDemoPopupCTS are shared across
 * these calls.
 */
using BatMobile.Services;
using ICSharpCode.SharpZipLib.Zip;
using PCLStorage;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.SDK.Controls.Notification;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Synchronization.Services;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton;
using BatMobile.SDK.Utils;
using BatMobile.SDK.Loc;
using BatMobile.Skeleton.Save;
using System.Collections.Generic;
using BatMobile.Synchronization;
using BatMobile.Skeleton.Users;
using BatMobile.Database;
using Xamarin.Forms;
using BatMobile.SkeletonImpl.Settings;
using BatMobile.Database.Accessors;

namespace BatMobile.Demo
{
    public class DemoHelper
    {
        /// <summary>
        /// This value is in seconds and is multiplied by 1000 for Task.Delay, so 180 becomes 180000
        /// ms.
        /// </summary>
        private static int POSTPONE_DELAY = 180; // 3 minutes
        /// <summary>
        /// Starts true and is cleared by the first close or by scheduling a delayed display. It
        /// limits both the release-notes check and the delayed re-display started from
        /// CloseDemoPopup to one run per instance.
        /// </summary>
        bool _isFirstLoad;
        DemoPopup _demoPopup { get; set; }
        CancellationTokenSource _postponeDemoPopupCTS { get; set; }
        int _previousPosition { get; set; }
        public DemoViewModel DemoViewModel { get; set; }

        public DemoHelper()
        {
            _isFirstLoad = true;
            _previousPosition = 0;
            DemoViewModel = new DemoViewModel();
        }

        /// <summary>
        /// Task.Delay does not receive the token, so cancelling does not shorten the wait. The
        /// token is checked only after the full delay, and if it is cancelled the popup is not
        /// reopened.
        /// </summary>
        async Task PostponePopupAsync(CancellationToken ct)
        {
            try {
                await Task.Delay(POSTPONE_DELAY * 1000);
                ct.ThrowIfCancellationRequested();
                // Position 2 is stored before reopening so that DisplayDemoPopup applies it to
                // DemoViewModel.Position.
                _previousPosition = 2;
                await DisplayDemoPopup();
            }
            catch (TaskCanceledException) {
                // User has (probably) sent its form, the demo popup shouldn't be postponed anymore
            }
        }

        /// <summary>
        /// Returns true only when the demo folder exists and its database yields a current user. A
        /// folder without a user is deleted so that extraction can recreate it. The database is
        /// opened only for this check and is closed on both paths.
        /// </summary>
        async Task<bool> CheckForDemoDataAsync()
        {
            bool mustInit = false;
            string folderPath = DemoHelper.GetDemoFolderPath();
            if (await IOHelper.CheckFolderExists(folderPath)) {
                // The user-space database must be open before UsersAccessor can read the current
                // user.
                await UserSpaceDatabaseManager.InitDatabaseAsync(Skeleton.Authentication.Session.DEMO_USERID, Skeleton.Authentication.Session.DEMO_SPACE);
                UserDto user = await UsersAccessor.GetCurrentUserAsync();
                if (user is null) {
                    await IOHelper.DeleteFolder(folderPath);
                    mustInit = true;
                }
                await UserSpaceDatabaseManager.Instance.CloseDatabaseAsync();

            }
            else {
                mustInit = true;
            }
            return !mustInit;
        }

        public static string GetDemoFolderPath()
        {
            return System.IO.Path.Combine(PathFactoryBase.CurrentAppDataDirectory, Skeleton.Authentication.Session.DEMO_USERID);
        }

        public static async Task DeleteDemoFolderAsync()
        {
            string demoFolderPath = GetDemoFolderPath();
            if (await IOHelper.CheckFolderExists(demoFolderPath)) {
                await IOHelper.DeleteFolder(demoFolderPath);
            }
        }

        /// <summary>
        /// Imports the data folder if needed.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ImportDataFolderIfNeeded()
        {
            // Zip entry names are combined with this directory, so the archive's relative layout
            // is reproduced under app data.
            string appDataDir = PathFactoryBase.CurrentAppDataDirectory;
            if (await CheckForDemoDataAsync()) {
                return false;
            }
            else {
                // The resource name depends on the platform, for example
                // "BatMobile.Droid.Assets.demo_db.zip" on Android. On any platform not listed in
                // the switch, the name stays "BatMobile.demo_db.zip".
                Assembly assembly = AppViewModel.Instance.GetReflectionHelper().GetEntryAssembly();
                string prefix = "BatMobile.";
                // Just by prudence but it should never go in default
                switch (Device.RuntimePlatform) {
                    case Device.iOS:
                        prefix += "iOS.Resources.";
                        break;
                    case Device.Android:
                        prefix += "Droid.Assets.";
                        break;
                    case Device.UWP:
                        prefix += "UWP.";
                        break;
                }
                prefix += "demo_db.zip";
                using (Stream stream = assembly.GetManifestResourceStream(prefix)) {
                    using (ZipFile zf = new ZipFile(stream)) {
                        foreach (ZipEntry zipEntry in zf) {
                            //We deal with nested directory via the file's name
                            string zipPath = Path.Combine(appDataDir, zipEntry.Name);
                            //if it's a folder delete last separator because we use native method for creating folder 
                            if (zipPath.EndsWith("/")) {
                                // A trailing slash is trimmed so that "…/db/" becomes "…/db"
                                // before the native folder calls.
                                zipPath = zipPath.Remove(zipPath.Length - 1);
                            }
                            //We may not have the directory structure so we create it if needed
                            if (zipEntry.IsDirectory && !await IOHelper.CheckFolderExists(zipPath)) {
                                await IOHelper.CreateDirectoryStructureIfNeeded(zipPath);
                            }
                            if (zipEntry.IsFile) {
                                // Files are opened with overwriteExisting, so running extraction
                                // again replaces any file that already exists.
                                IFile outPutFile = await IOHelper.CreateFile(zipPath, overwriteExisting: true);
                                using (Stream zipEntryStream = zf.GetInputStream(zipEntry))
                                using (Stream outPutFileStream = await outPutFile.OpenAsync(PCLStorage.FileAccess.ReadAndWrite)) {
                                    await zipEntryStream.CopyToAsync(outPutFileStream);
                                }
                            }
                        }
                    }
                }
                // True means extraction ran; false means the existing demo data was kept.
                return true;
            }
        }

        /// <summary>
        /// Displays the demo popup if necessary.
        /// </summary>
        public async Task DisplayDemoPopupIfNecessary()
        {
            // Nothing is scheduled once the form has been sent.
            if (!ApplicationServices.DemoHelper.DemoViewModel.DemoFormViewModel.IsSent) {
                DemoContactInfos demoContactInfos = await DemoContactInfos.GetOrCreateCurrentDemoInfosAsync();
                // The first time, the popup opens immediately; on later calls, display is deferred
                // by POSTPONE_DELAY.
                if (!demoContactInfos.HasSeenInfos) {
                    await DisplayDemoPopup();
                }
                else {
                    _isFirstLoad = false;
                    _postponeDemoPopupCTS = new CancellationTokenSource();
                    #pragma warning disable CS4014
                    // This call is not awaited and runs in the background. Its token source is
                    // kept so that DisplayDemoPopup can cancel it.
                    PostponePopupAsync(_postponeDemoPopupCTS.Token);
                    #pragma warning restore CS4014
                }
                // The seen flag is saved in both branches, so the next call takes the delayed
                // path.
                demoContactInfos.HasSeenInfos = true;
                await demoContactInfos.Save();
            }
        }

        /// <summary>
        /// Displays the demo popup.
        /// </summary>
        /// <returns></returns>
        public async Task DisplayDemoPopup()
        {
            // Cancelling here stops any other pending delayed display from opening a second popup.
            // When this method is called from PostponePopupAsync itself, the cancel comes after
            // that task's own check and has no effect on it.
            if (ApplicationServices.Session?.IsDemoSession ?? false) {
                _postponeDemoPopupCTS?.Cancel();
                // Polls every 30 seconds until no photo capture, annotation or background state is
                // active.
                while (ApplicationServices.IsTakingPhoto || App.IsInBackground || ApplicationServices.IsAnnotating) // do not immediately display the popup if a activtiy is already open, that can create crashes due to multiple interfaces
                    await Task.Delay(30000); // poll every 30 secs
                // The session is checked again because it may have left demo mode during the wait.
                if (ApplicationServices.Session?.IsDemoSession ?? false) { // still in demo
                    _demoPopup = new DemoPopup(DemoViewModel);
                    await DisplayPopupService.Instance.PushPopupAsync(_demoPopup);
                    // The popup is pushed first, and then the saved carousel position is restored.
                    if (DemoViewModel.Position != _previousPosition) // if meanwhile the user was informed, reopen the popup on the right cursor position
                    {
                        DemoViewModel.Position = _previousPosition;
                    }
                }
            }
        }

        /// <summary>
        /// Closes the demo popup.
        /// </summary>
        /// <param name="toPostpone">whether or not to re-display popup based on the current position</param>
        /// <returns></returns>
        public async Task CloseDemoPopup(bool toPostpone = false)
        {
            // When no popup was created, the position is not saved, but the first-load
            // release-notes check below still runs.
            if (_demoPopup != null) {
                // The position is saved before closing so that the next DisplayDemoPopup reopens
                // at the same place.
                _previousPosition = DemoViewModel.Position;
                await DisplayPopupService.Instance.ClosePopupAsync(_demoPopup);
                if (toPostpone && _isFirstLoad) // if closed for whatever reason, more than once, we don't want to start a new loop of timed events
                {
                    _postponeDemoPopupCTS = new CancellationTokenSource();
                    #pragma warning disable CS4014
                    PostponePopupAsync(_postponeDemoPopupCTS.Token);
                    #pragma warning restore CS4014
                }
            }
            if (_isFirstLoad) {
                UpdateOptions resultUpdate = UpdateInfosHelper.CheckNewVersion();
                // Release notes are shown when any of the Major, Minor or FirstLaunchEver flags is
                // set.
                if ((resultUpdate.HasFlag(UpdateOptions.Major) || resultUpdate.HasFlag(UpdateOptions.Minor) || resultUpdate.HasFlag(UpdateOptions.FirstLaunchEver))) {
                    await ApplicationServices.DisplayReleaseNotes(ReleaseNotesViewModel.LatestInteractiveReleaseNotes);
                }
                _isFirstLoad = false;
            }
        }

        public async Task LoadAsync()
        {
            await DemoViewModel.LoadAsync();
        }
    }
}
