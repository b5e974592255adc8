/*
 * Holds the state behind a site-group tile: its title is the group's name, its description is
 * empty, and its photo is the group's attachment, with a fixed default image.
 * ComputeSynchronizationStateAsync reads the local sync state of each site under the group off the
 * calling thread. It then merges their push and pull flags into one value and stores it on the
 * SynchronizationStateVM that the constructor creates.
 */
using BatMobile.Site;
using BatMobile.Site.Flags;
using BatMobile.SDK.Controls.Tile;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Utils;
using BatMobile.Structure.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Structure.View
{
    public class SiteGroupTileViewModel : PhotoTileViewModelBase, ISiteGroupViewModel
    {
        #region Properties

        /// <summary>
        /// The base class holds the document, and the constructor always passes a SiteGroup, so
        /// this cast is non-null for Title and GetPieceJointe.
        /// </summary>
        public SiteGroup SiteGroup => _iIllustratedDoc as SiteGroup;

        public override string DefaultPhoto => "vignette_chantier.png";

        public override string Title => SiteGroup.Name;

        public override string Description => string.Empty;

        public AncestorSynchronizationStateViewModel SynchronizationStateVM { get; set; }

        #endregion

        #region Constructors

        public SiteGroupTileViewModel(SiteGroup siteGroup) : base(siteGroup)
        {
            SynchronizationStateVM = new AncestorSynchronizationStateViewModel();
        }

        #endregion

        #region Methods

        protected override PieceJointe GetPieceJointe() => SiteGroup.Photo;

        public async Task ComputeSynchronizationStateAsync(SitesStructureManager structureManager)
        {
            // Only SiteModel children count; children of any other type are dropped before states
            // are read.
            List<SiteModel> sites = structureManager.GetAllChildren(SiteGroup.Id).OfType<SiteModel>().ToList();
            List<LocalAncestorSynchronizationState> childrenStates = new List<LocalAncestorSynchronizationState>();

            await Task.Run(async () =>
            {
                await sites.ForEachAsync(async site =>
                {
                    childrenStates.Add(await LocalAncestorSynchronizationStateHelper.GetStateAsync(site.Id));
                });
            });

            AncestorSynchronizationState synchState = AncestorSynchronizationState.UpToDate;
            // Missing states or missing AncestorState values are skipped, so a site with no local
            // record leaves the result unchanged.
            foreach (AncestorSynchronizationState? childState in childrenStates.Select(cs => cs?.AncestorState).ToList())
            {
                if (childState != null)
                {
                    // Example: children ToBePushed and ToBePulled|ToBePushed give
                    // UpToDate|ToBePushed|ToBePulled; other child flags are ignored, and no sites
                    // leaves UpToDate.
                    if (childState.Value.HasFlag(AncestorSynchronizationState.ToBePushed) && !synchState.HasFlag(AncestorSynchronizationState.ToBePushed))
                    {
                        synchState |= AncestorSynchronizationState.ToBePushed;
                    }
                    if (childState.Value.HasFlag(AncestorSynchronizationState.ToBePulled) && !synchState.HasFlag(AncestorSynchronizationState.ToBePulled))
                    {
                        synchState |= AncestorSynchronizationState.ToBePulled;
                    }
                }
            }

            SynchronizationStateVM.SynchronizationState = synchState;
        }

        #endregion
    }
}
