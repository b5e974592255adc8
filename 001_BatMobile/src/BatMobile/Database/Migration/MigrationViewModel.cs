/*
 * Moves the app's legacy per-file JSON data into the database and drives the popup that reports on
 * it. Starting runs MigrateData in background mode: it collects eligible .json files under the
 * user directory, as one shared list plus one list per project folder, deserializes each into a
 * savable document, bulk-saves them all and deletes the legacy folders. Shared files go first,
 * then each project on its own task, coordinated by a shared error flag, a concurrent document
 * queue and an interlocked counter. The outcome is stored in MigrationInfo, which CloseAsync reads
 * back to choose its next step.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using BatMobile.Main;
using BatMobile.Skeleton.Save;
using Newtonsoft.Json.Linq;
using BatMobile.Site;
using BatMobile.Site.GrillesCotation.Navigation;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Suggestions;
using BatMobile.Site.Models;
using BatMobile.Site.GED.Docs;
using BatMobile.Skeleton.Synchronization;
using BatMobile.SDK.Serialization;
using BatMobile.SDK.Utils;
using System.Threading;
using BatMobile.Site.Reserve.Copy;
using PCLStorage;
using System.IO;
using System.IO.Compression;
using BatMobile.Utils;
using BatMobile.Skeleton.Utils;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Services;
using BatMobile.Skeleton.Navigation;
using BatMobile.Site.Reserve;
using BatMobile.Site.GED;
using BatMobile.SkeletonImpl.Settings;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Database.Migration
{
    public class MigrationViewModel : ObservableObject
    {
        #region privates

        /// <summary>
        /// Dictionary key for every file found outside a Projects folder; MigrateData creates this
        /// entry before enumeration, and MigrateAllFiles removes it once those files are done so
        /// that only project keys remain.
        /// </summary>
        private const string _globalFilesKey = "global";
        /// <summary>
        /// Number of eligible files, set once after enumeration and used as the denominator of
        /// Progress.
        /// </summary>
        private int _totalFilesCount;
        /// <summary>
        /// Incremented with Interlocked because several project tasks report progress at the same
        /// time.
        /// </summary>
        private int _transferredCount;
        private bool _isMigrating;
        private bool _isFinished;
        private bool _isFirstView;
        /// <summary>
        /// Set by any MigrateFiles call that fails; the other tasks check it before each file and
        /// stop early, and MigrateAllFiles checks it before starting tasks and before saving.
        /// </summary>
        private bool _error;

        private double _progress;

        private string _currentType;
        private string _statusIcon;
        private string _statusText;
        private string _closeButtonText;

        private MainViewModel _mainVM;
        private Color _statusColor;
        /// <summary>
        /// Collects the documents from all tasks for a single bulk save at the end; it is
        /// concurrent because project tasks enqueue in parallel.
        /// </summary>
        private ConcurrentQueue<ISavable> _docs;

        #endregion
        #region properties

        #region bool

        public bool IsMigrating
        {
            get { return _isMigrating; }
            set
            {
                _isMigrating = value;
                OnPropertyChanged("IsMigrating");
            }
        }

        public bool IsFinished
        {
            get { return _isFinished; }
            set
            {
                _isFinished = value;
                OnPropertyChanged("IsFinished");
            }
        }

        public bool IsFirstView
        {
            get { return _isFirstView; }
            set
            {
                _isFirstView = value;
                OnPropertyChanged("IsFirstView");
            }
        }

        #endregion

        #region double

        public double Progress
        {
            get { return _progress; }
            set
            {
                // A new value is accepted only if it is at most 0.01 above the current one, and
                // lower values are always accepted: from 0.50, a value of 0.505 is stored and 0.52
                // is ignored.
                if (_progress + 0.01 >= value)
                {
                    _progress = value;
                    OnPropertyChanged("Progress");
                }
            }
        }

        /// <summary>
        /// Truncates rather than rounds, so a Progress of 0.4567 shows 45; the property has no
        /// setter, so UpdateProgress raises its change notification.
        /// </summary>
        public int Percentage => (int)(Progress * 100);

        #endregion

        #region string

        public string CurrentType
        {
            get { return _currentType; }
            set
            {
                _currentType = value;
                OnPropertyChanged("CurrentType");
            }
        }

        public string StatusIcon
        {
            get { return _statusIcon; }
            set
            {
                _statusIcon = value;
                OnPropertyChanged("StatusIcon");
            }
        }

        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                OnPropertyChanged("StatusText");
            }
        }

        public Color StatusColor
        {
            get { return _statusColor; }
            set
            {
                _statusColor = value;
                OnPropertyChanged("StatusColor");
            }
        }

        public string CloseButtonText
        {
            get { return _closeButtonText; }
            set
            {
                _closeButtonText = value;
                OnPropertyChanged("CloseButtonText");
            }
        }

        #endregion

        #region MutexCommands

        public MutexAsyncCommand ClosePopupCommand { get; set; }

        public MutexAsyncCommand StartMigrationCommand { get; set; }

        #endregion

        #endregion

        #region Constructor

        public MigrationViewModel(MainViewModel mainVM)
        {
            _mainVM = mainVM;
            IsFirstView = true;
            IsFinished = false;
            IsMigrating = false;
            // Closing is enabled only once IsFinished is true, and starting only while no
            // migration runs; MigrateData calls ChangeCanExecute on the close command at the end.
            ClosePopupCommand = new MutexAsyncCommand(async () => await CloseAsync(), () => IsFinished);
            StartMigrationCommand = new MutexAsyncCommand(async () => await MigrateInBackground(), () => !IsMigrating);
            Progress = 0;
            _transferredCount = 0;
            _totalFilesCount = 0;
            _error = false;
            _docs = new ConcurrentQueue<ISavable>();
            CloseButtonText = Wording.Skeleton.closeButton;
        }

        #endregion
        #region 

        private async Task MigrateInBackground()
        {
            // The whole migration runs through the platform's IBackgroundTask service, so the work
            // is wrapped as a delegate instead of being awaited directly.
            await DependencyService.Get<IBackgroundTask>().RunCodeInBackgroundMode(async () => await MigrateData());
        }

        /// <summary>
        /// Walks the folder tree and fills filesDict. Any folder named Projects is handled
        /// differently: each of its subfolders gets its own key and is walked by
        /// GetProjectFilesRecursively, and files lying directly in Projects are not collected.
        /// </summary>
        private async Task GetFilesRecursively(FileSystemFolder rootfolder, Dictionary<string, List<IFile>> filesDict,
            CancellationToken token)
        {
            if (rootfolder.Name.Equals("Projects"))
            {
                //Projects
                foreach (var projectFolder in (await rootfolder.GetFoldersAsync(token).NoSync()))
                {
                    var fileSystemFolder = (FileSystemFolder)projectFolder;
                    filesDict[fileSystemFolder.Name] = new List<IFile>();
                    await GetProjectFilesRecursively(fileSystemFolder, filesDict, fileSystemFolder.Name, token).NoSync();
                }
                return;
            }
            // Every file outside a project folder, at any depth, goes into the shared list.
            var currentFilesList = filesDict[_globalFilesKey];
            currentFilesList.AddRange((await rootfolder.GetFilesAsync(token).NoSync()).Where(f => IsValideFile(f.Name)));
            foreach (var folder in (await rootfolder.GetFoldersAsync(token).NoSync()))
            {
                var fileSystemFolder = (FileSystemFolder)folder;
                await GetFilesRecursively(fileSystemFolder, filesDict, token).NoSync();
            }
        }

        /// <summary>
        /// Adds every eligible file below a project folder, however deep, to that project's single
        /// list, so nested subfolders do not get keys of their own.
        /// </summary>
        private async Task GetProjectFilesRecursively(FileSystemFolder rootfolder, Dictionary<string, List<IFile>> filesDict, string projectName, CancellationToken token)
        {
            var currentFilesList = filesDict[projectName];
            currentFilesList.AddRange((await rootfolder.GetFilesAsync(token)).Where(f => IsValideFile(f.Name)));
            foreach (var folder in (await rootfolder.GetFoldersAsync(token)))
            {
                var fileSystemFolder = (FileSystemFolder)folder;
                await GetProjectFilesRecursively(fileSystemFolder, filesDict, projectName, token);
            }
        }

        private bool IsValideFile(string fileName)
        {
            // Accepts only .json files and skips the listed name prefixes and exact names, so
            // those files are neither migrated nor counted in the total.
            return fileName.EndsWith(".json") &&
                    !fileName.StartsWith("Prestataires_") &&
                    !fileName.StartsWith("Intervenants_") &&
                    !fileName.StartsWith("LotsChantier_") &&
                    !fileName.StartsWith("RolesChantier_") &&
                    !fileName.StartsWith("ReserveModulesChantier_") &&
                    !fileName.StartsWith("SerializedColumnsTemplate") &&
                    !fileName.Equals("DemoContactInfos.json") &&
                    !fileName.Equals("UserLicense.json"); 
        }

        private async Task MigrateAllFiles(Dictionary<string, List<IFile>> filesDict)
        {
            try
            {
                CurrentType = Wording.Business.migrateGlobalData;
                // Shared data is migrated on its own first, before any project task starts.
                await MigrateFiles(filesDict[_globalFilesKey]).NoSync();
                filesDict.Remove(_globalFilesKey);
                CurrentType = Wording.Business.migrateSites;
                // The list is only sized from the configured degree of parallelism; one task is
                // started per project, whatever that number is.
                var threads = new List<Task>(EnumerableTools.GetParallelOptions().MaxDegreeOfParallelism);
                foreach (var pair in filesDict)
                {
                    // Once a task has flagged an error, no further project tasks are started.
                    if (!_error)
                        threads.Add(Task.Run(async () => await MigrateFiles(pair.Value).NoSync()));
                }
                // If any project task threw, WhenAll rethrows here and the saves below are
                // skipped.
                await Task.WhenAll(threads).NoSync();
                if (!_error)
                {
                    CurrentType = Wording.Skeleton.save;
                    try
                    {
                        // Site synchronization states are saved before the documents, then every
                        // queued document is written in one bulk import; a failure in either is
                        // reported as a single save error.
                        await (await SerializedSiteStates.GetInstanceAsync().NoSync()).Save().NoSync();
                        await GenericSaver.SaveOrUpdateBulkForImport(_docs).NoSync();
                        return;
                    }
                    catch
                    {
                        throw new Exception("Erreur de sauvegarde des données en base");
                    }
                }
                throw new Exception("Erreur pendant la migration des documents");
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task MigrateFiles(List<IFile> files)
        {
            // Reset in each branch below for every file; Ged files leave it null because their
            // documents are queued directly.
            ISavable doc = null;
            ISerializer serializer = SerializerProvider.GetSerializer();
            try
            {
                foreach (var file in files)
                {
                    if (_error)
                        return;
                    var content = await IOHelper.ReadFile(file.Path).NoSync();
                    // The target type is chosen from the file name prefix, and any file that
                    // matches none of them is deserialized as a plain ISavable.
                    if (file.Name.StartsWith("AffectationsChantier_"))
                        doc = await serializer.DeserializeFromInternalObjectAsync<AffectationModel>(content).NoSync();
                    else if (file.Name.StartsWith("NumerotationChantier_"))
                        doc = await serializer.DeserializeFromInternalObjectAsync<Numerotation>(content).NoSync();
                    else if (file.Name.StartsWith("SuggestionsChantier_"))
                        doc = await serializer.DeserializeFromInternalObjectAsync<ChantierSuggestions>(content).NoSync();
                    else if (file.Name.StartsWith("NavigationBackup_"))
                        doc = await serializer.DeserializeFromInternalObjectAsync<NavigationBackup>(content).NoSync();
                    else if (file.Name.StartsWith("CachedReserves"))
                        doc = await serializer.DeserializeFromInternalObjectAsync<CachedReserves>(content).NoSync();
                    else if (file.Name.StartsWith("Ged_"))
                    {
                        // A Ged file holds many documents under ListGed.ListMyBaseDocs; the cast
                        // yields null when that value is null, which the check below handles.
                        var jsonObj = (JArray)JObject.Parse(content)["ListGed"]["ListMyBaseDocs"];
                        if (jsonObj != null)
                        {
                            foreach (JToken child in jsonObj)
                            {
                                MyBaseDoc temp = child.ToObject<MyBaseDoc>();
                                _docs.Enqueue(temp);
                            }
                        }
                        doc = null;
                    }
                    else
                        doc = await serializer.DeserializeFromInternalObjectAsync<ISavable>(content).NoSync();
                    if (doc != null)
                    {
                        // Migrated sites are marked as synchronized in the shared site state
                        // store, which MigrateAllFiles saves before the bulk import.
                        if (doc is SiteModel site)
                            (await SerializedSiteStates.GetInstanceAsync().NoSync()).SetState(site.Id, SynchronizationState.Synchronized);
                        _docs.Enqueue(doc);
                    }
                    UpdateProgress();
                }
            }
            catch (Exception)
            {
                // Flags the failure so other running tasks stop at their next file, then rethrows
                // so MigrateAllFiles fails.
                _error = true;
                throw;
            }
        }

        private void UpdateProgress()
        {
            // Interlocked gives each call its own count even when tasks finish files at the same
            // moment.
            var count = Interlocked.Increment(ref _transferredCount);
            // Example: with 200 files in total, the third call sets 3 / 200 = 0.015.
            Progress = (double) count / _totalFilesCount;
            OnPropertyChanged("Percentage");
        }

        private async Task MigrateData()
        {
            // Loaded before the try block so that the catch and finally blocks can record the
            // outcome and save it.
            var migrationInfo = await LazySerialization.GetOrCreateAsync<MigrationInfo>(MigrationInfo.MigrationInfoId);
            try
            {
                IsFirstView = false;
                IsMigrating = true;
                var applicationDirectory = new FileSystemFolder(PathFactoryBase.UserDirectory);
                var filesDict = new Dictionary<string, List<IFile>>
                {
                    [_globalFilesKey] = new List<IFile>()
                };
                var cancellationToken = new CancellationToken();
                CurrentType = Wording.Skeleton.dataRetrieve;
                await GetFilesRecursively(applicationDirectory, filesDict, cancellationToken);
                // Totals the shared list and every project list, so Progress reaches 1 when all
                // counted files are processed.
                _totalFilesCount = filesDict.Sum(pair => pair.Value.Count);
                await MigrateAllFiles(filesDict);
                // Legacy files are deleted only after a successful migration and save, so after a
                // failure they remain for CloseAsync to zip and send.
                await RemoveOldFiles();
                migrationInfo.HasMigrationSucceeded = true;
                StatusIcon = "\uF058";
                StatusColor = Color.Green;
                StatusText = Wording.Business.migrateDataOverSuccess;
            }
            catch (Exception)
            {
                migrationInfo.HasMigrationFailed = true;
                CloseButtonText = Wording.Business.closeAndSendData;
                StatusIcon = "\uF071";
                StatusColor = Color.Orange;
                StatusText = Wording.Business.migrateError;
            }
            finally
            {
                IsMigrating = false;
                // Whatever the outcome, the popup moves to its finished state, the result is
                // saved, and the close command is re-evaluated so it becomes enabled.
                IsFinished = true;
                await migrationInfo.SaveForImport();
                ClosePopupCommand.ChangeCanExecute();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Closes the popups and may show release notes after a major or minor update or on first
        /// launch. It then reloads the MigrationInfo that MigrateData saved: on success the main
        /// view model is initialized, and otherwise the local files are zipped and sent.
        /// </summary>
        protected async Task CloseAsync()
        {
            await DisplayPopupService.Instance.CloseAllPopupAsync().NoSync();
            var updateOptions = UpdateInfosHelper.CheckNewVersion();
            if (updateOptions.HasFlag(UpdateOptions.Major) || updateOptions.HasFlag(UpdateOptions.Minor) || updateOptions.HasFlag(UpdateOptions.FirstLaunchEver))
                await Skeleton.ApplicationServices.DisplayReleaseNotes(ReleaseNotesViewModel.LatestInteractiveReleaseNotes).NoSync();
            var migrationInfo = await LazySerialization.GetOrCreateAsync<MigrationInfo>(MigrationInfo.MigrationInfoId).NoSync();
            if (migrationInfo.HasMigrationSucceeded)
                await _mainVM.InitAsync().NoSync();
            else
                MigrationBackupHelper.ZipAndSendLocalFiles();
        }

        public static async Task RemoveOldFiles()
        {
            try
            {
                // Removes the legacy data folders and files left after migration; any deletion
                // failure reaches the caller.
                await IOHelper.DeleteFolder(Path.Combine(PathFactoryBase.UserDirectory, "Projects")).NoSync();
                await IOHelper.DeleteFolder(Path.Combine(PathFactoryBase.UserDirectory, "Entreprises")).NoSync();
                await IOHelper.DeleteFolder(Path.Combine(PathFactoryBase.UserDirectory, "GrilleCotation")).NoSync();
                await IOHelper.DeleteFolder(Path.Combine(PathFactoryBase.UserDirectory, "ReservesType"))
                    .NoSync();
                await IOHelper.DeleteFolder(Path.Combine(PathFactoryBase.UserDirectory, "Users")).NoSync();
                await IOHelper.DeleteFolder(Path.Combine(PathFactoryBase.UserDirectory, "Profils")).NoSync();
                await IOHelper.DeleteFile(Path.Combine(PathFactoryBase.UserDirectory, "ApplicationModules.json")).NoSync();
                await IOHelper.DeleteFile(Path.Combine(PathFactoryBase.UserDirectory, "SerializedColumnsTemplate.json")).NoSync();
                // The per-user backup zip in the app data directory is removed only if it exists.
                var zipPath = Path.Combine(PathFactoryBase.CurrentAppDataDirectory,
                                           $"{Session.CurrentUser.Username}_data_backup.zip");
                if (await IOHelper.CheckFileExists(zipPath).NoSync())
                    await IOHelper.DeleteFile(zipPath).NoSync();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
