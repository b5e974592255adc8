using System;
using System.Threading.Tasks;
using BatMobile.Skeleton.Settings;
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SkeletonImpl.Settings
{
    /// <summary>
    /// Allow launch fast settings for user.
    /// </summary>
    public class SettingsManager : ISettingsLauncher
    {
        /// <summary>
        /// Settings context.
        /// </summary>
        private ISettingsContext _settingsContext;

        /// <summary>
        /// Open settings command.
        /// </summary>
        public MutexAsyncCommand OpenSettingsCommand { get; set; }

        /// <summary>
        /// Settings manager.
        /// </summary>
        /// <param name="settingsContext">Settings context.</param>
        public SettingsManager(ISettingsContext settingsContext)
        {
            // The null check runs before anything is stored, so every later call can use the
            // context without checking it again.
            if(settingsContext == null)
            {
                // The single string argument becomes the parameter name, not the message, because
                // of the ArgumentNullException overload used here.
                throw new ArgumentNullException("Settings context must be not null.");
            }

            _settingsContext = settingsContext;

            // The command keeps the same guard as OpenSettingsAsync, which checks it a second time
            // before navigating.
            OpenSettingsCommand = new MutexAsyncCommand(OpenSettingsAsync, CanOpenSettings);
        }

        /// <summary>
        /// Check if settings can be open.
        /// </summary>
        /// <returns>True if can be open else false.</returns>
        public bool CanOpenSettings()
        {
            return _settingsContext.CanOpenSettings();
        }

        /// <summary>
        /// Recover the reflection helper.
        /// </summary>
        public IReflectionHelper GetReflectionHelper()
        {
            return AppViewModel.Instance.GetReflectionHelper();
        }

        /// <summary>
        /// Refresh application after the databases purge.
        /// </summary>
        public async Task RefreshAfterPurge()
        {
            await _settingsContext.RefreshAfterPurgeAsync();
        }

        /// <summary>
        /// Open settings page.
        /// </summary>
        public async Task OpenSettingsAsync()
        {
            // The guard is repeated because the method is public and can be called without going
            // through the command's can-execute check.
            if (CanOpenSettings())
            {
                await AppViewModel.Instance.NavigateAsync(new SettingsPage(AppViewModel.Instance.GetSettingsViewModel(this)));
            }
        }
    }
}
