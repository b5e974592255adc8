/*
 * Tile for a site group in the pre-synchronization list. It wraps the SiteGroup with its
 * synchronization state and titles the tile with the group's name, and it also serves as an
 * ISiteGroupViewModel.
 */
using BatMobile.Site;
using BatMobile.SDK.Controls.Tile;
using BatMobile.Structure.Models;
using BatMobile.Site.Flags;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Synchronization.PreSynchronization
{
    public class PreSynchroSiteGroupViewModel : PreSynchroItemViewModelBase, BatMobile.Structure.View.ISiteGroupViewModel
    {
        public SiteGroup SiteGroup { get; }

        public override string Title => SiteGroup.Name;

        public PreSynchroSiteGroupViewModel(SiteGroup siteGroup, SynchronizationState state) : base(state)
        {
            SiteGroup = siteGroup;
        }
    }
}
