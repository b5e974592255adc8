// Stand-in for the app's back end (web services, sign-in, licences) and the support cloud's WebDAV share, which can't be
// had here. Sign-in accepts any user name and password: there is no user directory to check them against. The licences
// service always refuses.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BatMobile.Server
{
    /// <summary>
    /// Answers the app's calls on http://127.0.0.1:8080/ (or the port given by --port), one at a time: the direct-grant
    /// sign-in (random tokens kept in memory, which never expire), the server's meta, the current user (as edited, with the
    /// picture sent) and the one space built from the token's user name, the licences service (which refuses every seat and
    /// licence), the demo's contact form (without a token), the web services whose callers read their own shapes
    /// (<see cref="WebServices"/>), and for every other web services path a document store kept in memory, which keeps the
    /// attachments sent and gives them back as files; a report's file (its job's direct link) is given without a token. The
    /// support cloud's share takes the files put there (WebDAV PUT, the folder id as the Basic user name) into
    /// <see cref="SupportFolder"/>/&lt;folder id&gt;/.
    /// </summary>
    public static class Program
    {
        private const string SignIn = "webservices/authentication/direct-grant/";
        private const string CurrentUser = "webservices/referentielservices/users/v2/currentuser";
        private const string UsersPath = "webservices/referentielservices/users/v2/";
        private const string SupportShare = "public.php/webdav/";

        /// <summary>Where the files put on the support cloud's share are kept.</summary>
        public static readonly string SupportFolder = Path.Combine(Path.GetTempPath(), "BatMobile.Server", "support");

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
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/ (support uploads kept in " + SupportFolder + ")");
            while (true)
            {
                Serve(listener.GetContext());
            }
        }

        private static void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            var sent = new MemoryStream();
            request.InputStream.CopyTo(sent);
            (int status, object answer) reply;
            try
            {
                var file = new KeptFile { Name = request.QueryString["attachmentid"] ?? Path.GetFileName(request.Url.AbsolutePath), ContentType = request.ContentType, Bytes = sent.ToArray() };
                reply = Answer(request.HttpMethod, Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/'), request.Headers["Authorization"], request.QueryString, request.ContentEncoding.GetString(file.Bytes), request.Url.GetLeftPart(UriPartial.Authority), file);
            }
            catch (Exception e)
            {
                reply = (400, Error("bad_request", e.Message, 400));
            }
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + reply.status);
            // A kept file is given as its bytes, under its name (in ASCII, as a header holds it).
            var kept = reply.answer as KeptFile;
            byte[] bytes = kept?.Bytes ?? Encoding.UTF8.GetBytes(((JToken)reply.answer).ToString(Formatting.None));
            context.Response.StatusCode = reply.status;
            context.Response.ContentType = kept?.ContentType ?? "application/json; charset=utf-8";
            if (kept != null)
                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + new string(kept.Name.Select(c => c < 128 ? c : '_').ToArray()) + "\"");
            context.Response.ContentLength64 = bytes.Length;
            if (request.HttpMethod != "HEAD")
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static (int, object) Answer(string method, string path, string authorization, NameValueCollection query, string body, string host, KeptFile sent)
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
            if (method == "PUT" && path.StartsWith(SupportShare))
            {
                string share = Encoding.UTF8.GetString(Convert.FromBase64String(Credential(authorization, "Basic") ?? "")).Split(':')[0];
                if (share == "")
                    return (401, Error("unauthorized", "no folder id given", 401));
                Directory.CreateDirectory(Path.Combine(SupportFolder, share));
                File.WriteAllBytes(Path.Combine(SupportFolder, share, Path.GetFileName(path)), sent.Bytes);
                return (201, new JObject());
            }
            if ((method == "GET" || method == "HEAD") && path.StartsWith("files/"))
            {
                return Store.File(path) is KeptFile report ? (200, report) : (404, Error("not_found", path, 404));
            }
            if (!UserByAccessToken.TryGetValue(Credential(authorization, "Bearer") ?? "", out string user))
            {
                return (401, Error("unauthorized", "unknown access token", 401));
            }
            if (path == CurrentUser || path == CurrentUser + "/picture" && method != "GET")
            {
                // A POST gives the edited fields (firstname, lastname, email): they are kept. A picture POSTed is kept as sent
                // (a DELETE drops it), as the photo of the user's name.
                if (!Users.TryGetValue(user, out JObject current))
                    Users[user] = current = User(user);
                if (method == "POST" && path == CurrentUser)
                    current.Merge(JObject.Parse(body));
                if (path != CurrentUser)
                {
                    Store.Keep(Photo(user), method == "POST" ? sent : null);
                    current["hasPicture"] = method == "POST";
                    current["pictureTimestamp"] = method == "POST" ? DateTime.UtcNow.ToString("o") : null;
                }
                return (200, current);
            }
            if (path == CurrentUser + "/picture" || path.StartsWith(UsersPath) && path.EndsWith("/photo"))
            {
                return Store.File(path.EndsWith("/photo") ? path : Photo(user)) is KeptFile picture ? (200, picture) : (404, Error("document_not_found", path, 404));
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
                // Each space (target-db) has its own documents; a file is kept under its path alone (downloads may not name
                // the space).
                string service = path.Substring("webservices/".Length);
                if (method == "POST" && service.EndsWith("/attachment/create"))
                    return (200, Attach(query["target-db"], service.Substring(0, service.Length - "/attachment/create".Length), sent));
                if (method == "GET" && service.Contains("/attachment/"))
                    return Store.File(service) is KeptFile file ? (200, file) : (404, Error("document_not_found", path, 404));
                var answer = WebServices.Answer(Store, method, service, query["target-db"], user, body, host);
                if (answer != null)
                    return answer.Value;
                return Store.Answer(method, query["target-db"] + "/" + service, query, body);
            }
            return (404, Error("not_found", path, 404));
        }

        /// <summary>
        /// Keeps the file <paramref name="sent"/> to &lt;document&gt;/attachment/create?attachmentid=&lt;name&gt; as
        /// &lt;document&gt;/attachment/&lt;name&gt;; the document, if stored in the space <paramref name="db"/>, gets its stub and a new
        /// revision.
        /// </summary>
        private static JObject Attach(string db, string document, KeptFile sent)
        {
            Store.Keep(document + "/attachment/" + sent.Name, sent);
            JObject doc = Store.Find(db + "/" + document);
            if (doc == null)
                return new JObject { ["id"] = document.Split('/').Last(), ["status"] = 200 };
            ((JObject)(doc["_attachments"] ??= new JObject()))[sent.Name] = WebServices.Stub(sent);
            doc = Store.Store(db + "/" + document, doc);
            return new JObject { ["id"] = doc["_id"] ?? doc["id"], ["rev"] = doc["_rev"], ["status"] = 200 };
        }

        private static string Photo(string userName) => UsersPath + userName + "/photo";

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
