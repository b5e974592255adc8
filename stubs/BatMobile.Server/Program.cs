// Stand-in for the app's back end (web services, sign-in, licences), which can't be had here. Sign-in accepts any
// user name and password: there is no user directory to check them against. The licences service always refuses.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BatMobile.Server
{
    /// <summary>
    /// Answers the app's calls on http://127.0.0.1:8080/ (or the port given by --port), one at a time: the direct-grant
    /// sign-in (random tokens kept in memory, which never expire), the server's meta, the current user (as edited) and the
    /// one space built from the token's user name, the licences service (which refuses every seat and licence), the demo's
    /// contact form (without a token), the web services whose callers read their own shapes (<see cref="WebServices"/>),
    /// and for every other web services path a document store kept in memory.
    /// </summary>
    public static class Program
    {
        private const string SignIn = "webservices/authentication/direct-grant/";
        private const string CurrentUser = "webservices/referentielservices/users/v2/currentuser";

        private static readonly Dictionary<string, string> UserByAccessToken = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> UserByRefreshToken = new Dictionary<string, string>();
        private static readonly DocumentStore Store = new DocumentStore();
        private static readonly Dictionary<string, JObject> Users = new Dictionary<string, JObject>();

        public static void Main(string[] args)
        {
            string port = args.Length == 2 && args[0] == "--port" ? args[1] : "8080";
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                Serve(listener.GetContext());
            }
        }

        private static void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body = new StreamReader(request.InputStream, request.ContentEncoding).ReadToEnd();
            (int status, JToken answer) reply;
            try
            {
                reply = Answer(request.HttpMethod, request.Url.AbsolutePath.Trim('/'), request.Headers["Authorization"], request.QueryString, body, request.Url.GetLeftPart(UriPartial.Authority));
            }
            catch (Exception e)
            {
                reply = (400, Error("bad_request", e.Message, 400));
            }
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + reply.status);
            byte[] bytes = Encoding.UTF8.GetBytes(reply.answer.ToString(Formatting.None));
            context.Response.StatusCode = reply.status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static (int, JToken) Answer(string method, string path, string authorization, NameValueCollection query, string body, string host)
        {
            if (path == SignIn + "auth")
            {
                // "Basic base64(user:password)": any password goes.
                string basic = Credential(authorization, "Basic");
                string userName = basic == null ? "" : Encoding.UTF8.GetString(Convert.FromBase64String(basic)).Split(':')[0];
                return userName == "" ? (401, TokenError("no user name given")) : (200, NewTokens(userName));
            }
            if (path == SignIn + "refresh" || path == SignIn + "exchange")
            {
                // Refresh is asked with the refresh token, exchange (tokens for the web apps) with the access token.
                var users = path.EndsWith("refresh") ? UserByRefreshToken : UserByAccessToken;
                return users.TryGetValue(Credential(authorization, "Bearer") ?? "", out string userName) ? (200, NewTokens(userName)) : (400, TokenError("unknown token"));
            }
            if (path == "webservices/meta")
            {
                return (200, new JObject { ["ObvobexUrl"] = host + "/obvobex", ["BelneRelWebUrl"] = host + "/app", ["AuthenticationUrl"] = host });
            }
            if (method == "POST" && path == "webservices/marketingservices/contact")
            {
                // The demo's contact form is sent without a token; it is kept.
                return Store.Answer(method, "marketingservices/contact", query, body);
            }
            if (!UserByAccessToken.TryGetValue(Credential(authorization, "Bearer") ?? "", out string user))
            {
                return (401, Error("unauthorized", "unknown access token", 401));
            }
            if (path == CurrentUser)
            {
                // A POST gives the edited fields (firstname, lastname, email): they are kept.
                if (!Users.TryGetValue(user, out JObject current))
                    Users[user] = current = User(user);
                if (method == "POST")
                    current.Merge(JObject.Parse(body));
                return (200, current);
            }
            if (path == CurrentUser + "/spaces")
            {
                return (200, new JArray(Space(user)));
            }
            if (path == CurrentUser + "/invitations")
            {
                return (200, new JArray());
            }
            if (path.StartsWith("microservice-licenses/mydevices/") && path.EndsWith("/requestslot"))
            {
                // Read by the app as "no seat available for this device".
                return (200, new JObject { ["deviceId"] = path.Split('/')[2], ["userId"] = user, ["isAuthorized"] = false });
            }
            if (path.StartsWith("microservice-licenses/"))
            {
                return (403, Error("forbidden", "no licence", 403));
            }
            if (path.StartsWith("webservices/"))
            {
                var answer = WebServices.Answer(Store, method, path.Substring("webservices/".Length), query["target-db"], user, body);
                if (answer != null)
                    return answer.Value;
                // Each space (target-db) has its own documents.
                return Store.Answer(method, query["target-db"] + "/" + path.Substring("webservices/".Length), query, body);
            }
            return (404, Error("not_found", path, 404));
        }

        internal static JObject Error(string error, string reason, int status)
        {
            return new JObject { ["error"] = error, ["reason"] = reason, ["status"] = status };
        }

        private static string Credential(string authorization, string scheme)
        {
            return authorization != null && authorization.StartsWith(scheme + " ") ? authorization.Substring(scheme.Length + 1) : null;
        }

        private static JObject NewTokens(string userName)
        {
            string accessToken = Guid.NewGuid().ToString("N");
            string refreshToken = Guid.NewGuid().ToString("N");
            UserByAccessToken[accessToken] = userName;
            UserByRefreshToken[refreshToken] = userName;
            return new JObject { ["access_token"] = accessToken, ["refresh_token"] = refreshToken };
        }

        private static JObject TokenError(string description)
        {
            return new JObject { ["error"] = "invalid_grant", ["error_description"] = description };
        }

        private static JObject User(string userName)
        {
            return new JObject
            {
                ["id"] = userName, ["username"] = userName, ["lastname"] = userName, ["enabled"] = true, ["hasPicture"] = false,
                ["userKey"] = userName, ["userKind"] = "NONE", ["spaceIds"] = new JArray(SpaceId(userName)),
                ["typeBySpace"] = new JObject { [SpaceId(userName)] = "Administrator" }, ["entrepriseBySpace"] = new JObject()
            };
        }

        /// <summary>
        /// The user's own space, named "default" as the app names a user's first space.
        /// </summary>
        private static JObject Space(string userName)
        {
            return new JObject
            {
                ["id"] = SpaceId(userName), ["name"] = "default", ["sourceId"] = SpaceId(userName), ["type"] = "BELNEREL",
                ["organization"] = new JObject { ["id"] = "organization-" + userName, ["name"] = userName, ["customerId"] = userName }
            };
        }

        private static string SpaceId(string userName) => "space-" + userName;
    }
}
