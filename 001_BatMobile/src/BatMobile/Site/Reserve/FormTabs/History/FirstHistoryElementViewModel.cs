/*
 * Builds the history entry for a defect's creation, with a title naming the module the defect was
 * created in. The constructor shows "..." as the module name. LoadVMAsync runs the base loading
 * first, then looks up the module by the id in the module history element. The title is rebuilt
 * whenever CreationModule changes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using BatMobile.Database.Accessors;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.History;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Wording;

namespace BatMobile.Site.Reserve.FormTabs.History
{
    public class FirstHistoryElementViewModel : StateHistoryElementViewModel
    {
        #region Private attributes

        /// <summary>
        /// Display name of the creation module, wrapped in double quotes once it is resolved. It
        /// starts as "..." from the constructor.
        /// </summary>
        private string                          _creationModule;

        protected SiteModel                     _chantier;
        protected ModuleHistoryElement          _moduleHistoryElement;

        #endregion


        #region Properties

        public override string                  Intitule
        {
            get
            {
                // The returned title has a space added on each side of the formatted text.
                return " " + string.Format(Wording.Skeleton.creationDefectHistory, CreationModule) + " ";
            }
        }
        public string                           CreationModule
        {
            get
            {
                return _creationModule;
            }
            set
            {
                _creationModule = value;

                OnPropertyChanged("CreationModule");
                // Intitule is built from CreationModule, so a change of module name raises both
                // notifications.
                OnPropertyChanged("Intitule");
            }
        }

        #endregion



        public FirstHistoryElementViewModel(StateHistoryElement firstStateHistoryElement, ModuleHistoryElement moduleHistoryElement, SiteModel chantier, ReserveModelBase previousReserve, Func<ReserveModelBase, Task> openReserveAction)
            : base(firstStateHistoryElement, previousReserve, openReserveAction)
        {
            _chantier                           = chantier;
            _moduleHistoryElement               = moduleHistoryElement;
            // This placeholder stays visible until LoadVMAsync resolves the real module name.
            CreationModule                      = "...";
        }



        public override async Task              LoadVMAsync()
        {
            await base.LoadVMAsync();

            string                              intitule                = string.Format(Business.historyCreation, StateName);

            // If the module history element is not valid, CreationModule keeps its "..."
            // placeholder.
            if (_moduleHistoryElement.IsValid())
            {
                ReserveModule                   gdcModule               = ReserveModules.ReserveModules.GdcModule;
                ReserveModule                   obvobexModule               = ReserveModules.ReserveModules.ObvobexModule;
                ReserveModule                   oprModule               = ReserveModules.ReserveModules.OprModule;

                // The site's modules are merged with the three built-in modules, so an id naming
                // one of those still resolves. The id match is an exact, case-sensitive
                // comparison, and FirstOrDefault yields null when no module matches.
                ReserveModule                   newModule               = (await ReservesAccessor.GetReserveModulesByChantierAsync(_chantier.Id)).Union(new[] { gdcModule, obvobexModule, oprModule }).FirstOrDefault(m => string.Equals(m.Id, _moduleHistoryElement.NewModuleId));

                // A null match, for example a module no longer in the list, shows the
                // deleted-module wording instead of a name. Either way the text is wrapped in
                // double quotes.
                CreationModule                  = "\"" + (newModule != null ? newModule.GetName() : Business.deletedModule) + "\"";
            }
        }
    }
}
