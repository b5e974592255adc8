/*
 * Tile for one site in the pre-synchronization list, titled with the site's name. InitializeAsync
 * must be awaited after construction to load the site's locally stored ancestor state.
 */
using System.Threading.Tasks;
using BatMobile.SDK.Controls.Tile;
using BatMobile.Site;
using BatMobile.Site.Flags;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Synchronization.PreSynchronization
{
    public class PreSynchroSiteViewModel : PreSynchroItemViewModelBase
    {
        public SiteModel Site { get; }

        public override string Title => Site.SiteInfos.Name;

        public PreSynchroSiteViewModel(SiteModel site, SynchronizationState state) : base(state)
        {
            Site = site;
        }

        public async Task InitializeAsync()
        {
            var lState = await LocalAncestorSynchronizationStateHelper.GetStateAsync(Site.Id);
            // If the helper returns no stored record for this site id, the ancestor state falls
            // back to New.
            SynchronizationStateVM.SynchronizationState = lState?.AncestorState ?? AncestorSynchronizationState.New;
        }
    }
}
