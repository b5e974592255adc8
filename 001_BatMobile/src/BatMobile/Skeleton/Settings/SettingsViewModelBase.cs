/*
 * Backs a settings screen whose buttons open help documents, the privacy policy, release notes,
 * system settings and a support-transfer popup, purge local data, or switch the interface
 * language. Every command's CanExecute reads IsActionRunning, and its setter re-evaluates all
 * commands, so each long action locks the other buttons while it runs. Concrete subclasses supply
 * the document names, the privacy URI and the release-notes view model. LoadVMAsync fills the
 * device information shown by CurrentDeviceId, and ChangeSelectedLanguageAsync re-raises the
 * localized labels so bindings pick up the new language.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Services;
using BatMobile.SDK.Utils;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Skeleton.Save;
using FFImageLoading;
using FFImageLoading.Cache;
using BatMobile.Database;
using System.Threading;
using Xamarin.Forms;
using BatMobile.Licenses.Device;
using BatMobile.SDK.Loc;
using BatMobile.Skeleton.Settings.ReleaseNotes;
using BatMobile.Skeleton.Settings.Documentation;
using Xamarin.Essentials;
using System.Windows.Input;
using BatMobile.Support;
using SolbeRia.PCL.SDK.Observable;

namespace BatMobile.Skeleton.Settings
{
    public abstract class SettingsViewModelBase : PageSkeletonViewModelBase
    {
        /// <summary>
        /// Device from the current request slot, filled by LoadVMAsync; it stays null if no slot or
        /// device was returned.
        /// </summary>
        DeviceDto _deviceInfos;


        /// <summary>
        /// Combined with IsLoading in the IsActionRunning getter, so either one being set blocks
        /// the commands.
        /// </summary>
        bool _isActionRunning = false;
        /// <summary>
        /// Created on first use by OpenTransfertPopup and then reused, so its loading state carries
        /// over between openings.
        /// </summary>
        protected SupportTransfertViewModel _supportTransfertViewModel;

        public SettingsViewModelBase(ISettingsLauncher launcher) : base(true)
        {
            Launcher = launcher;

            // Each command's CanExecute depends on IsActionRunning; the transfer popup is also
            // disabled during a demo session.
            OpenDocCommand = new MutexAsyncCommand(OpenDocAsync, () => !IsActionRunning);
            PurgeUserDataCommand = new MutexAsyncCommand(PurgeUserDataAsync, () => !IsActionRunning);
            OpenConfidentialPolicyCommand = new MutexAsyncCommand(OpenConfidentialPolicyAsync, () => !IsActionRunning);
            OpenReleaseNotesCommand = new Command(async () => await OpenReleaseNotesAsync(), () => !IsActionRunning);
            OpenSystemSettingsCommand = new Command(() => ExecuteActionRunning(() => DependencyService.Get<ISystemSettingsService>().OpenSystemSettings()), () => !IsActionRunning);
            OpenTransfertPopupCommand = new MutexAsyncCommand<string>((id) => OpenTransfertPopup(id), (id) => !IsActionRunning && !ApplicationServices.Session.IsDemoSession);
            // One flag per supported language; each button switches the app to that language and
            // UpdateFlags marks which one is selected.
            Flags = new ObservableCollectionExtended<FlagButtonVM>
            {
                new FlagButtonVM(DefaultLanguage.FRENCH, "frenchFlag.png", new Command(async () =>
                    await ChangeSelectedLanguageAsync(DefaultLanguage.FRENCH))),
                new FlagButtonVM(DefaultLanguage.ENGLISH_GBR, "englishFlag.png", new Command(async () =>
                    await ChangeSelectedLanguageAsync(DefaultLanguage.ENGLISH_GBR))),
                new FlagButtonVM(DefaultLanguage.ENGLISH, "usaFlag.png", new Command(async () =>
                    await ChangeSelectedLanguageAsync(DefaultLanguage.ENGLISH))),
                new FlagButtonVM(DefaultLanguage.FRENCH_CANADIAN, "ocanadafrenchFlag.png", new Command(async () =>
                    await ChangeSelectedLanguageAsync(DefaultLanguage.FRENCH_CANADIAN))),
            };

            // Marks the flag of the language already active when the view model is built.
            UpdateFlags(Translator.Language);
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // Re-queries every command after loading, since IsLoading feeds the IsActionRunning
            // check.
            ChangeCanExecuteAll();
        }

        /// <summary>
        /// Some commands are stored as ICommand, so they are cast back to their concrete types to
        /// reach ChangeCanExecute; the null-conditional calls skip any command not yet created.
        /// </summary>
        protected void ChangeCanExecuteAll()
        {
            OpenDocCommand?.ChangeCanExecute();
            (PurgeUserDataCommand as MutexAsyncCommand)?.ChangeCanExecute();
            OpenConfidentialPolicyCommand?.ChangeCanExecute();
            (OpenReleaseNotesCommand as Command)?.ChangeCanExecute();
            (OpenSystemSettingsCommand as Command)?.ChangeCanExecute();
            OpenTransfertPopupCommand?.ChangeCanExecute();
        }

        protected Stream GetDocStream(string docName)
        {
            Assembly resourceAssembly = GetType().Assembly;
            // Looks in the assembly of the concrete subclass, not this base class, under the
            // "BatMobile.Resources." prefix; GetManifestResourceStream returns null when no
            // resource has that name.
            return resourceAssembly.GetManifestResourceStream("BatMobile.Resources." + docName);
        }

        protected void UpdateFlags(string lang)
        {
            foreach (var flag in Flags)
            {
                // Selection is by equality of the short language code, so only flags whose code
                // matches are selected and none are if the code is unknown.
                flag.IsSelected = flag.Language.LangToShortString() == lang;
            }
        }

        /// <summary>
        /// Runs a synchronous action with the running flag set, which disables all commands and
        /// re-enables them once the action returns.
        /// </summary>
        protected void ExecuteActionRunning(Action action)
        {
            IsActionRunning = true;
            action();
            IsActionRunning = false;
        }

        protected async Task<DocumentationChoice?> LaunchNewDocumentationChoiceAsync()
        {
            DocumentationChoicesPopup popup = new DocumentationChoicesPopup();
            await DisplayPopupService.Instance.ShowPopupAsync(popup);

            // The popup is shown first and this then awaits the user's pick; a null result means
            // no choice was made.
            return await popup.WaitForChoice();
        }

        protected virtual async Task OpenDocAsync()
        {
            IsActionRunning = true;
            IsActionRunning = false;
            DocumentationChoice? choice = await LaunchNewDocumentationChoiceAsync();
            IsActionRunning = true;

            // Standard and Subcontractor both copy an embedded document; Online and Webinars open
            // support pages in the browser; null or any other value does nothing.
            switch (choice)
            {
                case DocumentationChoice.Standard:
                case DocumentationChoice.Subcontractor:
                    try
                    {
                        // Stays empty if the subclass returns nothing, in which case no file is
                        // written or opened.
                        string docName = string.Empty;

                        if (choice != null)
                        {
                            switch (choice)
                            {
                                case DocumentationChoice.Standard:
                                    docName = GetDocName();
                                    break;
                                case DocumentationChoice.Subcontractor:
                                    docName = GetSubcontractorDocName();
                                    break;
                            }
                        }

                        if (!string.IsNullOrEmpty(docName))
                        {
                            SegmentAnalyticsService.TrackAction(TrackingAction.OpenDoc);
                            // The embedded resource is copied to a file in the cache directory
                            // because it is opened by path, not as a stream.
                            string file = Path.Combine(FileSystem.CacheDirectory, docName);

                            using (var st = GetDocStream(docName))
                            {
                                using (FileStream writeStream = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Write))
                                {
                                    // A missing resource makes st null, so this call throws and
                                    // the catch below shows the cannot-open-PDF message.
                                    await st.CopyToAsync(writeStream);
                                }
                            }

                            await DependencyService.Get<IUriOpener>().OpenUri(file);
                        }
                    }
                    catch (Exception ex)
                    {
                        await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, Wording.Skeleton.cantOpenPdf, Wording.Skeleton.ok);
                        DebugHelper.ConsoleTrace(ex.GetType().Name + " - " + ex.Message, DebugHelper.TraceType.WARNING);
                    }
                    break;
                case DocumentationChoice.Online:
                    await Tools.OpenInBrowser(Resources.EnvironmentStrings.OnlineSupportHome);
                    break;
                case DocumentationChoice.Webinars:
                    await Tools.OpenInBrowser(Resources.EnvironmentStrings.OnlineSupportWebinars);
                    break;
                default:
                    break;
            }
            // Reached after every branch, including the catch, so the buttons are re-enabled.
            IsActionRunning = false;
        }

        protected async Task PurgeUserDataAsync()
        {
            IsActionRunning = true;
            // Nothing is deleted unless the user confirms; on cancel only the running flag is
            // cleared.
            if (await ApplicationServices.Messager.MessageAsync(
                Wording.Skeleton.purgeTitle,
                Wording.Skeleton.purgeMsg,
                Wording.Skeleton.ok, Wording.Skeleton.cancel))
            {
                // Clears in order the IO cache, every image cache level, the cache folder on disk,
                // the user database and the resource cache, then runs the subclass hook.
                IOHelper.ClearCache();
                await ImageService.Instance.InvalidateCacheAsync(CacheType.All);
                await IOHelper.DeleteFolder(PathFactoryBase.CacheDirectory);
                await UserSpaceDatabaseManager.Instance.ClearDatabaseAsync();
                await ResourceBringerService.Instance.ResetCacheAsync();
                await OnDataPurgedAsync();
                // The completion message and the analytics event come only after all clearing
                // steps have finished.
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.purgeTitle, Wording.Skeleton.purgeEndMsg, Wording.Skeleton.ok);
                SegmentAnalyticsService.TrackAction(TrackingAction.ClearLocalData);
            }
            IsActionRunning = false;
        }

        protected async Task OpenConfidentialPolicyAsync()
        {
            IsActionRunning = true;
            await Tools.OpenInBrowser(GetPrivacyPolicyURI());
            IsActionRunning = false;
        }

        /// <summary>
        /// Default hook asks the launcher to refresh after a purge; subclasses can override it to
        /// do more.
        /// </summary>
        protected virtual async Task OnDataPurgedAsync()
        {
            await Launcher.RefreshAfterPurge();
        }

        protected virtual async Task OpenReleaseNotesAsync()
        {
            IsActionRunning = true;
            // Called before navigating; afterwards the IsActionRunning setter also calls
            // PreventNavigation, passing the negation of the value it sets.
            AppViewModel.Instance.PreventNavigation(true);
            await AppViewModel.Instance.NavigateAsync(new ReleaseNotesPage(GetReleaseNotesViewModel()));
            IsActionRunning = false;
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default(CancellationToken))
        {
            var info = await RequestSlotHelper.GetCurrentRequestSlotDtoAsync();
            _deviceInfos = info?.Device;
            // The property name is passed as a string; renaming CurrentDeviceId without updating
            // it would stop the displayed id from refreshing.
            OnPropertyChanged("CurrentDeviceId");
        }

        public async Task OpenTransfertPopup(string defaultId = null)
        {
            if (_supportTransfertViewModel == null)
            {
                _supportTransfertViewModel = new SupportTransfertViewModel();
            }
            // While the shared view model is still loading, a second request is ignored instead of
            // pushing another popup.
            if (!_supportTransfertViewModel.IsLoading)
            {
                // Resets the id and clears any previous error before each display.
                _supportTransfertViewModel.Id = defaultId;
                _supportTransfertViewModel.ErrorMessage = string.Empty;
                await DisplayPopupService.Instance.PushPopupAsync(new SupportTransfertPopup(_supportTransfertViewModel));
            }
        }

        public async Task ChangeSelectedLanguageAsync(DefaultLanguage lang)
        {
            // Language is applied to the translator first, then saved with the user connection so
            // the choice persists.
            Translator.SetLanguage(new PlatformCulture(lang.LangToShortString()));

            ApplicationServices.UserConnection.SetLanguage(lang.LangToShortString());
            await ApplicationServices.UserConnection.Save();

            UpdateFlags(lang.LangToShortString());

            // Raises change events for the localized labels so bindings read them again in the new
            // language.
            OnPropertyChanged(nameof(OpenDocLoc));
            OnPropertyChanged(nameof(OpenReleaseNotesLoc));
            OnPropertyChanged(nameof(PurgeUserDataLoc));
            OnPropertyChanged(nameof(OpenConfidentialPolicyLoc));
            OnPropertyChanged(nameof(TitleLoc));
        }
        public string CurrentVersion
        {
            // Build number is appended only when the environment-specific flag resolves to true;
            // for app "App", version "2.1" and build "45" this gives "App 2.1-45", otherwise "App
            // 2.1".
            get => $"{ApplicationServices.AppName} {AppInfo.VersionString}" + ((AppSettingsManager.GetEnvironmentSpecificValue(true, true, false, false)) ? $"-{AppInfo.BuildString}" : string.Empty);
        }

        public string CurrentDeviceId
        {
            // Shows the label, a space, then the device id, or the error wording when no device
            // info has been loaded.
            get => Wording.Business.settingsDeviceId + $" {_deviceInfos?.Id ?? Wording.Business.currentDeviceInfoIdError}";
        }

        public ObservableCollectionExtended<FlagButtonVM> Flags { get; set; }

        /// <summary>
        /// The getter is true while an action or a load is running; the setter writes both fields,
        /// updates navigation blocking and re-queries every command.
        /// </summary>
        public bool IsActionRunning
        {
            get { return _isActionRunning || IsLoading; }
            set
            {
                _isActionRunning = value;
                IsLoading = value;
                AppViewModel.Instance.PreventNavigation(!value);
                OnPropertyChanged(nameof(IsActionRunning));
                ChangeCanExecuteAll();
            }
        }

        public override string Title { get => Wording.Skeleton.settings; }

        public ISettingsLauncher Launcher { get; set; }

        public MutexAsyncCommand OpenDocCommand { get; private set; }

        public ICommand PurgeUserDataCommand { get; private set; }

        public MutexAsyncCommand OpenConfidentialPolicyCommand { get; private set; }

        public ICommand OpenReleaseNotesCommand { get; private set; }

        public ICommand OpenSystemSettingsCommand { get; private set; }

        public MutexAsyncCommand OpenTransfertPopupCommand { get; private set; }

        public string OpenDocLoc { get => Wording.Skeleton.helpCenter; }
        public string PurgeUserDataLoc { get => Wording.Skeleton.purge; }
        public string OpenConfidentialPolicyLoc { get => Wording.Skeleton.confpolicy; }
        public string OpenReleaseNotesLoc { get => Wording.ReleaseNotes.mainTitle; }
        public string TitleLoc { get => Wording.Skeleton.settings; }

        /// <summary>
        /// Name of the embedded standard document under BatMobile.Resources; an empty value means
        /// nothing is opened.
        /// </summary>
        protected abstract string GetDocName();

        /// <summary>
        /// Name of the embedded subcontractor document, used the same way as GetDocName.
        /// </summary>
        protected abstract string GetSubcontractorDocName();

        /// <summary>
        /// Address opened in the browser by OpenConfidentialPolicyAsync.
        /// </summary>
        protected abstract string GetPrivacyPolicyURI();

        /// <summary>
        /// View model given to the release notes page opened by OpenReleaseNotesAsync.
        /// </summary>
        protected abstract ReleaseNotesViewModelBase GetReleaseNotesViewModel();

        public override string NavigationId => "settings";
    }
}
