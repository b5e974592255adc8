/*
 * Builds a navigation tree of tile view models from the site structure held by a
 * SitesStructureManager. The recursive builder asks the manager for a group's children. It turns
 * accessible subgroups and all sites into view models through caller-supplied factories and orders
 * them. Each subgroup's own contents are nested under a closed branch. InitializeAsync passes its
 * flag on to the manager's initialization.
 */
using BatMobile.SDK.Controls.Tile;
using BatMobile.Site;
using BatMobile.Structure.Models;
using BatMobile.Structure.View;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Skeleton.Save;
using BatMobile.Structure.Models.Affectations;
using BatMobile.SDK.Controls.TabbedView;
using BatMobile.Utils;

namespace BatMobile.Sites
{
    public class SitesTreeHelper
    {
        public SitesStructureManager SitesStructureManager { get; set; }

        public SitesTreeHelper(SitesStructureManager manager)
        {
            SitesStructureManager = manager;
        }

        /// <summary>
        /// Groups come before sites, each set sorted by Title; for example, children Site B, Group
        /// Z, Site A, Group C end up as C, Z, A, B.
        /// </summary>
        public async Task BuildTreeNavigationRecursivelyAsync<T1, T2>(SiteGroup siteGroup, Tree<TileViewModel> tree, Func<SiteGroup, Task<T1>> createNewSiteGroupVMAsync, Func<SiteModel, Task<T2>> createNewSiteVMAsync, CancellationToken ct = default)
            where T1 : TileViewModel, ISiteGroupViewModel
            where T2 : TileViewModel
        {
            var tiles = new List<TileViewModel>();

            var siteGroupItems = SitesStructureManager.GetChildren(siteGroup.Id);

            var siteItemVMs = new List<TileViewModel>();
            var siteGroupItemVMs = new List<TileViewModel>();
            foreach (var item in siteGroupItems)
            {
                if (item is SiteGroup sg)
                {
                    // A subgroup the manager refuses is skipped together with its whole subtree,
                    // while sites get no access check here.
                    if (await SitesStructureManager.CanAccessAsync(sg).NoSync())
                    {
                        siteGroupItemVMs.Add(await createNewSiteGroupVMAsync(sg));
                    }
                }
                else if (item is SiteModel s)
                {
                    siteItemVMs.Add(await createNewSiteVMAsync(s));
                }
            }

            // A factory may return null to drop an item, and nulls are filtered out before sorting
            // so Title is never read on them.
            var sortedElements = siteGroupItemVMs.Where(vm => vm != null)
                .OrderBy(sg => sg.Title)
                .Concat(siteItemVMs.Where(vm => vm != null)
                                   .OrderBy(s => s.Title))
                .ToList();

            tiles.AddRange(sortedElements);

            foreach (var tile in tiles)
            {

                if (tile is T1 groupTile)
                {
                    // New branches start collapsed.
                    var newBranch = new Tree<TileViewModel>(tile) 
                    {IsOpen = false };
                    // The branch is filled completely, depth-first, before it is attached to the
                    // parent tree.
                    await BuildTreeNavigationRecursivelyAsync(groupTile.SiteGroup, newBranch, createNewSiteGroupVMAsync, createNewSiteVMAsync, ct).NoSync();
                    tree.Add(newBranch);
                }
                else
                {
                    // Any tile not of the group type T1, including every site tile, becomes a leaf
                    // with no children.
                    tree.Add(new Leaf<TileViewModel>(tile));
                }
            }
        }

        public async Task InitializeAsync(bool availableItemsOnly = true)
        {
            // availableItemsOnly defaults to true and is passed through unchanged.
            await SitesStructureManager.InitializeAsync(availableItemsOnly).NoSync();
        }
    }
}
