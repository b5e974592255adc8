/*
 * Builds the lists for a module picker on one site: a fixed OPR entry plus the site's reserve
 * modules, and a second list of enabled defect modules. LoadAsync fills the source lists.
 * ApplySearch then copies the matching entries into the filtered observable collections the view
 * binds to. Each change to SearchWords runs that filter again. The OPR dropdown's visibility and
 * whether its toggle command can run both depend on the filtered results, so ApplySearch refreshes
 * them after each rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.Modules;
using BatMobile.Site;
using BatMobile.Site.Reserve.ReserveModules;
using Humanizer;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.ResourceNavigation
{
    public class ModulePickerViewModel : ObservableObject
    {
        bool _isLoading;
        bool _areOprModulesVisible;
        string _searchWords;

        private readonly SiteModel _site;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        /// <summary>
        /// With no search text at least two OPR entries must be shown; with search text one match
        /// is enough, but the source list must still hold more than one. For example, an empty
        /// search with 3 modules gives 3 &gt; 1, true; a search matching 1 of 3 gives 1 &gt; 0,
        /// true; the fixed entry alone gives false.
        /// </summary>
        public bool HasMultipleOprModules => FilteredOprModules.Count > (string.IsNullOrEmpty(SearchWords) ? 1 : 0) && OprModules.Count > 1;
        public bool HasOneOprModule => OprModules.Count == 1;
        public bool AreOprModulesVisible
        {
            get => _areOprModulesVisible;
            set
            {
                _areOprModulesVisible = value;
                OnPropertyChanged(nameof(AreOprModulesVisible));
            }
        }
        public string OprModulesTitle => ReserveModules.OprModule.GetName();
        public string SearchWords
        {
            get => _searchWords;
            set
            {
                _searchWords = value;
                // The filtered lists are rebuilt before SearchWords is announced, so listeners
                // already see the new results.
                ApplySearch();
                OnPropertyChanged(nameof(SearchWords));
            }
        }

        public List<PickerModuleViewModel> OprModules { get; private set; }
        public ObservableCollectionExtended<PickerModuleViewModel> FilteredOprModules { get; private set; }
        public List<PickerModuleViewModel> NonOprModules { get; private set; }
        public ObservableCollectionExtended<PickerModuleViewModel> FilteredNonOprModules { get; private set; }

        /// <summary>
        /// Open/Close combobox
        /// </summary>
        public Command SwitchOprModulesVisibilityCommand { get; private set; }
        public System.Windows.Input.ICommand ClearSearchCommand { get; private set; }

        public ModulePickerViewModel(SiteModel site)
        {
            _site = site;
            OprModules = new List<PickerModuleViewModel>();
            NonOprModules = new List<PickerModuleViewModel>();
            FilteredOprModules = new ObservableCollectionExtended<PickerModuleViewModel>();
            FilteredNonOprModules = new ObservableCollectionExtended<PickerModuleViewModel>();
            // The can-execute state is only re-evaluated when ApplySearch calls ChangeCanExecute.
            SwitchOprModulesVisibilityCommand = new Command(() => SwitchOprModulesVisibility(), () => HasMultipleOprModules);
            // Setting an empty string runs ApplySearch again, which shows every entry and closes
            // the dropdown.
            ClearSearchCommand = new Command(() => SearchWords = string.Empty);
        }

        private void SwitchOprModulesVisibility()
        {
            AreOprModulesVisible = !AreOprModulesVisible;
        }

        private void ApplySearch()
        {
            // Matching ignores case and accents: the name and the search text are both lowercased
            // and stripped of diacritics before the substring test. An empty search matches every
            // module, and the non-OPR list below uses the same test.
            var modules = OprModules.Where(mod => string.IsNullOrEmpty(SearchWords)
                || Tools.RemoveDiacritics(mod.Name.ToLower()).Contains(Tools.RemoveDiacritics(SearchWords.ToLower()))).ToList();
            // The dropdown opens by itself when search text finds OPR matches, and closes when the
            // search is empty or finds nothing.
            AreOprModulesVisible = !string.IsNullOrEmpty(SearchWords) && modules.Any();

            // The contents are replaced in place, so bound views keep the same collection
            // instances.
            FilteredOprModules.Clear();
            FilteredNonOprModules.Clear();
            FilteredOprModules.AddRange(modules);
            FilteredNonOprModules.AddRange(NonOprModules.Where(mod => string.IsNullOrEmpty(SearchWords)
                                                                   || Tools.RemoveDiacritics(mod.Name.ToLower()).Contains(Tools.RemoveDiacritics(SearchWords.ToLower()))).ToList());
            OnPropertyChanged(nameof(HasMultipleOprModules));
            SwitchOprModulesVisibilityCommand.ChangeCanExecute();
        }

        public async System.Threading.Tasks.Task LoadAsync()
        {
            IsLoading = true;
            // The fixed OPR entry is added first, ahead of the site's reserve modules; the lists
            // are appended to, not cleared.
            OprModules.Add(new PickerModuleViewModel(ReserveModules.OprModule));
            foreach (var resModule in await ReservesAccessor.GetReserveModulesByChantierAsync(_site.Id))
            {
                OprModules.Add(new PickerModuleViewModel(resModule));
            }
            OnPropertyChanged(nameof(HasOneOprModule));

            // Only defect modules enabled for this site are considered, and each enablement check
            // is awaited in turn.
            var states = (await ApplicationModules.GetInstanceAsync()).ModuleStates;
            foreach (var settings in states)
            {
                if (settings.Module.IsDefectModule() && (await settings.Module.IsEnabledAsync(_site)))
                {
                    // Only GDC and OBVOBEX map to a picker entry; other enabled defect modules are
                    // skipped.
                    if (settings.Module == ApplicationModule.GDC)
                        NonOprModules.Add(new PickerModuleViewModel(ReserveModules.GdcModule));
                    else if (settings.Module == ApplicationModule.OBVOBEX)
                        NonOprModules.Add(new PickerModuleViewModel(ReserveModules.ObvobexModule));
                }
            }
            // This first filter, using the current SearchWords, fills the collections the view
            // shows.
            ApplySearch();

            IsLoading = false;
        }
    }

    /// <summary>
    /// Wraps a ReserveModule for display; selecting it raises ModuleSelected with the wrapper as
    /// sender and null arguments, so a listener reads Model from the sender.
    /// </summary>
    public class PickerModuleViewModel : ObservableObject
    {
        public event EventHandler ModuleSelected;
        public ReserveModule Model { get; set; }
        public string Name => Model.GetName();
        public Command SelectModuleCommand { get; set; }

        public PickerModuleViewModel(ReserveModule model)
        {
            Model = model;
            SelectModuleCommand = new Command(SelectModule);
        }

        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        private void SelectModule(object obj)
        {
            ModuleSelected?.Invoke(this, null);
        }
    }
}
