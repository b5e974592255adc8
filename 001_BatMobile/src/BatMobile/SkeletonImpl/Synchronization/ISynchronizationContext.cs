using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Site;

namespace BatMobile.SkeletonImpl.Synchronization
{
    /// <summary>
    /// Page that hosts a <see cref="SynchronizationManager"/>: it says whether it can synchronize, refreshes
    /// when a synchronization starts or ends and reloads after it.
    /// </summary>
    public interface ISynchronizationContext
    {
        bool CanSynchronize();

        void RefreshAfterSynchronizationRunningChanged();

        Task GlobalReloadAsync();
    }

    /// <summary>
    /// Context of one site, synchronized alone.
    /// </summary>
    public interface ISingleSynchronizationContext : ISynchronizationContext
    {
        SiteModel GetContextSite();
    }

    /// <summary>
    /// Context of several items, whose ids are proposed first for synchronization.
    /// </summary>
    public interface IMultipleSynchronizationContext : ISynchronizationContext
    {
        IEnumerable<string> GetContextualItemIds();
    }
}
