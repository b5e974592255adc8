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
    /// <summary>
    /// Starts the app, then signs a user into a space of their own as the sign-in does (the user and space
    /// database, the session, the launch), and gives a site of that space.
    /// </summary>
    internal static class MinutesSpace
    {
        public static async Task<SiteModel> SignInAsync(ApplicationStatus status = ApplicationStatus.Administrator)
        {
            AppTestHost.StartApp();
            // The sign-in page loads (it warns about the Android version first: closed as the user does).
            await AppTestHost.Until(() =>
            {
                PopupNavigation.Instance.PopupStack.OfType<MessagePopup>().FirstOrDefault()?.CloseCommand.Execute(null);
                return AppViewModel.Instance.Nav?.RootPage is PageSkeleton root && !((PageSkeletonViewModelBase)root.ViewModel).IsHardLoading;
            });
            var space = new SpaceDto { Id = Guid.NewGuid().ToString("N"), SourceId = Guid.NewGuid().ToString("N") };
            var user = new UserDto { Id = Guid.NewGuid().ToString("N"), Username = "user", UserKey = "user", TypeBySpace = new Dictionary<string, ApplicationStatus> { [space.SourceId] = status } };
            await UserSpaceDatabaseManager.InitDatabaseAsync(user.Id, space.SourceId);
            await user.SaveForImport();
            var session = await Session.GetNewSessionAsync(user, space);
            if (AppViewModel.Instance.Nav.Navigation.NavigationStack.Count == 1)
                await AppViewModel.Instance.Launch(session);
            // Back on the sites page, without popups, as a new user would be.
            while (AppViewModel.Instance.Nav.Navigation.NavigationStack.Count > 2)
                await AppViewModel.Instance.Nav.Navigation.PopAsync();
            if (PopupNavigation.Instance.PopupStack.Any())
                await PopupNavigation.Instance.PopAllAsync();
            ApplicationServices.Session = session;
            var site = new SiteModel(SiteModel.Prefix + Guid.NewGuid().ToString("N"));
            await site.SaveForImport();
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
