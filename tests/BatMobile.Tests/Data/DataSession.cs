using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Host;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Users;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SolbeRia.PCL.SDK.Authentication.Model;
using SolbeRia.PCL.SDK.Authentication;
using Xamarin.Forms;

namespace BatMobile.Tests.Data
{
    /// <summary>
    /// The started app with a signed-in user of a space and its own database (as the sign-in opens it), and a local
    /// listener on 127.0.0.1 that the app's settings point at, answering by <see cref="Answer"/> and keeping each request.
    /// </summary>
    public sealed class DataSession : IDisposable
    {
        public UserDto User;
        public string Host;
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        /// <summary>Status and body for (method, path and query, body); null gives the default: empty rows or {}.</summary>
        public Func<string, string, string, (int, string)?> Answer = (m, u, b) => null;
        private readonly HttpListener _listener = new HttpListener();

        public static async Task<DataSession> CreateAsync(ApplicationStatus status = ApplicationStatus.Administrator, Func<Task> stored = null)
        {
            var s = new DataSession { User = await SignInAsync(status, stored) };
            s.Listen();
            return s;
        }

        /// <summary>
        /// Signs a new user of the space "space" in, the app's own offline way (<see cref="AppTestHost.SignInAsync"/>), with
        /// what <paramref name="stored"/> saves in the user's database before; the app shows the sites page.
        /// </summary>
        public static async Task<UserDto> SignInAsync(ApplicationStatus status, Func<Task> stored = null)
        {
            string id = Guid.NewGuid().ToString("N");
            var user = JsonConvert.DeserializeObject<UserDto>($"{{'id':'{id}','username':'{id}','userKey':'{id}','firstName':'Jean','lastName':'Test','enabled':true,'typeBySpace':{{'space':{(int)status}}}}}");
            await AppTestHost.SignInAsync(user, new SpaceDto { SourceId = "space", Organization = new OrganizationDto { Id = "org" } }, stored);
            return ApplicationServices.Session.CurrentUser;
        }

        private void Listen()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            string host = Host = $"http://127.0.0.1:{((IPEndPoint)socket.LocalEndpoint).Port}";
            socket.Stop();
            var settings = (JObject)typeof(AppSettingsManager).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppSettingsManager.Settings);
            settings["DefaultHostApi"] = host;
            settings["MicroServicesDefaultHostApi"] = host;
            OAuth2Service.Instance.Init(host, "webservices", "auth", "refresh", "exchange");
            OAuth2Service.Instance.Tokens = new Tokens("access", "refresh");
            BatMobile.Services.ResourceBringerService.Instance.InitServicesCredentials(new BatMobile.CouchDB.Connection.DefaultOAuth2ClientConfig(), host + "/webservices/");
            _listener.Prefixes.Add(host + "/");
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    string url = context.Request.Url.PathAndQuery;
                    Requests.Enqueue($"{context.Request.HttpMethod} {url} {body}");
                    var (code, text) = Answer(context.Request.HttpMethod, url, body)
                        ?? (200, context.Request.QueryString["includedoc"] != null ? "{\"rows\":[]}"
                            : url.EndsWith("/refresh") ? "{\"access_token\":\"access\",\"refresh_token\":\"refresh\"}" : "{}");
                    context.Response.StatusCode = code;
                    var bytes = Encoding.UTF8.GetBytes(text);
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => _listener.Close();
    }
}
