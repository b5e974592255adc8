using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Host.Platform;
using BatMobile.Services;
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

        /// <summary>
        /// As an online sign-in leaves them (the offline one sets no tokens), points the app's servers at a listener of its own on 127.0.0.1 that answers
        /// (path, body) by <paramref name="answer"/> and keeps each request ("METHOD path?query body").
        /// </summary>
        public static HttpListener Serve(Func<string, string, string> answer, ConcurrentQueue<string> asked)
        {
            var listener = AppTestHost.Serve((request, body) =>
            {
                asked.Enqueue($"{request.HttpMethod} {request.Url.PathAndQuery} {body}");
                return (200, answer(request.Url.AbsolutePath, body));
            });
            AppTestHost.SignedInOnlineAt((string)AppTestHost.SettingsJson["DefaultHostApi"]);
            return listener;
        }

        /// <summary>Waits (a few seconds at most) for the popup of type T that the app shows.</summary>
        public static async Task<T> PopupAsync<T>() where T : PopupPage
        {
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<T>().Any());
            return PopupNavigation.Instance.PopupStack.OfType<T>().Last();
        }

        /// <summary>Taps the host screen's line that shows <paramref name="text"/> (one of its texts), as the user does.</summary>
        public static void Tap(string text, string kind = null)
        {
            var lines = HostScreen.Lines();
            HostScreen.Tap((lines.FirstOrDefault(l => (kind == null || l.Kind == kind) && (l.Text ?? "").Split(" | ").Contains(text)) ?? throw new ArgumentException($"no line \"{text}\" in:\n{string.Join("\n", lines)}")).Number);
        }

        /// <summary>Whether a line of the host's screen shows <paramref name="text"/>.</summary>
        public static bool Shows(string text) => HostScreen.Lines().Any(l => l.Text?.Contains(text) == true);

        /// <summary>The views of type T in the tree of <paramref name="root"/>, for what the screen does not list (a separator).</summary>
        public static IEnumerable<T> Views<T>(Element root) =>
            new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Views<Element>)).OfType<T>();

        /// <summary>Awaits the app's task, a few seconds at most.</summary>
        public static async Task Within(Task task)
        {
            if (await Task.WhenAny(task, Task.Delay(5000)) != task)
                throw new TimeoutException();
            await task;
        }
    }
}
