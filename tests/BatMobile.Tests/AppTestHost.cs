using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using BatMobile.Database;
using BatMobile.CouchDB.Connection;
using BatMobile.Host.Platform;
using BatMobile.Services;
using BatMobile.SDK.Utils.Security;
using BatMobile.Services.Messager;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Users;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using SolbeRia.PCL.SDK.Authentication;
using SolbeRia.PCL.SDK.Authentication.Model;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.Tests
{
    /// <summary>
    /// Starts the platform as the host does (Forms on a main loop, the platform services, app storage in a
    /// folder of its own) and runs test code on the main thread.
    /// </summary>
    public static class AppTestHost
    {
        private static bool _started;

        public static void Init()
        {
            if (_started)
            {
                return;
            }
            _started = true;
            string storage = Path.Combine(Path.GetTempPath(), "BatMobile.Tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PCLSTORAGE_LOCALSTORAGE", storage);
            // The app is installed at the version the tests run as: no first launch nor update (whose release notes a sign-in shows).
            Xamarin.Essentials.FileSystem.AppDataDirectory = storage;
            Directory.CreateDirectory(storage);
            File.WriteAllText(Path.Combine(storage, "VersionTracking.txt"), Xamarin.Essentials.AppInfo.VersionString);
            HostForms.Init();
            HostForms.MainLoop.Invoke(HostServices.Register);
        }

        /// <summary>
        /// The test's answers, as the user types them when the start prints what the app asks: the alerts' (accept or
        /// cancel), the action sheets' (a button's text; null dismisses), the file picked (a path; null cancels); the
        /// alerts asked.
        /// </summary>
        public static bool AlertAnswer = true;
        public static string ActionSheetChoice;
        public static string PickedFile;
        public static readonly List<AlertArguments> Alerts = new List<AlertArguments>();

        /// <summary>What the started app printed: each page it showed, each alert.</summary>
        public static readonly StringWriter AppOutput = new StringWriter();

        /// <summary>
        /// Starts the app as the host does, once for all tests (the app keeps its navigation in statics); the test
        /// answers what the app asks.
        /// </summary>
        public static void StartApp()
        {
            Init();
            HostForms.MainLoop.Invoke(() =>
            {
                if (Application.Current == null)
                {
                    HostScreen.Asked += asked =>
                    {
                        if (asked is AlertArguments alert)
                            Alerts.Add(alert);
                        string answer = asked is AlertArguments a ? (AlertAnswer ? a.Accept : null) ?? a.Cancel : asked is ActionSheetArguments ? ActionSheetChoice : PickedFile;
                        if (!HostScreen.Answer(answer ?? ""))
                            HostScreen.Answer("");
                    };
                    BatMobile.Host.Program.Start(AppOutput);
                }
            });
        }

        /// <summary>Runs <paramref name="test"/> on the main thread and waits for its end.</summary>
        public static T Run<T>(Func<Task<T>> test)
        {
            Init();
            Task<T> task = null;
            HostForms.MainLoop.Invoke(() => task = test());
            return task.GetAwaiter().GetResult();
        }

        public static void Run(Func<Task> test) => Run(async () => { await test(); return true; });

        /// <summary>Waits (at most 5 s) for what the app does in the background.</summary>
        public static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
            {
                await Task.Delay(10);
            }
            if (!condition())
            {
                throw new TimeoutException();
            }
        }

        /// <summary>
        /// Signs <paramref name="user"/> in on <paramref name="space"/> the way the app does without a server: an earlier
        /// online sign-in left the remembered connection and the user's database (with what <paramref name="stored"/>
        /// saves in it), the server can't be reached, the sign-in page signs in offline and shows the sites page.
        /// </summary>
        public static async Task SignInAsync(UserDto user, SpaceDto space, Func<Task> stored = null)
        {
            StartApp();
            await Until(() => AppViewModel.Instance?.Nav?.RootPage is AuthenticationPage);
            var nav = AppViewModel.Instance.Nav;
            if (ApplicationServices.Session != null)
            {
                await AppViewModel.Instance.Logout();
                await Until(() => nav.CurrentPage is AuthenticationPage);
            }
            var vm = (AuthenticationPageViewModel)((AuthenticationPage)nav.RootPage).ViewModel;
            // The start's warning (Android below 7.1) is closed.
            await Until(() =>
            {
                PopupNavigation.Instance.PopupStack.OfType<MessagePopup>().FirstOrDefault()?.CloseCommand.Execute(null);
                return !vm.IsHardLoading;
            });
            await UserSpaceDatabaseManager.InitDatabaseAsync(user.Id, space.SourceId);
            await user.SaveForImport();
            if (stored != null)
            {
                await stored();
            }
            await UserSpaceDatabaseManager.Instance.CloseDatabaseAsync();
            var token = new EncryptedString();
            token.Encrypt("refresh");
            ApplicationServices.UserConnection.SetInfos(user.Id, user.Username, space, token, Color.Default);
            await ApplicationServices.UserConnection.Save();
            PointServersAt(FreeHost());
            await vm.InitAsync();
            // The sites page's load begins the session (its migrations write to the database): it is waited for.
            await Until(() => ApplicationServices.Session?.CurrentUser.Id == user.Id && nav.CurrentPage is BatMobile.Sites.SitesPage sites && !sites.ViewModel.IsLoading);
        }

        /// <summary>
        /// What the host printed while <paramref name="act"/> ran: what the platform was asked to open ("open: ...") or
        /// to mail ("mail: ...").
        /// </summary>
        public static async Task<string> OpenedAsync(Func<Task> act)
        {
            var opened = new StringWriter();
            var console = Console.Out;
            Console.SetOut(opened);
            try
            {
                await act();
            }
            finally
            {
                Console.SetOut(console);
            }
            return opened.ToString();
        }

        /// <summary>"http://127.0.0.1:port" on a port where nothing listens.</summary>
        public static string FreeHost()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return $"http://127.0.0.1:{port}";
        }

        /// <summary>The settings as read from the embedded appsettings json.</summary>
        public static JObject SettingsJson => (JObject)typeof(AppSettingsManager).GetField("_settings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AppSettingsManager.Settings);

        /// <summary>Points the app's servers (the embedded settings) at <paramref name="host"/>.</summary>
        public static void PointServersAt(string host)
        {
            SettingsJson["DefaultHostApi"] = host;
            SettingsJson["MicroServicesDefaultHostApi"] = host;
        }

        /// <summary>
        /// A local server on a free port, which the app's servers are pointed at, answering each request and its body
        /// with (status, body).
        /// </summary>
        public static HttpListener Serve(Func<HttpListenerRequest, string, (int, string)> answer)
        {
            string host = FreeHost();
            var listener = new HttpListener();
            listener.Prefixes.Add(host + "/");
            listener.Start();
            PointServersAt(host);
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    // A request that fails (its client gone, an answer that throws) is dropped, not the listener with it:
                    // the requests after it would wait for the client's timeout.
                    try
                    {
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        var (status, reply) = answer(context.Request, body);
                        context.Response.StatusCode = status;
                        context.Response.ContentType = "application/json";
                        var bytes = Encoding.UTF8.GetBytes(reply);
                        await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        context.Response.Abort();
                    }
                }
            });
            return listener;
        }

        /// <summary>
        /// What an online sign-in on <paramref name="host"/> leaves (the offline one sets no tokens): the sign-in service,
        /// its tokens and the downloads' credentials.
        /// </summary>
        public static void SignedInOnlineAt(string host)
        {
            OAuth2Service.Instance.Init(host, "webservices", "auth", "refresh", "exchange");
            OAuth2Service.Instance.Tokens = new Tokens("access", "refresh");
            ResourceBringerService.Instance.InitServicesCredentials(new DefaultOAuth2ClientConfig(), host + "/webservices/");
        }

        /// <summary>
        /// Signs out as the app does, once the pages are loaded: a sign-out closes the database under the writes of a
        /// load still running.
        /// </summary>
        public static async Task SignOutAsync()
        {
            if (ApplicationServices.Session == null)
            {
                return;
            }
            var nav = AppViewModel.Instance.Nav;
            await Until(() => nav.Navigation.NavigationStack.OfType<BatMobile.Skeleton.Framework.PageSkeleton>().All(p => p.ViewModel?.IsLoading != true));
            await AppViewModel.Instance.Logout();
            await Until(() => nav.CurrentPage is AuthenticationPage);
        }
    }

    /// <summary>Tests of a signed-in app: each signs out after it (<see cref="AppTestHost.SignOutAsync"/>).</summary>
    public abstract class SignedInTests : IDisposable
    {
        public void Dispose() => AppTestHost.Run(AppTestHost.SignOutAsync);
    }
}
