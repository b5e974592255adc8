/*
 * Edits the per-minute customization: the background color for new elements, the delay mode, four
 * penalty flags and the minute's template. The constructor builds fixed option lists. LoadVMAsync,
 * run once, loads a cloned copy of the stored customization (or creates a new one), marks the
 * matching options selected and loads the templates. Each edit changes that copy and sets
 * HasChanged, which also counts a template that differs from the minute's. SaveIfNeeded then saves
 * the customization, the minute's template id, or both. Commands that touch the customization must
 * not run before LoadVMAsync, because it is null until then.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu.Models.Customization;
using BatMobile.Site.CompteRendu.Templates;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using BatMobile.Wording;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.Customizing
{
	public class MinuteCustomizingSettingsViewModel : ObservableObject
	{
		private bool _isLoaded;
		/// <summary>
		/// LoadVMAsync treats a null stored color as this first, fully transparent entry.
		/// </summary>
		private readonly List<Color> _availableColors = new List<Color>
		{
			Color.FromHex("#00000000"),
			Color.FromHex("#fefed3"),
			Color.FromHex("#fbedd3"),
			Color.FromHex("#fdd3d3"),
			Color.FromHex("#fdcdfd"),
			Color.FromHex("#ecd8ff"),
			Color.FromHex("#d9ecfd"),
			Color.FromHex("#e5fde5"),
			Color.FromHex("#d9d9d9")
		};

		/// <summary>
		/// The minute being customized; its template id is the baseline MinuteTemplateHasChanged
		/// compares against, and the minute is saved when that id changes.
		/// </summary>
		private SiteMinute _originalMinute;
		/// <summary>
		/// Tracks only customization edits; template changes are computed separately, so HasChanged
		/// can be true while this flag is false.
		/// </summary>
		private bool _hasChanged;

		private MinuteCustomization _minuteCustomisation { get; set; }
        private SiteMinuteTemplateViewModel _selectedTemplateVM;

        public event System.EventHandler DataChanged;

        public List<ColorSelectorViewModel> NewElementsBackgroundColorsList { get; private set; }
        public List<DelayModeViewModel> DelayModesList { get; private set; }
		public ObservableCollectionExtended<PenaltiesSettingViewModel> PenaltiesSettingsList { get; private set; }
        public ObservableCollectionExtended<SiteMinuteTemplateViewModel> Templates { get; set; }

        /// <summary>
        /// Raises DataChanged and a HasChanged notice on every set, even when the value is the
        /// same, because a new template may alter HasChanged.
        /// </summary>
        public SiteMinuteTemplateViewModel SelectedTemplateVM { 
            get => _selectedTemplateVM;
            set
            {
                _selectedTemplateVM = value;
                OnPropertyChanged("SelectedTemplateVM");
                DataChanged?.Invoke(this, null);
                OnPropertyChanged(nameof(HasChanged));
            } 
        }

        /// <summary>
        /// The setter raises notices only when the stored flag changes; the getter also ORs in the
        /// template comparison, so setting false does not hide a template change.
        /// </summary>
        public bool HasChanged { 
            get
            {              
                return _hasChanged || MinuteTemplateHasChanged();
            }
            set
            {
                if (value != _hasChanged)
                {
                    _hasChanged = value;
                    OnPropertyChanged(nameof(HasChanged));
                    DataChanged?.Invoke(this, null);
                }
            }
        }

        public Command<ColorSelectorViewModel> SelectBorderColorCommand { get; private set; } 

        /// <summary>
        /// Empty string when no mode is selected, for example before LoadVMAsync or when the stored
        /// mode is not one of the three listed.
        /// </summary>
        public string DelayModeInfo
		{
			get
			{
				DelayModeViewModel selectedMode = DelayModesList.FirstOrDefault(mode => mode.IsSelected);
				string info = selectedMode?.DelayMode.GetModeInfo();
				return info ?? string.Empty;
			}
		}
        public Command<DelayModeViewModel> SelectDelayModeCommand { get; private set; }

        public MinuteCustomizingSettingsViewModel(SiteMinute minute)
        {
			_originalMinute = minute;

			NewElementsBackgroundColorsList = new List<ColorSelectorViewModel>(_availableColors.Select(c => new ColorSelectorViewModel(c)));
			// Only these three week modes are offered, in this display order.
			DelayModesList = new List<WeekMode> {WeekMode.OneHour, WeekMode.Immediate, WeekMode.EndOfWeek}
				.Select(dm => new DelayModeViewModel(dm)).ToList();
			PenaltiesSettingsList = new ObservableCollectionExtended<PenaltiesSettingViewModel>();
            Templates = new ObservableCollectionExtended<SiteMinuteTemplateViewModel>();
            // The no-template choice sits at index 0 with a null template, so its id reads as null
            // and matches a minute that has no template id.
            Templates.Insert(0, new SiteMinuteTemplateViewModel(null, Wording.Skeleton.noTemplate));

            SelectDelayModeCommand = new Command<DelayModeViewModel>(SelectDelayMode);

            SelectBorderColorCommand = new Command<ColorSelectorViewModel>(SelectBorderColor);
        }

		/// <summary>
		/// Each switch flips its flag on the customization copy, mirrors the new value to the row's
		/// IsSelected and marks the settings changed.
		/// </summary>
		private void SwitchLotsCompaniesPenaltiesValue(PenaltiesSettingViewModel settingVM)
		{
            _minuteCustomisation.LotsCompaniesPenalties = !_minuteCustomisation.LotsCompaniesPenalties;
            settingVM.IsSelected = _minuteCustomisation.LotsCompaniesPenalties;
			HasChanged = true;
		}
		private void SwitchLotsContactsPenaltiesValue(PenaltiesSettingViewModel settingVM)
		{
            _minuteCustomisation.LotsContactsPenalties = !_minuteCustomisation.LotsContactsPenalties;
            settingVM.IsSelected = _minuteCustomisation.LotsContactsPenalties;
			HasChanged = true;
		}
		private void SwitchRolesCompaniesPenaltiesValue(PenaltiesSettingViewModel settingVM)
		{
            _minuteCustomisation.RolesCompaniesPenalties = !_minuteCustomisation.RolesCompaniesPenalties;
            settingVM.IsSelected = _minuteCustomisation.RolesCompaniesPenalties;
			HasChanged = true;
		}
		private void SwitchRolesContactsPenaltiesValue(PenaltiesSettingViewModel settingVM)
		{
            _minuteCustomisation.RolesContactsPenalties = !_minuteCustomisation.RolesContactsPenalties;
            settingVM.IsSelected = _minuteCustomisation.RolesContactsPenalties;
			HasChanged = true;
		}

        private void SelectDelayMode(DelayModeViewModel selectedMode)
        {
            // Choosing the mode that is already selected is ignored, so it neither clears the
            // selection nor sets HasChanged.
            if (selectedMode.IsSelected == false)
            {
                foreach (var mode in DelayModesList)
                {
                    mode.IsSelected = mode == selectedMode;
                }
                _minuteCustomisation.DelayMode = selectedMode.DelayMode;
                OnPropertyChanged("DelayModeInfo");
                HasChanged = true;
            }
        }

		/// <summary>
		/// Unlike delay modes, choosing the current color again still sets HasChanged.
		/// </summary>
		private void SelectBorderColor(ColorSelectorViewModel colorVM)
		{
			foreach (var selectedColorVM in NewElementsBackgroundColorsList)
			{
				selectedColorVM.IsSelected = false;
			}

			// The no-color choice is stored as null rather than as a hex string.
			_minuteCustomisation.NewElementsBackgroundColor = colorVM.IsNoColor ? null : colorVM.Color.ToHex();
            
			colorVM.IsSelected = true;
			HasChanged = true;
		}

		public bool MinuteTemplateHasChanged()
        {
            // Null-conditional access makes a missing selection or the no-template entry count as
            // null; for example, a minute whose template id is null, with the no-template entry
            // selected, reports no change.
            return _originalMinute.SiteMinuteTemplateId != SelectedTemplateVM?.Template?.Id;
        }

		public async Task SaveIfNeeded()
		{
			// Tests the field, not HasChanged, so a template-only change does not save the
			// customization again.
			if (_hasChanged)
			{
				await _minuteCustomisation.Save().NoSync();
				SerializationCache.Instance.AddObject(_minuteCustomisation.Id, _minuteCustomisation);
			}
			if (MinuteTemplateHasChanged())
			{
				_originalMinute.SiteMinuteTemplateId = SelectedTemplateVM?.Template?.Id;
				await _originalMinute.Save().NoSync();
			}
		}

        public async Task LoadVMAsync()
        {
            // The flag is set before any await, so a second call made during loading returns at
            // once instead of adding the penalties and templates twice.
            if (_isLoaded == false)
            {
                _isLoaded = true;

                MinuteCustomization cacheCustomisation = await MinutesAccessor.GetMinuteCustomizationAsync(_originalMinute.Id);
                // Edits go to a clone, so the cached instance stays untouched until SaveIfNeeded
                // adds the copy to the cache; with no stored customization, a new one is built
                // with a prefixed id.
                _minuteCustomisation = cacheCustomisation?.Clone() as MinuteCustomization ?? 
                                       new MinuteCustomization(MinuteCustomization.Prefix + _originalMinute.Id, _originalMinute.IdRoot, _originalMinute.Id);

                DelayModeViewModel modeToSelect = DelayModesList.FirstOrDefault(mode => mode.DelayMode == _minuteCustomisation.DelayMode);
                if (modeToSelect != null)
                {
                    modeToSelect.IsSelected = true;
                    OnPropertyChanged("DelayModeInfo");
                }
                
                ColorSelectorViewModel selectedColorVM = NewElementsBackgroundColorsList.FirstOrDefault(colorVM => Equals(colorVM.Color.ToHex(), _minuteCustomisation.NewElementsBackgroundColor ?? "#00000000"));
                if (selectedColorVM != null)
                {
                    selectedColorVM.IsSelected = true;
                }  
                
                // Each row gets the current flag value and a command bound to its own switch
                // method; the order here is the display order.
                PenaltiesSettingsList.AddRange(new List<PenaltiesSettingViewModel>
                {
                    new PenaltiesSettingViewModel(new Command<PenaltiesSettingViewModel>(SwitchRolesCompaniesPenaltiesValue), Minutes 
                        .rolesCompaniesPenalties, _minuteCustomisation.RolesCompaniesPenalties),
                    new PenaltiesSettingViewModel(new Command<PenaltiesSettingViewModel>(SwitchRolesContactsPenaltiesValue), Minutes
                        .rolesContactsPenalties, _minuteCustomisation.RolesContactsPenalties),
                    new PenaltiesSettingViewModel(new Command<PenaltiesSettingViewModel>(SwitchLotsCompaniesPenaltiesValue), Minutes
                        .lotsCompaniesPenalties, _minuteCustomisation.LotsCompaniesPenalties),
                    new PenaltiesSettingViewModel(new Command<PenaltiesSettingViewModel>(SwitchLotsContactsPenaltiesValue), Minutes
                        .lotsContactsPenalties, _minuteCustomisation.LotsContactsPenalties)
                });

                Templates.AddRange((await ReferentielAccessor.GetAllSiteMinuteTemplatesAsync()).Select(t => new SiteMinuteTemplateViewModel(t, null)));
                // Falls back to the no-template entry at index 0 when the minute's template is not
                // among those loaded; this set also raises DataChanged.
                SelectedTemplateVM = Templates.FirstOrDefault(t => t.Template?.Id == _originalMinute.SiteMinuteTemplateId) ?? Templates.First();
            }
        }
    }

	/// <summary>
	/// A labeled on/off row whose toggle command is supplied by the owner, and the owner's command
	/// updates IsSelected itself.
	/// </summary>
	public class PenaltiesSettingViewModel : ObservableObject
	{
		private bool _isSelected;
		private string _label;

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				_isSelected = value; 
				OnPropertyChanged(nameof(IsSelected));
			}
		}

		public string Label
		{
			get => _label;
			set 
			{ 
				_label = value; 
				OnPropertyChanged(nameof(Label)); 
			}
		}

		public Command<PenaltiesSettingViewModel> SwitchSelectionCommand { get; private set; }

		public PenaltiesSettingViewModel(Command<PenaltiesSettingViewModel> switchCommand, string label, bool isSelected)
		{
			IsSelected = isSelected;
			Label = label;
			SwitchSelectionCommand = switchCommand;
		}
	}
}
