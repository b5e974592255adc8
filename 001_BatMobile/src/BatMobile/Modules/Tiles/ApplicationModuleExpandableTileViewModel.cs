/*
 * Tile that lists openable sub-modules and carries an IsExpanded flag that raises change
 * notifications. Unlike the plain tile, it has no OpenCommand.
 */
using BatMobile.Site;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BatMobile.Modules.Tiles
{
    public class ApplicationModuleExpandableTileViewModel : ApplicationModuleTileViewModelBase
    {
        public ObservableCollection<OpenableSousModuleViewModel> SousModules { get; protected set; }

        /// <summary>
        /// Public static value of 4, not read anywhere in this class.
        /// </summary>
        public static readonly int CountLimit = 4;

        private bool _isExpanded;

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public ApplicationModuleExpandableTileViewModel(ModuleSettings model, SiteModel site, IEnumerable<OpenableSousModuleViewModel> sousModules)
            : base(model, site)
        {
            // Copies the given sequence into a new observable collection, so a null sequence
            // throws here.
            SousModules = new ObservableCollection<OpenableSousModuleViewModel>(sousModules);
        }
    }
}
