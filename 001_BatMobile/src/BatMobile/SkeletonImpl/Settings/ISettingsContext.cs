using System.Threading.Tasks;

namespace BatMobile.SkeletonImpl.Settings
{
    /// <summary>
    /// Page that hosts a <see cref="SettingsManager"/>: it says whether the settings may be opened and refreshes after a purge.
    /// </summary>
    public interface ISettingsContext
    {
        bool CanOpenSettings();

        Task RefreshAfterPurgeAsync();
    }
}
