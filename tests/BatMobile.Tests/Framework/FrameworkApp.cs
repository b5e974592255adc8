using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Host;
using BatMobile.SDK.Utils.Security;
using BatMobile.Services.Messager;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Skeleton.Users;
using Rg.Plugins.Popup.Services;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static BatMobile.Tests.AppTestHost;

namespace BatMobile.Tests.Framework
{
    /// <summary>
    /// The app started once as the host does, with what the host has no screen for: alerts are
    /// answered (and kept), the start's warning popup is closed, a server is a local listener.
    /// </summary>
    public static class FrameworkApp
    {
        private static bool _hooked;

        public static NavigationPage Nav => AppViewModel.Instance.Nav;

        /// <summary>Starts the app once (the host's start) and waits for the sign-in page to be loaded.</summary>
        public static async Task<AuthenticationPageViewModel> SignInPageAsync()
        {
            if (!_hooked)
            {
                _hooked = true;
                AppTestHost.StartApp();
            }
            if (ApplicationServices.Session != null)
            {
                await AppViewModel.Instance.Logout();
                await AppTestHost.Until(() => Nav.CurrentPage is AuthenticationPage);
            }
            var vm = (AuthenticationPageViewModel)((AuthenticationPage)Nav.RootPage).ViewModel;
            // A start before this one may still show its warning (Android below 7.1): it is closed.
            MessagePopup closed = null;
            await AppTestHost.Until(() =>
            {
                if (vm.IsHardLoading && PopupNavigation.Instance.PopupStack.LastOrDefault() is MessagePopup warning && warning != closed)
                    (closed = warning).CloseCommand.Execute(null);
                return !vm.IsHardLoading;
            });
            return vm;
        }

        /// <summary>Leaves the sign-in page as a new start finds it: not yet shown.</summary>
        public static void Leave() => AppTestHost.Run(async () =>
        {
            await SignInPageAsync();
            Nav.SendDisappearing();
            Nav.CurrentPage.SendDisappearing();
        });

        /// <summary>A local server answering each request with (status, body); it keeps what it was asked.</summary>
        public static HttpListener Serve(Func<HttpListenerRequest, string, (int, string)> answer, List<string> asked) => AppTestHost.Serve((request, body) =>
        {
            lock (asked) asked.Add($"{request.HttpMethod} {request.Url.AbsolutePath}");
            return answer(request, body);
        });

        /// <summary>The views under <paramref name="element"/> (logical children), depth first.</summary>
        public static IEnumerable<Element> Views(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Views));

        /// <summary>The page's navigation bar: the first row of the skeleton's template, above the page's content.</summary>
        public static Layout Bar(Page page) => (Layout)((Grid)((IElementController)page).LogicalChildren.Single()).Children[0];

        /// <summary>Taps the visible button under <paramref name="root"/> that <paramref name="which"/> picks.</summary>
        public static Task TapAsync(Element root, Func<ContentButton, bool> which) =>
            Views(root).OfType<ContentButton>().Single(b => b.IsVisible && b.IsEnabled && which(b)).OnTappedAction();

        /// <summary>Taps the bar's overflow button, then the item of its popup that shows <paramref name="icon"/>.</summary>
        public static async Task TapOverflowItemAsync(PageSkeleton page, string icon)
        {
            await TapAsync(Bar(page), b => b.Command == page.OpenSecondaryItemsCommand);
            await Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is SecondaryItemsPopup);
            await TapAsync(PopupNavigation.Instance.PopupStack.Last(), b => (b.BindingContext as SkeletonToolBarItem)?.Text == icon);
        }

        /// <summary>Signs bob in on the space s1 the app's own offline way and gives the sites page.</summary>
        public static async Task<BatMobile.Sites.SitesPage> SignedInAsync()
        {
            var space = new SpaceDto { Id = "s1", SourceId = "s1", Name = "Space s1", Organization = new OrganizationDto { Id = "org" } };
            await AppTestHost.SignInAsync(new UserDto { Id = "u1", Username = "bob", UserKey = "k-u1", FirstName = "Bob", IsEnabled = true,
                SpaceIds = new List<string> { "s1" }, TypeBySpace = new Dictionary<string, ApplicationStatus> { ["s1"] = ApplicationStatus.Administrator } }, space);
            Alerts.Clear();
            return (BatMobile.Sites.SitesPage)Nav.CurrentPage;
        }

        /// <summary>The server is back as a local listener (<see cref="Serve"/>), with the tokens and services an online sign-in on it left.</summary>
        public static HttpListener ServeOnline(Func<HttpListenerRequest, string, (int, string)> answer, List<string> asked)
        {
            var listener = Serve(answer, asked);
            SignedInOnlineAt((string)SettingsJson["DefaultHostApi"]);
            return listener;
        }


        /// <summary>
        /// What an earlier online sign-in leaves: the remembered connection and the user's local database.
        /// </summary>
        public static async Task RememberUserAsync(string userId = "u1", string space = "s1")
        {
            await UserSpaceDatabaseManager.InitDatabaseAsync(userId, space);
            await new UserDto { Id = userId, Username = "bob", UserKey = "k-" + userId, IsEnabled = true,
                SpaceIds = new List<string> { space }, TypeBySpace = new Dictionary<string, ApplicationStatus> { [space] = ApplicationStatus.Administrator } }.SaveForImport();
            await UserSpaceDatabaseManager.Instance.CloseDatabaseAsync();
            var token = new EncryptedString();
            token.Encrypt("refresh-1");
            ApplicationServices.UserConnection.SetInfos(userId, "bob", new SpaceDto { Id = space, SourceId = space, Name = "Space " + space }, token, Color.Default);
            await ApplicationServices.UserConnection.Save();
        }
    }
}
