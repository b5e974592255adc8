/*
 * Builds the list of application modules that are unavailable for a site so it can be displayed.
 * The outer view model creates a per-module view model for every known module, loads each one's
 * activation, profile and licence state against the site, and keeps only those not fully enabled.
 * Its two message flags have no backing fields; they are computed from the collection and are
 * notified once loading finishes. A module counts as enabled only when it is activated, allowed by
 * profiles and licensed without relying on back-office licences.
 */
using BatMobile.Site;
using SolbeRia.XForms.SDK.Controls.Popups;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Skeleton.Utils;
using SolbeRia.PCL.SDK.Observable;

namespace BatMobile.Modules
{
	public class MissingModulesInformationViewModel : ObservableObject
	{
		#region Public Properties

		public SiteModel Site { get; }
		public ObservableCollectionExtended<MissingModuleViewModel> MissingModules { get; set; }

		public bool NeedObvobexSpecificMessage
		{
			get
			{
				// Comparing to true makes a null collection count as no OBVOBEX module missing.
				return MissingModules?.Any(mm => mm.Module == ApplicationModule.OBVOBEX) == true;
			}
		}

		public bool NeedBOSpecificMessage
		{
			get
			{
				return MissingModules?.Any(mm => mm.EnabledByBOLicensesOnly) == true;
			}
		}

		#endregion Public Properties

		public MissingModulesInformationViewModel(SiteModel site)
		{
			Site = site;
			MissingModules = new ObservableCollectionExtended<MissingModuleViewModel>();
		}

		public async Task LoadVMAsync()
		{
			// Clearing first makes a repeated load replace the list instead of appending
			// duplicates.
			MissingModules.Clear();
			var modules = ApplicationModuleExtensions.GetAllApplicationModules()
				.Select(am => new MissingModuleViewModel(am))
				.ToList();

			// Every module is loaded before filtering, because Enabled reads the flags that
			// loading sets.
			await modules.ForEachAsync(async mmvm => await mmvm.LoadVMAsync(Site));
			MissingModules.AddRange(modules.Where(mmvm => !mmvm.Enabled));
			// The collection changed without these getters being set, so bindings must be told to
			// re-read them here.
			OnPropertyChanged(nameof(NeedObvobexSpecificMessage));
			OnPropertyChanged(nameof(NeedBOSpecificMessage));
		}
	}

	public class MissingModuleViewModel : ObservableObject
	{
		private bool _activated;
		private bool _enabledByProfiles;
		private bool _enabledByLicenses;
		private bool _enabledByLicensesWithBO;

		#region Public Properties

		public ApplicationModule Module { get; }

		public bool Activated
		{
			get => _activated;
			set
			{
				_activated = value;
				OnPropertyChanged(nameof(Activated));
				OnPropertyChanged(nameof(Enabled));
			}
		}


		public bool EnabledByProfiles
		{
			get => _enabledByProfiles;
			set
			{
				_enabledByProfiles = value;
				OnPropertyChanged(nameof(EnabledByProfiles));
				OnPropertyChanged(nameof(Enabled));
			}
		}


		public bool EnabledByLicenses
		{
			get => _enabledByLicenses;
			set
			{
				_enabledByLicenses = value;
				OnPropertyChanged(nameof(EnabledByLicenses));
				OnPropertyChanged(nameof(Enabled));
			}
		}

		/// <summary>
		/// True only when the module is licensed with back-office licences accepted but not without
		/// them; licensed both ways gives false.
		/// </summary>
		public bool EnabledByBOLicensesOnly => _enabledByLicensesWithBO && !_enabledByLicenses;


		/// <summary>
		/// Falls back to default settings for the module when none are registered.
		/// </summary>
		public string ModuleTitle => (ApplicationModules.Instance.GetSettings(Module) ?? new ModuleSettings(Module)).GetName();

		public bool Enabled => Activated && EnabledByProfiles && EnabledByLicenses;

		#endregion Public Properties

		public MissingModuleViewModel(ApplicationModule module)
		{
			Module = module;

		}

		public async Task LoadVMAsync(SiteModel site)
		{
			Activated = await Module.IsActivatedAsync();
			EnabledByProfiles = await Module.IsEnabledByProfilesAsync(site, null);
			// The field is set without notification; the final notification below is raised once
			// both licence checks are stored.
			_enabledByLicensesWithBO = await Module.IsEnabledByLicensesAsync(site, null, acceptBackOfficeLicences: true);
			EnabledByLicenses = await Module.IsEnabledByLicensesAsync(site, null, acceptBackOfficeLicences: false);
			OnPropertyChanged(nameof(EnabledByBOLicensesOnly));
		}

	}

}
