/*
 * Classifies, labels and gates the application modules, and stores their per-module settings in
 * one persisted document. The extension methods decide which enum values count as modules of this
 * app and which are defect modules. They also supply each module's localized name, logo file,
 * display position and defect access service. IsEnabledAsync chains three checks: activation
 * (culture plus stored state), then profile permissions, then licences. Activation reads the
 * shared ApplicationModules instance, which is fetched or created under a static async lock. Its
 * settings set is written to a blob column in BeforeSaving, rebuilt from it in Initialize, and
 * topped up with missing defaults after every load.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using BatMobile.Database;
using BatMobile.Referentiel;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.Utils;
using SQLite;
using BatMobile.SDK.Serialization;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Nito.AsyncEx;
using BatMobile.Licenses;

namespace BatMobile.Modules
{
    public static class ApplicationModuleExtensions
    {
        /// <summary>
        /// Called only by IsActivatedAsync, with a culture built from the translator language.
        /// </summary>
        private static bool IsAvailableForCulture(this ApplicationModule module, System.Globalization.CultureInfo culture)
        {
            switch (module)
            {
                case ApplicationModule.OBVOBEX:
                    // The match is exact, so "fr-FR" or "en-US" hide OBVOBEX; every other module is
                    // available in any culture.
                    return string.Equals(culture.Name, "fr")
                        || string.Equals(culture.Name, "en-GB")
                        || string.Equals(culture.Name, "fr-CA");
            }
            return true;
        }

        /// <summary>
        /// With a culture, the resource key is looked up in that culture; without one, the strongly
        /// typed resource property is used. BER, Decoupage, Montage and BIM have no case and return
        /// null.
        /// </summary>
        public static string ModuleToString(this ApplicationModule module, System.Globalization.CultureInfo culture = null)
        {
            switch (module)
            {
                case ApplicationModule.OPR:
                    return culture != null
                        ? Wording.Business.ResourceManager.GetString("reserv", culture)
                        : Wording.Business.reserv;
                case ApplicationModule.OBVOBEX:
                    return culture != null
                        ? Wording.Business.ResourceManager.GetString("gestionObvobex", culture)
                        : Wording.Business.gestionObvobex;
                case ApplicationModule.GDC:
                    return culture != null
                        ? Wording.Business.ResourceManager.GetString("grillesCotation", culture)
                        : Wording.Business.grillesCotation;
                case ApplicationModule.GED:
                    return culture != null
                        ? Wording.Ged.ResourceManager.GetString("ged", culture)
                        : Wording.Ged.ged;
                case ApplicationModule.CR:
                    return culture != null
                        ? Wording.Minutes.ResourceManager.GetString("comptesRendus", culture)
                        : Wording.Minutes.comptesRendus;
                case ApplicationModule.Audit:
                    return culture != null
                        ? Wording.Audit.ResourceManager.GetString("audit", culture)
                        : Wording.Audit.audit;
            }
            return default(string);
        }

        /// <summary>
        /// Any enum value that is not listed also returns false, so a new enum member stays hidden
        /// until it is added here. This filter drives GetAllApplicationModules and the ModuleStates
        /// view.
        /// </summary>
        public static bool IsBatMobileModule(this ApplicationModule module)
        {
            switch (module)
            {
                case ApplicationModule.BER:
                case ApplicationModule.Decoupage:
                case ApplicationModule.Montage:
                case ApplicationModule.BIM:
                    return false;
                case ApplicationModule.CR:
                case ApplicationModule.OPR:
                case ApplicationModule.OBVOBEX:
                case ApplicationModule.GDC:
                case ApplicationModule.GED:
                case ApplicationModule.Audit:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The result follows enum declaration order, not GetModuleOrderPosition, and is
        /// materialized into a list.
        /// </summary>
        public static IEnumerable<ApplicationModule> GetAllApplicationModules() => Enum.GetValues(typeof(ApplicationModule))
            .Cast<ApplicationModule>().Where(am => am.IsBatMobileModule()).ToList();

        /// <summary>
        /// Only these three modules get an access service and the subcontractor shortcut in
        /// IsEnabledByLicensesAsync.
        /// </summary>
        public static bool IsDefectModule(this ApplicationModule module)
        {
            switch (module)
            {
                case ApplicationModule.OPR:
                case ApplicationModule.OBVOBEX:
                case ApplicationModule.GDC:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A new list is built on each call and the module's index in it is returned, e.g. GDC
        /// gives 1 and GED gives 8. A value that is not listed gives -1.
        /// </summary>
        public static int GetModuleOrderPosition(this ApplicationModule module) => new List<ApplicationModule>
        {
            ApplicationModule.Montage,
            ApplicationModule.GDC,
            ApplicationModule.OPR,
            ApplicationModule.Audit,
            ApplicationModule.OBVOBEX,
            ApplicationModule.CR,
            ApplicationModule.BER,
            ApplicationModule.Decoupage,
            ApplicationModule.GED,
            ApplicationModule.BIM
        }.IndexOf(module);

        /// <summary>
        /// Builds a new service around the given context on each call. Any non-defect module gets
        /// null.
        /// </summary>
        public static Site.Reserve.ReserveAccessServiceBase GetDefectModuleAccessService(this ApplicationModule module, ModuleContext moduleContext)
        {
            switch (module)
            {
                case ApplicationModule.OBVOBEX:
                    return new Site.Reserve.OBVOBEX.ObvobexReserveAccessService(moduleContext);
                case ApplicationModule.GDC:
                    return new Site.Reserve.GDC.GdcReserveAccessService(moduleContext);
                case ApplicationModule.OPR:
                    return new Site.Reserve.OPR.OprReserveAccessService(moduleContext);
            }
            return null;
        }

        /// <summary>
        /// Only the six modules that belong to this app have a logo; the others get null.
        /// </summary>
        public static string ModuleToLogoPath(this ApplicationModule module)
        {
            switch (module)
            {
                case ApplicationModule.OPR:
                    return "btn_gestion_reserves.png";
                case ApplicationModule.OBVOBEX:
                    return "btn_obvobex.png";
                case ApplicationModule.GDC:
                    return "btn_grille_cotation.png";
                case ApplicationModule.GED:
                    return "btn_ged.png";
                case ApplicationModule.CR:
                    return "btn_cr.png";
                case ApplicationModule.Audit:
                    return "btn_audit.png";
            }
            return default(string);
        }

        /// <summary>
        /// The checks short-circuit: profiles are only consulted for an activated module, and
        /// licences only when the profiles allow access.
        /// </summary>
        public static async Task<bool> IsEnabledAsync(this ApplicationModule module, Site.SiteModel site, ModuleContext context = null)
        {
            bool b = await module.IsActivatedAsync();
            if (b)
                b = await module.IsEnabledByProfilesAsync(site, context);
            if (b)
                b = await module.IsEnabledByLicensesAsync(site, context);

            return b;
        }

        public static async Task<bool> IsEnabledByLicensesAsync(this ApplicationModule module, Site.SiteModel site, ModuleContext moduleContext=null, bool acceptBackOfficeLicences = false)
        {
            // When legacy licences are enabled, every module passes, before the subcontractor and
            // licence-list checks.
            if (await Licenses.LicensesHelper.IsLegacyLicensesEnabled().NoSync())
                return true;

            if (module.IsDefectModule())
            {
                // The subcontractor shortcuts apply to defect modules (OPR, OBVOBEX, GDC) only; other
                // modules always go on to the licence list.
                if (moduleContext is SubcontractorModuleContext)
                    return true;

                // A subcontractor user on a site that can be opened gets a defect module without
                // holding a licence.
                var openingInfos = await Site.SiteHelper.GetSiteOpeningInfosAsync(site);
                if (openingInfos.CanBeOpened && openingInfos.UserStatus == ApplicationStatus.Subcontractor)
                    return true;
            }

            var licenses = await Licenses.LicensesHelper.GetApplicationModuleLicensesAsync(module);
            // A null list or null entries count as invalid. One licence that is valid for the site
            // id is enough. IsEnabledAsync leaves acceptBackOfficeLicences at false.
            return licenses?.Any(license => license?.IsValid(site.Id, acceptBackOfficeLicences) ?? false) ?? false;
		}

		public static async Task<bool> IsEnabledByProfilesAsync(this ApplicationModule module, Site.SiteModel site, ModuleContext moduleContext = null)
		{
            return await SkeletonImpl.Users.PermissionsController.CanAccessModuleAsync(site, module, moduleContext);
		}

        public static async Task<bool> IsActivatedAsync(this ApplicationModule module)
        {
			var isAvailableForCulture = module.IsAvailableForCulture(new System.Globalization.CultureInfo(SDK.Loc.Translator.Language));
			var modSettings = ((await ApplicationModules.GetInstanceAsync()).GetSettings(module));
			// A module with no stored settings, such as GED, counts as enabled. The module must
			// also be available for the culture.
			var isEnabled = modSettings == null || modSettings.State == ModuleState.Enabled;
			return isAvailableForCulture && isEnabled;
		}
    }

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [ReferentielTable]
    public class ApplicationModules : DocumentBase
    {
        #region Id / database management
        /// <summary>
        /// The Id getter always returns this value and the setter discards input, so every instance
        /// maps to the same primary key and a single row.
        /// </summary>
        public static readonly string ApplicationModulesId = "ApplicationModules";
        #endregion

        #region Module state serialization
        /// <summary>
        /// Only this blob reaches the SQLite column; it is kept out of the JSON form.
        /// </summary>
        [JsonIgnore] [Column("ModuleStatesBlob")]
        public string ModuleStatesBlob { get; set; }

        /// <summary>
        /// Holds the JSON-serialized form and is excluded from the table columns; BeforeSaving and
        /// Initialize move it to and from the blob.
        /// </summary>
        [JsonProperty("ModuleStates"), Ignore]
        protected HashSet<ModuleSettings> _moduleStates { get; set; }//Used for serialization.

        /// <summary>
        /// Filtered view over the stored set that hides entries for modules outside this app.
        /// </summary>
        [JsonIgnore, Ignore]
        public IEnumerable<ModuleSettings> ModuleStates => _moduleStates.Where(m => m.Module.IsBatMobileModule());

        [PrimaryKey]
        public override string Id
        {
            get { return ApplicationModulesId; }
            set { }
        }

	    #endregion

	    /// <summary>
	    /// Shared by Instance and GetInstanceAsync, so concurrent fetch-or-create calls don't each
	    /// build a document. It is held only while the instance is being obtained.
	    /// </summary>
	    private static readonly AsyncLock _mutex = new AsyncLock(); //ApplicationModules access mutex, static, to only have one instance

		/// <summary>
		/// Leaves _moduleStates null; OnDeserialized or Initialize fills it in.
		/// </summary>
		public ApplicationModules() // for json deserialization
        {
        }

        /// <summary>
        /// The setter ignores the id, so the document keeps its fixed Id; the default settings are
        /// seeded here.
        /// </summary>
        public ApplicationModules(string id)
        {
            Id = id;
            _moduleStates = new HashSet<ModuleSettings>();
            UpdateModules();
        }

        /// <summary>
        /// Runs after Newtonsoft.Json deserialization so that modules absent from the stored JSON
        /// get default settings.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            UpdateModules();
        }

        /// <summary>
        /// Adds defaults only for modules that have no entry and leaves existing entries untouched.
        /// For example, stored {OPR} gains OBVOBEX, GDC, Audit and CR, and OPR keeps its state. GED
        /// is not in this list.
        /// </summary>
        protected void UpdateModules()
        {
	        IEnumerable<ApplicationModule> availableModules = new List<ApplicationModule> {
		            ApplicationModule.OPR,
		            ApplicationModule.OBVOBEX,
		            ApplicationModule.GDC,
	                ApplicationModule.Audit,
					ApplicationModule.CR};

            if (_moduleStates == null)
                _moduleStates = new HashSet<ModuleSettings>();

            // The All check matches by module, so the set never gets a second entry for the same
            // module from here.
            foreach (var module in availableModules.Where(module => _moduleStates.All(m => m.Module != module)))
	            _moduleStates.Add(new ModuleSettings(module));
        }

        /// <summary>
        /// Returns null when the module has no entry, which IsActivatedAsync treats as enabled.
        /// </summary>
        public ModuleSettings GetSettings(ApplicationModule module)
        {
            return _moduleStates.FirstOrDefault(settings => settings.Module == module);
        }

        /// <summary>
        /// The old entry for the module is removed before Add because HashSet.Add leaves an
        /// existing equal element in place and would keep the old settings.
        /// </summary>
        public void SetSettings(ModuleSettings settings)
        {
            if (_moduleStates.Contains(settings))
                _moduleStates.Remove(GetSettings(settings.Module));
            _moduleStates.Add(settings);
        }

        /// <summary>
        /// Only adds missing defaults; states already stored are not changed.
        /// </summary>
        public void Reset()
        {
            UpdateModules();
        }

        #region Override methods

        /// <summary>
        /// The base runs first, then the blob is refreshed so the saved row reflects the current
        /// set.
        /// </summary>
        public async override Task BeforeSaving(ISerializer serializer)
        {
            await base.BeforeSaving(serializer).NoSync();
            ModuleStatesBlob = await serializer.SerializeAsync(_moduleStates).NoSync();
        }

        public async override Task Initialize(ISerializer serializer)
        {
            await base.Initialize(serializer).NoSync();
            // A null result becomes an empty set, and UpdateModules then adds all the defaults.
            _moduleStates = await serializer.DeserializeFromInternalObjectAsync<HashSet<ModuleSettings>>(ModuleStatesBlob).NoSync() ?? new HashSet<ModuleSettings>();
            UpdateModules();
        }

        #endregion


		/** getInstance
		get the applicationModules instance
		*/
		public static ApplicationModules Instance
		{
			// Blocks the calling thread on the lock; GetInstanceAsync waits on the same lock
			// asynchronously.
			get
			{
				using (_mutex.Lock()) {
					return LazySerialization.GetOrCreate<ApplicationModules>(ApplicationModulesId);
				}
			}						
		}

	    public static async Task<ApplicationModules> GetInstanceAsync() {
		    using (await _mutex.LockAsync()) {
			    return await LazySerialization.GetOrCreateAsync<ApplicationModules>(ApplicationModulesId).NoSync();
			}
	    }
	}
}
