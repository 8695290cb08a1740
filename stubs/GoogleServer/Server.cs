// Stand-in for Google's servers as part 004 (DrariZo) uses them: the OAuth 2.0 authorization and token endpoints,
// the Drive v2 API (about, files list/get/insert, resumable upload, content download, permissions) and userinfo.
// A small working server over HttpListener on 127.0.0.1 that keeps in memory what it is sent.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace GoogleServer
{
    public sealed class Server : IDisposable
    {
        private const string FolderType = "application/vnd.google-apps.folder";

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _gate = new object();
        private readonly Dictionary<string, Grant> _codes = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Grant> _accessTokens = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Grant> _refreshTokens = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Upload> _uploads = new Dictionary<string, Upload>();
        private readonly Dictionary<string, string> _names = new Dictionary<string, string>();
        private int _next;

        public Server(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(Accept);
        }

        public string BaseUrl { get; }

        // The account that signs in at the authorization endpoint (Google's sign-in page is not stood in for).
        public string UserName { get; set; } = "Test User";

        public string UserEMail { get; set; } = "test.user@example.com";

        public long QuotaBytesTotal { get; set; } = 15L << 30;

        public int PageSize { get; set; } = 100;

        // What the server keeps: file metadata, content and permissions by file id.
        public Dictionary<string, JObject> Files { get; } = new Dictionary<string, JObject>();

        public Dictionary<string, byte[]> Contents { get; } = new Dictionary<string, byte[]>();

        public Dictionary<string, List<JObject>> Permissions { get; } = new Dictionary<string, List<JObject>>();

        // Puts a file into an account as if its owner had sent it (for seeding a drive).
        public string AddFile(string ownerEMail, JObject metadata, byte[] content = null)
        {
            lock (_gate)
            {
                _names.TryGetValue(ownerEMail, out string name);
                return Insert(metadata, new Grant { Name = name ?? ownerEMail, EMail = ownerEMail }, content);
            }
        }

        public void Dispose() => _listener.Close();

        private sealed class Grant
        {
            public string ClientId, Scope, Name, EMail;
            public bool Offline;
        }

        private sealed class Upload
        {
            public JObject Metadata;
            public Grant User;
            public MemoryStream Data = new MemoryStream();
        }

        private sealed class Reply
        {
            public int Status = 200;
            public string Location;
            public byte[] Body;
            public string ContentType = "application/json; charset=UTF-8";
            public Dictionary<string, string> Headers = new Dictionary<string, string>();
        }

        private async Task Accept()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    Stream input = context.Request.InputStream;
                    if (context.Request.Headers["Content-Encoding"] == "gzip") input = new GZipStream(input, CompressionMode.Decompress);
                    input.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                lock (_gate) { reply = Route(context.Request, body); }
            }
            catch (Exception e)
            {
                reply = Error(400, "badRequest", e.Message);
            }
            try
            {
                var response = context.Response;
                response.StatusCode = reply.Status;
                if (reply.Location != null) response.RedirectLocation = reply.Location;
                foreach (var header in reply.Headers) response.AddHeader(header.Key, header.Value);
                response.ContentType = reply.ContentType;
                var bytes = reply.Body ?? new byte[0];
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The client went away (a cancelled download).
            }
        }

        private Reply Route(HttpListenerRequest request, byte[] body)
        {
            string path = request.Url.AbsolutePath.TrimEnd('/');
            NameValueCollection query = request.QueryString;
            string method = request.HttpMethod;
            if (path == "/o/oauth2/v2/auth") return Authorize(query);
            if (path == "/token" && method == "POST") return Token(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));

            string bearer = (request.Headers["Authorization"] ?? string.Empty).Replace("Bearer ", string.Empty);
            if (!_accessTokens.TryGetValue(bearer, out Grant user)) return Error(401, "authError", "Invalid Credentials");

            if (path == "/oauth2/v3/userinfo")
                return Json(new JObject { ["sub"] = user.EMail, ["name"] = user.Name, ["email"] = user.EMail, ["email_verified"] = true });
            if (path == "/drive/v2/about")
                return Json(new JObject
                {
                    ["kind"] = "drive#about",
                    ["name"] = user.Name,
                    ["quotaBytesTotal"] = QuotaBytesTotal.ToString(),
                    ["quotaBytesUsed"] = UsedBytes(user.EMail).ToString(),
                }, query["fields"]);
            if (path == "/upload/drive/v2/files") return method == "POST" ? StartUpload(request, body, user) : ContinueUpload(request, body);
            if (path == "/drive/v2/files" && method == "POST") return Json(Render(Insert(JObject.Parse(Encoding.UTF8.GetString(body)), user, null), user), query["fields"]);
            if (path == "/drive/v2/files") return List(query, user);

            Match match = Regex.Match(path, "^/drive/v2/files/([^/]+)(/permissions)?$");
            if (!match.Success) return Error(404, "notFound", "Not Found");
            string id = match.Groups[1].Value;
            if (!Files.ContainsKey(id) || Access(id, user.EMail) == null) return Error(404, "notFound", "File not found: " + id);
            if (!match.Groups[2].Success)
                return (query.GetValues("alt") ?? new string[0]).Contains("media") ? Content(id, request.Headers["Range"]) : Json(Render(id, user), query["fields"]);
            if (method != "POST")
                return Json(new JObject { ["kind"] = "drive#permissionList", ["items"] = new JArray(Permissions[id]) }, query["fields"]);

            // No email is sent, where Drive by default notifies a user that a file is shared with.
            var permission = JObject.Parse(Encoding.UTF8.GetString(body));
            permission["id"] = "perm" + ++_next;
            permission["sharedDate"] = DateTime.UtcNow;
            if (permission.Value<string>("type") == "user" && _names.TryGetValue(permission.Value<string>("value") ?? string.Empty, out string name))
                permission["name"] = name;
            Permissions[id].Add(permission);
            return Json(permission, query["fields"]);
        }

        /// <summary>
        /// Redirects straight back with a code for the preset UserName and UserEMail and checks
        /// redirect_uri against nothing. Google shows its consent page and refuses a redirect_uri
        /// not registered for the client.
        /// </summary>
        private Reply Authorize(NameValueCollection query)
        {
            string redirect = query["redirect_uri"];
            if (string.IsNullOrEmpty(redirect)) return Error(400, "invalid_request", "redirect_uri is missing");
            string separator = redirect.Contains("?") ? "&" : "?";
            if (query["response_type"] != "code" || string.IsNullOrEmpty(query["client_id"]) || string.IsNullOrEmpty(query["scope"]))
                return new Reply { Status = 302, Location = redirect + separator + "error=invalid_request" };

            string code = "code" + ++_next + Guid.NewGuid().ToString("N");
            _names[UserEMail] = UserName;
            _codes[code] = new Grant { ClientId = query["client_id"], Scope = query["scope"], Name = UserName, EMail = UserEMail, Offline = query["access_type"] == "offline" };
            return new Reply { Status = 302, Location = redirect + separator + "code=" + code };
        }

        /// <summary>
        /// client_secret and redirect_uri in the form are never read, though Google requires both
        /// to match the client and the authorization request.
        /// </summary>
        private Reply Token(NameValueCollection form)
        {
            Grant grant;
            string refresh = null;
            switch (form["grant_type"])
            {
                case "authorization_code":
                    if (!_codes.TryGetValue(form["code"] ?? string.Empty, out grant) || grant.ClientId != form["client_id"])
                        return OAuthError("invalid_grant");
                    _codes.Remove(form["code"]);
                    if (grant.Offline)
                    {
                        refresh = "refresh" + ++_next + Guid.NewGuid().ToString("N");
                        _refreshTokens[refresh] = grant;
                    }
                    break;
                case "refresh_token":
                    if (!_refreshTokens.TryGetValue(form["refresh_token"] ?? string.Empty, out grant) || grant.ClientId != form["client_id"])
                        return OAuthError("invalid_grant");
                    break;
                default:
                    return OAuthError("unsupported_grant_type");
            }

            string access = "access" + ++_next + Guid.NewGuid().ToString("N");
            _accessTokens[access] = grant;
            // expires_in says 3599, but an access token here is never expired or revoked, unlike
            // Google's, which stops working about an hour after it is issued.
            var token = new JObject { ["access_token"] = access, ["expires_in"] = 3599, ["scope"] = grant.Scope, ["token_type"] = "Bearer" };
            if (refresh != null) token["refresh_token"] = refresh;
            return Json(token);
        }

        private Reply List(NameValueCollection query, Grant user)
        {
            // Only and-joined clauses of the forms 'x' in parents and field = or != value are
            // read. Any other clause, such as contains, or, not or a date comparison, throws and
            // gives 400, though Drive accepts them.
            var clauses = string.IsNullOrEmpty(query["q"]) ? new string[0] : Regex.Split(query["q"], @"\s+and\s+", RegexOptions.IgnoreCase);
            var found = Files.Keys.Where(id => Access(id, user.EMail) != null && clauses.All(c => Matches(id, c.Trim(), user.EMail))).ToList();
            int start = int.Parse(query["pageToken"] ?? "0");
            // The page size is PageSize whatever maxResults asks for, and pageToken is a plain
            // offset, where Drive takes maxResults and gives opaque tokens.
            int size = PageSize;
            var result = new JObject { ["kind"] = "drive#fileList", ["items"] = new JArray(found.Skip(start).Take(size).Select(id => Render(id, user))) };
            if (start + size < found.Count) result["nextPageToken"] = (start + size).ToString();
            return Json(result, query["fields"]);
        }

        private bool Matches(string id, string clause, string email)
        {
            JObject file = Files[id];
            Match inParents = Regex.Match(clause, @"^'([^']*)' in parents$");
            if (inParents.Success)
            {
                string parent = inParents.Groups[1].Value;
                return file["parents"].Any(p => (string)p["id"] == parent) && (parent != "root" || Owner(id) == email);
            }

            Match compare = Regex.Match(clause, @"^(\w+)\s*(!=|=)\s*(?:'([^']*)'|(\w+))$");
            if (!compare.Success) throw new ArgumentException("Invalid query: " + clause);
            JToken field = compare.Groups[1].Value == "trashed" ? file["labels"]["trashed"] : file[compare.Groups[1].Value];
            string actual = field == null ? null : field.Type == JTokenType.Boolean ? field.ToString().ToLowerInvariant() : (string)field;
            string expected = compare.Groups[3].Success ? compare.Groups[3].Value : compare.Groups[4].Value;
            return (actual == expected) == (compare.Groups[2].Value == "=");
        }

        private string Insert(JObject metadata, Grant user, byte[] content)
        {
            string id = "file" + ++_next;
            string title = metadata.Value<string>("title") ?? "Untitled";
            string mimeType = metadata.Value<string>("mimeType") ?? "application/octet-stream";
            content = content ?? new byte[0];
            metadata["id"] = id;
            metadata["title"] = title;
            metadata["mimeType"] = mimeType;
            metadata["labels"] = new JObject { ["trashed"] = false };
            metadata["modifiedDate"] = DateTime.UtcNow;
            metadata["alternateLink"] = BaseUrl + "file/d/" + id + "/view";
            metadata["owners"] = new JArray(new JObject { ["displayName"] = user.Name, ["emailAddress"] = user.EMail });
            if (!(metadata["parents"] is JArray parents) || parents.Count == 0)
                metadata["parents"] = new JArray(new JObject { ["id"] = "root" });
            if (mimeType.StartsWith("application/vnd.google-apps."))
            {
                // Every Google type but folders gets the same PDF, JPEG and PNG links, while
                // Drive's export formats depend on the type, with no JPEG for a document.
                if (mimeType != FolderType)
                    metadata["exportLinks"] = new JObject
                    {
                        ["application/pdf"] = BaseUrl + "drive/v2/files/" + id + "?alt=media&exportFormat=pdf",
                        ["image/jpeg"] = BaseUrl + "drive/v2/files/" + id + "?alt=media&exportFormat=jpeg",
                        ["image/png"] = BaseUrl + "drive/v2/files/" + id + "?alt=media&exportFormat=png",
                    };
            }
            else
            {
                metadata["downloadUrl"] = BaseUrl + "drive/v2/files/" + id + "?alt=media";
                metadata["fileSize"] = content.LongLength.ToString();
                int dot = title.LastIndexOf('.');
                metadata["fileExtension"] = dot < 0 ? string.Empty : title.Substring(dot + 1);
            }

            Files[id] = metadata;
            Contents[id] = content;
            Permissions[id] = new List<JObject>
            {
                new JObject { ["id"] = "owner", ["type"] = "user", ["role"] = "owner", ["name"] = user.Name, ["value"] = user.EMail },
            };
            return id;
        }

        // The file as the given user sees it: with the permission that gives them access and when it was shared with them.
        private JObject Render(string id, Grant user)
        {
            var file = (JObject)Files[id].DeepClone();
            JObject access = Access(id, user.EMail);
            file["userPermission"] = access.DeepClone();
            if (Owner(id) != user.EMail) file["sharedWithMeDate"] = access["sharedDate"];
            return file;
        }

        private JObject Access(string id, string email)
        {
            // Only a permission of type user naming this email gives access. An anyone or domain
            // permission is kept and listed but opens the file to no other account, unlike Drive.
            return Permissions[id].FirstOrDefault(p => (string)p["type"] == "user" && (string)p["value"] == email);
        }

        private string Owner(string id) => (string)Files[id]["owners"][0]["emailAddress"];

        private long UsedBytes(string email) => Files.Keys.Where(id => Owner(id) == email).Sum(id => Contents[id].LongLength);

        private Reply StartUpload(HttpListenerRequest request, byte[] body, Grant user)
        {
            // Only resumable uploads are taken, where Drive also accepts uploadType=media and
            // uploadType=multipart on this path.
            if (request.QueryString["uploadType"] != "resumable") return Error(400, "badRequest", "Only resumable uploads are served");
            long.TryParse(request.Headers["X-Upload-Content-Length"], out long length);
            if (UsedBytes(user.EMail) + length > QuotaBytesTotal) return Error(403, "storageQuotaExceeded", "The user's Drive storage quota has been exceeded.");
            var metadata = body.Length == 0 ? new JObject() : JObject.Parse(Encoding.UTF8.GetString(body));
            if (metadata["mimeType"] == null) metadata["mimeType"] = request.Headers["X-Upload-Content-Type"];
            string uploadId = "upload" + ++_next;
            _uploads[uploadId] = new Upload { Metadata = metadata, User = user };
            return new Reply { Location = BaseUrl + "upload/drive/v2/files?uploadType=resumable&upload_id=" + uploadId };
        }

        private Reply ContinueUpload(HttpListenerRequest request, byte[] body)
        {
            if (!_uploads.TryGetValue(request.QueryString["upload_id"] ?? string.Empty, out Upload upload)) return Error(404, "notFound", "No such upload");
            Match range = Regex.Match(request.Headers["Content-Range"] ?? string.Empty, @"^bytes (?:(\d+)-\d+|\*)/(\d+|\*)$");
            if (!range.Success) return Error(400, "badRequest", "Content-Range is missing");
            if (range.Groups[1].Success && long.Parse(range.Groups[1].Value) != upload.Data.Length) return Error(400, "badRequest", "Chunk out of order");
            upload.Data.Write(body, 0, body.Length);
            if (range.Groups[2].Value == "*" || upload.Data.Length < long.Parse(range.Groups[2].Value))
            {
                var incomplete = new Reply { Status = 308 };
                if (upload.Data.Length > 0) incomplete.Headers["Range"] = "bytes=0-" + (upload.Data.Length - 1);
                return incomplete;
            }

            _uploads.Remove(request.QueryString["upload_id"]);
            return Json(Render(Insert(upload.Metadata, upload.User, upload.Data.ToArray()), upload.User));
        }

        private Reply Content(string id, string rangeHeader)
        {
            byte[] content = Contents[id];
            Match range = Regex.Match(rangeHeader ?? string.Empty, @"^bytes=(\d+)-(\d*)$");
            // exportFormat is not read, so an export link gives the stored bytes unconverted,
            // where Drive converts to the asked format.
            if (!range.Success) return new Reply { Body = content, ContentType = "application/octet-stream" };
            long from = long.Parse(range.Groups[1].Value);
            long to = range.Groups[2].Value.Length == 0 ? content.LongLength - 1 : Math.Min(long.Parse(range.Groups[2].Value), content.LongLength - 1);
            if (from > to) return new Reply { Status = 416, ContentType = "text/plain" };
            var reply = new Reply { Status = 206, Body = content.Skip((int)from).Take((int)(to - from + 1)).ToArray(), ContentType = "application/octet-stream" };
            reply.Headers["Content-Range"] = "bytes " + from + "-" + to + "/" + content.LongLength;
            return reply;
        }

        private static Reply Json(JToken value, string fields = null)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(Select(value, fields).ToString()) };
        }

        // Drive's partial responses: "a,b(c,d)" keeps a and b, and of b only c and d.
        private static JToken Select(JToken token, string fields)
        {
            if (string.IsNullOrEmpty(fields)) return token;
            if (token is JArray array) return new JArray(array.Select(t => Select(t, fields)));
            var result = new JObject();
            // Only comma lists and parentheses are read. Google's a/b paths and the * wildcard
            // match no key here, so those fields are left out of the reply.
            for (int i = 0, start = 0, depth = 0; i <= fields.Length; i++)
            {
                if (i < fields.Length && fields[i] == '(') depth++;
                else if (i < fields.Length && fields[i] == ')') depth--;
                else if (i == fields.Length || (fields[i] == ',' && depth == 0))
                {
                    string part = fields.Substring(start, i - start).Trim();
                    start = i + 1;
                    int open = part.IndexOf('(');
                    string name = open < 0 ? part : part.Substring(0, open);
                    JToken value = token[name];
                    if (value != null) result[name] = open < 0 ? value : Select(value, part.Substring(open + 1, part.Length - open - 2));
                }
            }
            return result;
        }

        private static Reply Error(int status, string reason, string message)
        {
            var reply = Json(new JObject
            {
                ["error"] = new JObject
                {
                    ["code"] = status,
                    ["message"] = message,
                    ["errors"] = new JArray(new JObject { ["domain"] = "global", ["reason"] = reason, ["message"] = message }),
                },
            });
            reply.Status = status;
            return reply;
        }

        private static Reply OAuthError(string error)
        {
            var reply = Json(new JObject { ["error"] = error });
            reply.Status = 400;
            return reply;
        }
    }
}
