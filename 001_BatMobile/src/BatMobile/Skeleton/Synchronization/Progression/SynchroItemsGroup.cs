using System.Collections.Generic;

namespace BatMobile.Skeleton.Synchronization.Progression
{
    /// <summary>
    /// Base class for a group of the collection view aiming to show the items synchronization.
    /// </summary>
    /// <typeparam name="T">Type of the items.</typeparam>
    public abstract class SynchroItemsGroup<T> : List<T> where T : SynchroItemProgressionViewModel
    {
        /// <summary>
        /// Shown as the group header; the group itself is the list of rows under it.
        /// </summary>
        public string Title { get; protected set; }

        protected SynchroItemsGroup(string title)
        {
            Title = title;
        }

        /// <summary>
        /// The group keeps its own list, so later changes to the source sequence do not show here.
        /// </summary>
        protected SynchroItemsGroup(IEnumerable<T> list, string title) : base(list)
        {
            Title = title;
        }
    }

    /// <summary>
    /// Group of the collection view aiming to show the synchronization of <see cref="SynchroItemProgressionViewModel"/>.
    /// </summary>
    public class SynchroGlobalItemsGroup : SynchroItemsGroup<SynchroItemProgressionViewModel>
    {
        /// <summary>
        /// Starts empty; rows are added afterwards through the list methods.
        /// </summary>
        public SynchroGlobalItemsGroup(string title) : base(title)
        {
        }

        public SynchroGlobalItemsGroup(IEnumerable<SynchroItemProgressionViewModel> list, string title) : base(list, title)
        {
        }
    }

    /// <summary>
    /// Group of the collection view aiming to show the synchronization of <see cref="SiteSynchroProgressionViewModel"/>.
    /// </summary>
    public class SynchroSiteItemsGroup : SynchroItemsGroup<SiteSynchroProgressionViewModel>
    {
        public SynchroSiteItemsGroup(string title) : base(title)
        {
        }

        public SynchroSiteItemsGroup(IEnumerable<SiteSynchroProgressionViewModel> list, string title) : base(list, title)
        {
        }
    }

}
