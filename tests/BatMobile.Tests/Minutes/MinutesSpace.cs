using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Skeleton;
using BatMobile.Services.Messager;
using BatMobile.Site;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Users;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace BatMobile.Tests.Minutes
{
    /// <summary>Signs out after each test: the app goes back to its sign-in page, as the other tests find it.</summary>
    public abstract class MinutesTestsBase : IDisposable
    {
        public void Dispose() => AppTestHost.Run(async () =>
        {
            if (ApplicationServices.Session == null)
                return;
            await AppViewModel.Instance.Logout();
            await AppTestHost.Until(() => AppViewModel.Instance.Nav.CurrentPage is AuthenticationPage);
        });
    }

    /// <summary>
    /// Signs a new user into a space of their own the app's offline way (a site of that space stored as a sync
    /// leaves it), and waits on the sites page.
    /// </summary>
    internal static class MinutesSpace
    {
        public static async Task<SiteModel> SignInAsync(ApplicationStatus status = ApplicationStatus.Administrator)
        {
            var space = new SpaceDto { Id = Guid.NewGuid().ToString("N"), SourceId = Guid.NewGuid().ToString("N") };
            var user = new UserDto { Id = Guid.NewGuid().ToString("N"), Username = "user", UserKey = "user", TypeBySpace = new Dictionary<string, ApplicationStatus> { [space.SourceId] = status } };
            SiteModel site = null;
            await AppTestHost.SignInAsync(user, space, () => (site = new SiteModel(SiteModel.Prefix + Guid.NewGuid().ToString("N"))).SaveForImport());
            return site;
        }

        /// <summary>Waits (a few seconds at most) for the popup of type T that the app shows.</summary>
        public static async Task<T> PopupAsync<T>() where T : PopupPage
        {
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<T>().Any());
            return PopupNavigation.Instance.PopupStack.OfType<T>().Last();
        }

        /// <summary>Awaits the app's task, a few seconds at most.</summary>
        public static async Task Within(Task task)
        {
            if (await Task.WhenAny(task, Task.Delay(5000)) != task)
                throw new TimeoutException();
            await task;
        }
    }
}
