/*
 * Builds one reminder item per company key from reserves grouped by company, publishes the items
 * in alphabetical key order, then starts every item's reminder send. LoadAsync makes sure the
 * temporary directory exists before any send starts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;
using BatMobile.Site.Reserve.Base;
using BatMobile.Skeleton.Save;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
#pragma warning disable CS4014

namespace BatMobile.Site.Reserve.Relance
{
    public class RelanceMultipleViewModel : ObservableObject
    {
        #region Private fields

        private readonly Dictionary<string, List<ReserveModelBase>> _reserves;

        #endregion

        #region Public properties

        public ObservableCollectionExtended<RelanceMultipleItemViewModel> RelanceItems { get; set; }

        #endregion

        #region Constructor
        public RelanceMultipleViewModel(IDictionary<string, List<ReserveModelBase>> reservesByEntreprises)
        {
            // The dictionary is copied, so later key changes by the caller do not affect it, but
            // the reserve lists themselves stay shared.
            _reserves = new Dictionary<string, List<ReserveModelBase>>(reservesByEntreprises);
            RelanceItems = new ObservableCollectionExtended<RelanceMultipleItemViewModel>();
        }

        #endregion //Constructor

        #region Public Methods

        public async Task LoadAsync()
        {
            List<RelanceMultipleItemViewModel> items = _reserves.Keys.OrderBy(r => r)
                .Select(ent => new RelanceMultipleItemViewModel(ent, _reserves[ent]))
                .ToList();

            RelanceItems.AddRange(items);

            await IOHelper.CreateDirectoryStructureIfNeeded(PathFactoryBase.TempDirectory);

            // ToList forces Select to run, which starts every send; the tasks are not awaited, so
            // LoadAsync returns while sends are still running.
            items.Select(r => r.SendRelanceAsync()).ToList();
        }
        #endregion
    }
}
