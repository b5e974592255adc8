/*
 * Settings page view model for one site minute that hosts three tab view models (general,
 * sections, customizing) and decides whether their edits are saved or dropped when the page is
 * left. Each tab's DataChanged event is routed through one weak handler that re-raises HasChanged,
 * so bindings see when any tab has pending edits. Cancelling, whether from the cancel command or
 * the physical back action, asks for confirmation if there are edits and then sets a flag before
 * navigating back. BeforeNavigateBackAsync reads that flag to skip saving, otherwise saves every
 * tab in order, then detaches the handler. NavigateBackAsync also confirms a template change and
 * returns whether anything changed to the previous page.
 */
using BatMobile.Services.Messager;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Views.Settings.Tabs.Customizing;
using BatMobile.Site.CompteRendu.Views.Settings.Tabs.General;
using BatMobile.Site.CompteRendu.Views.Settings.Tabs.Sections;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.CompteRendu.Views.Settings
{
    public class MinuteSettingsViewModel : PageSkeletonViewModelBase
    {
        /// <summary>
        /// A single instance is subscribed to all three tabs, so the same instance must be used to
        /// unsubscribe them in BeforeNavigateBackAsync.
        /// </summary>
        private WeakEventHandler<EventArgs> _onTabDataChangedHandler;
        /// <summary>
        /// Set by CancelAsync once the user agrees to leave (or there was nothing to lose); after
        /// that no tab is saved, the template confirmation is skipped and the caller is told
        /// nothing changed.
        /// </summary>
        private bool _areChangesCancelled = false;

        #region properties

        public override string NavigationId
        {
            get { return "MINUTE_SETTINGS"; }
        }

        public override string Title
        {
            get { return _minute.Name; }
        }

        public override string Subtitle
        {
            get { return Wording.Skeleton.settings; }
        }

        public MinuteGeneralSettingsViewModel MinuteGeneralSettingsViewModel { get; private set; }
        public MinuteSectionsSettingsViewModel MinuteSectionsSettingsViewModel { get; private set; }
        public MinuteCustomizingSettingsViewModel MinuteCustomizingSettingsViewModel { get; private set; }

        public bool HasChanged
        {
            get { return MinuteGeneralSettingsViewModel.HasChanged || MinuteSectionsSettingsViewModel.HasChanged || MinuteCustomizingSettingsViewModel.HasChanged; }
        }

        private SiteMinute _minute;

        #endregion

        #region commands

        public MutexAsyncCommand CancelCommand { get; private set; }

        #endregion

        #region ctor

        public MinuteSettingsViewModel(SiteMinute minute) : base(true)
        {
            _minute = minute;

            _onTabDataChangedHandler = new WeakEventHandler<EventArgs>(OnTabDataChanged);

            // TABS
            MinuteGeneralSettingsViewModel = new MinuteGeneralSettingsViewModel();
            MinuteGeneralSettingsViewModel.DataChanged += _onTabDataChangedHandler.Handler;

            MinuteSectionsSettingsViewModel = new MinuteSectionsSettingsViewModel(_minute);
            MinuteSectionsSettingsViewModel.DataChanged += _onTabDataChangedHandler.Handler;

            MinuteCustomizingSettingsViewModel = new MinuteCustomizingSettingsViewModel(minute);
            MinuteCustomizingSettingsViewModel.DataChanged += _onTabDataChangedHandler.Handler;

            // COMMANDS
            CancelCommand = new MutexAsyncCommand(CancelAsync);
        }

        #endregion

        private async Task CancelAsync()
        {
            // With no pending edits the dialog is skipped; answering no keeps the user on the page
            // with the flag untouched.
            if (HasChanged && !await Messager.MessageAsync(string.Empty, Wording.Skeleton.cancelNavFormCancelModif,
                    Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                return;
            }

            _areChangesCancelled = true;
            await NavigateBackAsync();
        }

        private void OnTabDataChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(HasChanged));
        }

        /// <summary>
        /// Only the customizing tab is loaded up front; the general and sections tabs are loaded by
        /// their own loaders when opened.
        /// </summary>
        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default(CancellationToken))
        {
            await LoadCustomizingSettingsAsync();
        }

        protected async override Task BeforeNavigateBackAsync()
        {
            await base.BeforeNavigateBackAsync();

            // The saves run one after another in a fixed order, with the loading indicator shown
            // for their whole duration.
            if (!_areChangesCancelled && HasChanged)
            {
                IsLoading = true;
                await MinuteGeneralSettingsViewModel.SaveIfNeeded();
                await MinuteSectionsSettingsViewModel.SaveIfNeeded();
                await MinuteCustomizingSettingsViewModel.SaveIfNeeded();
                IsLoading = false;
            }

            //Disconnect event handlers
            MinuteGeneralSettingsViewModel.Unload();
            // Detaching here keeps tab events from reaching this view model after it has left the
            // navigation stack.
            MinuteGeneralSettingsViewModel.DataChanged -= _onTabDataChangedHandler.Handler;

            MinuteSectionsSettingsViewModel.DataChanged -= _onTabDataChangedHandler.Handler;

            MinuteCustomizingSettingsViewModel.DataChanged -= _onTabDataChangedHandler.Handler;
        }

        #region data loaders

        public async Task LoadGeneralSettingsAsync()
        {
            IsLoading = true;
            // The general tab edits the GeneralNotes section found in the sections tab, so the
            // sections tab is loaded first (once) when the user opens this tab directly.
            await MinuteSectionsSettingsViewModel.LoadVMAsync();
            // Takes the first section item whose section is GeneralNotes; if there is none, the
            // general tab is left unloaded but the loading flag is still cleared.
            var generalSection = MinuteSectionsSettingsViewModel.Sections.OfType<SectionSettingItemViewModel>().FirstOrDefault(sectionVM =>
                    sectionVM.Section is GeneralNotes);
            if (generalSection != null)
            {
                await MinuteGeneralSettingsViewModel.LoadVMAsync(generalSection.Section as GeneralNotes);
            }

            IsLoading = false;
        }

        public async Task LoadCustomizingSettingsAsync()
        {
            IsLoading = true;
            await MinuteCustomizingSettingsViewModel.LoadVMAsync();
            IsLoading = false;
        }

        public async Task LoadSectionsSettingsAsync()
        {
            IsLoading = true;
            await MinuteSectionsSettingsViewModel.LoadVMAsync();
            IsLoading = false;
        }

        public override async Task<bool> NavigateBackAsync()
        {
            // Only reached with the flag unset when navigation did not come from CancelAsync; any
            // answer other than an explicit true, including null, aborts and returns false.
            if (!_areChangesCancelled && MinuteCustomizingSettingsViewModel.MinuteTemplateHasChanged())
            {
                var confirmation = await Services.Messager.MessagerServices.ConfirmAsync(string.Empty,
                    Wording.Minutes.minuteTemplateChangeConfirmation, null, null);
                if (confirmation.Confirmation != true)
                {
                    return false;
                }
            }

            // HasChanged is reported false after a cancel even when tabs still hold edits, because
            // those edits are not saved.
            return await NavigateBackWithDataAsync(new MinuteSettingsNavigationParameter()
            {
                HasChanged = !_areChangesCancelled && HasChanged
            });
        }

        /// <summary>
        /// Routes the device back action through the same confirmation as the cancel command, so
        /// unsaved edits are never dropped silently.
        /// </summary>
        public async override Task NavigateBackPhysicallyAsync()
        {
            await CancelAsync();
        }

        #endregion
    }

    /// <summary>
    /// Navigation result handed to the previous page, telling it whether the settings were actually
    /// modified and saved.
    /// </summary>
    public class MinuteSettingsNavigationParameter : INavigationParameter
    {
        public bool HasChanged { get; set; }
    }
}
