/*
 * Builds the navigation UI for a section's parts and moves between the pages that show them. Part
 * models come from the injected delegate, and the tile factory turns them into tile view models.
 * Those tiles are either returned as a flat grid list or arranged depth-first into a tree of
 * branches and leaves. Search results are rebuilt into a new tree, where each match sits under
 * copies of its ancestor branches.
 */
using BatMobile.ResourceNavigation.Navigators;
using BatMobile.SDK.Search;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Decoupage.View;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BatMobile.Site.Decoupage
{
    public class SectionNavigationHelper
    {
        /// <summary>
        /// Resolves each part model into its tile; a null result means the part gets no tile.
        /// </summary>
        private IDecoupageResolver<DecoupageBaseTileViewModel> _tileFactory;
        /// <summary>
        /// Returns the child parts of the given section; a null section asks for the top level.
        /// </summary>
        private Func<CancellationToken, SectionBaseModel, Task<IEnumerable<PartBaseModel>>> _getSectionsDelegate;
        private SectionBaseModel _section;

        public SectionNavigationHelper(SectionBaseModel section, IDecoupageResolver<DecoupageBaseTileViewModel> tileFactory, Func<CancellationToken, SectionBaseModel, Task<IEnumerable<PartBaseModel>>> getSectionsDelegate)
        {
            _section = section;
            _tileFactory = tileFactory;
            _getSectionsDelegate = getSectionsDelegate;
        }

        private IEnumerable<DecoupageBaseTileViewModel> ModelToViewModel(IEnumerable<PartBaseModel> models)
        {
            // Tiles that resolve to null are dropped, so the result can be shorter than the input.
            return new List<DecoupageBaseTileViewModel>(models.Select(project => project.Resolve<DecoupageBaseTileViewModel>(_tileFactory)).Where(item => item != null).ToList());
        }

        /// <summary>
        /// Walks path one tile at a time from the root, reusing a child branch whose Data matches
        /// by == or adding a new open one, then adds node at the end of the path.
        /// </summary>
        private void CreatePathToNode(ITree<DecoupageBaseTileViewModel> from, List<DecoupageBaseTileViewModel> path, INode<DecoupageBaseTileViewModel> node)
        {
            if (path.Count == 0)
            {
                // A branch node is skipped when a branch with the same data already exists there,
                // for example one made earlier as an ancestor of another match; leaves are always
                // added.
                if (!(node is ITree<DecoupageBaseTileViewModel>) || !from.OfType<Tree<DecoupageBaseTileViewModel>>().Any(n => n.Data == node.Data))
                {
                    from.Add(node);
                }
            }
            else
            {
                var dataToAdd = path.First();
                var subNode = from.OfType<Tree<DecoupageBaseTileViewModel>>().FirstOrDefault(n => n.Data == dataToAdd);
                if (subNode == null)
                {
                    // create
                    var newBranch = new Tree<DecoupageBaseTileViewModel>(dataToAdd) { IsOpen = true };
                    from.Add(newBranch);
                    from = newBranch;
                }
                else
                {
                    from = subNode;
                }
                CreatePathToNode(from, path.Skip(1).ToList(), node);
            }
        }

        public async Task<List<DecoupageBaseTileViewModel>> BuildGridNavigationAsync(CancellationToken ct)
        {
            List<DecoupageBaseTileViewModel> tiles = new List<DecoupageBaseTileViewModel>();
            // The list is filled on a thread-pool task and is only returned once that task is
            // awaited.
            await Task.Run(async () =>
            {

                var sections = await _getSectionsDelegate(ct, null);


                foreach (var tile in ModelToViewModel(sections))
                {
                    tile.SetCancellationToken(ct);
                    tiles.Add(tile);
                }
            });
            return tiles;
        }

        public async Task BuildTreeNavigationRecursivelyAsync(SectionBaseModel part, Tree<DecoupageBaseTileViewModel> tree, CancellationToken ct)
        {
            List<DecoupageBaseTileViewModel> tiles = new List<DecoupageBaseTileViewModel>();
            // One delegate call is made for each section, so a deep tree means many sequential
            // awaits.
            var sections = await _getSectionsDelegate(ct, part).NoSync();

            foreach (var tile in ModelToViewModel(sections))
            {
                tile.SetCancellationToken(ct);
                tiles.Add(tile);
            }
            foreach (var tile in tiles)
            {
                // Sections become closed branches that are filled fully before they are attached;
                // any other part becomes a leaf.
                if (tile.Model is SectionBaseModel section)
                {
                    //creating new branch
                    var newBranch = new Tree<DecoupageBaseTileViewModel>(tile) { IsOpen = false };
                    // call this method recursively
                    await BuildTreeNavigationRecursivelyAsync(section, newBranch, ct).NoSync();

                    //attach the branch to current tree
                    tree.Add(newBranch);

                }
                else
                {
                    //adding a leaf to current tree
                    tree.Add(new Leaf<DecoupageBaseTileViewModel>(tile));
                }
            }
        }

        public async Task JumpBackToSectionAsync(string sectionId)
        {
            // A loading page is pushed first and popped at the end, so the pages popped in between
            // sit underneath it.
            await AppViewModel.Instance.NavigateAsync(new HardLoadingFakePage(), true);
            // The loop stops at the section with a matching Id, or at the first page whose context
            // is not a section view model.
            while (AppViewModel.Instance.GetCurrentRealPage()?.BindingContext is SectionViewModelBase pageVM && pageVM.Model.Id != sectionId)
            {
                await pageVM.NavigateBackAsync();
            }
            await AppViewModel.Instance.Nav.Navigation.PopAsync();
        }

        public async Task JumpToPartAsync(DecoupageBaseTileViewModel tileVM, bool isRootTile)
        {
            // Plan tiles and root tiles open directly; any other tile is reached by navigating
            // from the section root to the part's Id.
            if (tileVM is PlanTileVM || isRootTile)
            {
                await tileVM.OpenAsync();
            }
            else
            {
                PartNavigator pn = new PartNavigator(_section.IdRoot ,tileVM.Model.Id);
                await pn.NavigateThroughPartsWithLoaderAsync();
            }
        }

        public Tree<DecoupageBaseTileViewModel> FilterTreeNodes(string searchWord, IEnumerable<INode<DecoupageBaseTileViewModel>> nodes, Func<DecoupageBaseTileViewModel, string> partToString)
        {
            Tree<DecoupageBaseTileViewModel> newTree = new Tree<DecoupageBaseTileViewModel>();
            // Matches are sorted by TypeOrder and then Title, which sets the order in which they
            // are inserted into the new tree.
            var matchingTiles = SearchService.FilterList(searchWord, nodes.Select(node => node.Data).ToList(), partToString).OrderBy(s => s.TypeOrder).ThenBy(s => s.Title).ToList();

            foreach (var matchingTile in matchingTiles)
            {
                var matchNode = nodes.FirstOrDefault(node =>
                {
                    return node.Data == matchingTile;
                });
                if (matchNode != null)
                {
                    
                    // Ancestors are reversed so the outermost comes first, and the first is
                    // dropped. For example, with the chain Root > A > B above a leaf, the path
                    // becomes [A, B].
                    var path = matchNode.GetParents().Reverse().Skip(1).OfType<ITree<DecoupageBaseTileViewModel>>().Select(tree => tree.Data).ToList();

                    if (matchNode is Tree<DecoupageBaseTileViewModel>)
                    {
                        // A matched branch is copied as an empty open tree, so its children show
                        // only if they match themselves.
                        CreatePathToNode(newTree, path, new Tree<DecoupageBaseTileViewModel>(matchNode.Data) { IsOpen = true });
                    }
                    else
                    {
                        CreatePathToNode(newTree, path, new Leaf<DecoupageBaseTileViewModel>(matchNode.Data));
                    }
                }
            }

            return newTree;
        }
    }
}
