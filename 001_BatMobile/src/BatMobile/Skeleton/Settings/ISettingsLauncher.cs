/*
 * Settings contract: a reflection helper, an async post-purge refresh and a synchronous open
 * check.
 */
using BatMobile.SDK.Utils;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Settings
{
    public interface ISettingsLauncher
    {
        IReflectionHelper GetReflectionHelper();

        Task RefreshAfterPurge();

        bool CanOpenSettings();
    }
}
