using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Host;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Authentication;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Users;
using Newtonsoft.Json;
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
        private HttpListener _listener;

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
            _listener = AppTestHost.Serve((request, body) =>
            {
                string url = request.Url.PathAndQuery;
                Requests.Enqueue($"{request.HttpMethod} {url} {body}");
                return Answer(request.HttpMethod, url, body)
                    ?? (200, request.QueryString["includedoc"] != null ? "{\"rows\":[]}"
                        : url.EndsWith("/refresh") ? "{\"access_token\":\"access\",\"refresh_token\":\"refresh\"}" : "{}");
            });
            Host = (string)AppTestHost.SettingsJson["DefaultHostApi"];
            AppTestHost.SignedInOnlineAt(Host);
        }

        public void Dispose() => _listener.Close();
    }
}
