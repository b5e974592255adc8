/*
 * Shows, stacks and closes Rg.Plugins.Popup pages through the app's shared navigation object, and
 * passes plain messages on to the application messenger. ShowPopupAsync closes every open popup
 * before pushing the new one, while PushPopupAsync puts it on top of the open ones. Both push
 * through TryPushPopupAsync, which retries a push that throws NullReferenceException. Instance
 * holds one shared, lazily created instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Skeleton;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.SDK.Services;
using Rg.Plugins.Popup.Pages;

namespace BatMobile.Services
{
    public class DisplayPopupService : IDisplayPopupService, BatMobile.SDK.Controls.PhotoGallery.IDisplayPopupService
    {
        /// <summary>
        /// Total push attempts: the first two catch NullReferenceException, and the third is
        /// unguarded, so its exception reaches the caller.
        /// </summary>
        private const int _maxOpenPopupTries = 3;
        private async Task TryPushPopupAsync(PopupPage popup, int tries = 1)
        {
            if (tries < _maxOpenPopupTries)
            {
                try
                {
                    await AppViewModel.Instance.Nav.Navigation.PushPopupAsync(popup, true);
                }
                catch (NullReferenceException)
                {
                    // Waits 200 ms between attempts, e.g. tries 1 fails, waits, then retries with
                    // tries 2, and tries 3 takes the unguarded branch.
                    await Task.Delay(200);
                    await TryPushPopupAsync(popup, tries + 1);
                }
            }
            else
            {
                await AppViewModel.Instance.Nav.Navigation.PushPopupAsync(popup, true);
            }
        }

        public async Task ShowPopupAsync(PopupPage popup)
        {
            if (popup != null)
            {
                await CloseAllPopupAsync();

                await TryPushPopupAsync(popup);
            }
        }

        public async Task PushPopupAsync(PopupPage popup)
        {
            if (popup != null)
            {
                await TryPushPopupAsync(popup);
            }
        }

        public async Task ClosePopupAsync(PopupPage popup)
        {
            if (popup != null)
            {
                
                // Only IndexOutOfRangeException from removal is swallowed; any other exception
                // still propagates.
                try
                {
                    await AppViewModel.Instance.Nav.Navigation.RemovePopupPageAsync(popup, true);
                }
                catch (IndexOutOfRangeException)
                {
                }
            }
        }

        public async Task CloseAllPopupAsync()
        {
            // Checks the stack first, so nothing is popped when no popup is open.
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                await AppViewModel.Instance.Nav.Navigation.PopAllPopupAsync(true);
            }
        }

        public async Task CloseTopPopupAsync()
        {
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                await AppViewModel.Instance.Nav.Navigation.PopPopupAsync(true);
            }
        }

        /// <summary>
        /// Returns the first page of type T in the stack's enumeration order, or null if none
        /// matches; the result is typed as PopupPage, not T.
        /// </summary>
        public PopupPage GetLastPopupOfType<T>() where T : PopupPage => PopupNavigation.Instance.PopupStack.FirstOrDefault(page => page is T);

        public async Task MessageAsync(string title, string msg, string closeButton)
        {
            await ApplicationServices.Messager.MessageAsync(title, msg, closeButton);
        }


        #region implementing singleton

        private static volatile DisplayPopupService _instance;

        public static DisplayPopupService Instance
        {
            get
            {
                // Double-checked locking: the volatile field and the second null check inside the
                // lock let only one instance be created when threads race.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DisplayPopupService();
                        }
                    }
                }

                return _instance;
            }
        }
        #endregion
        /// <summary>
        /// Lock taken only on first creation of the instance.
        /// </summary>
        private static object _instanceLock = new object();
    }

}
