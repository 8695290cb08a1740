using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharedLibrary.Product.UI.Interfaces;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.CloudServices.Api.OAuth;

namespace SharedLibrary.Product.Services.Clients
{
    /// <summary>
    /// The cloud library client: destinations, publishes and blobs over the library's REST surface
    /// ({ApiBaseUrl}library/...), file contents through the storage service (StorageClient) at ApiBaseUrl,
    /// each call as the user the access token provider signs in.
    /// </summary>
    public class LibraryClient : ILibraryClient
    {
        private const string FolderDestinationType = "FolderDestination";
        private const string DestinationTokenHeader = "X-Destination-Token";

        /// <summary>
        /// One HttpClient is shared by every instance, as HttpClient is meant to be reused rather
        /// than made per request.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly string _apiBaseUrl;
        private readonly IOauth2AccessTokenProvider _accessTokenProvider;

        public LibraryClient(IUiConfiguration uiConfiguration)
            : this(uiConfiguration.ApiBaseUrl, uiConfiguration.ProductName, uiConfiguration.AccessTokenProvider)
        {
        }

        public LibraryClient(string apiBaseUrl, string productName, IOauth2AccessTokenProvider accessTokenProvider)
        {
            _apiBaseUrl = apiBaseUrl.EndsWith("/") ? apiBaseUrl : apiBaseUrl + "/";
            ProductName = productName;
            _accessTokenProvider = accessTokenProvider;
        }

        public string ProductName { get; private set; }

        /// <summary>
        /// The account a destination's access token belongs to: the name (or subject) a JWT carries, else the token's text.
        /// </summary>
        public string AccountNameFromAccessToken(byte[] accessToken)
        {
            if (accessToken == null)
                return null;
            var token = Encoding.UTF8.GetString(accessToken);
            // A JWT is header.payload.signature. Anything else, such as an opaque token, is taken
            // as the account name itself.
            var parts = token.Split('.');
            if (parts.Length != 3)
                return token;
            // The payload is base64url. Map its alphabet back to standard base64 before decoding.
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of four: a length of 22 gets two '=' (22 % 4 = 2, (4 - 2) % 4 =
            // 2), and a length of 24 gets none.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            // A malformed payload throws here (FormatException or a Json.NET reader exception)
            // rather than returning the text.
            var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            // Null when the payload has neither a "name" nor a "sub" claim.
            return (string)(claims["name"] ?? claims["sub"]);
        }

        /// <summary>
        /// Reads the credentials a destination's sign-in page hands back in its redirect (query or fragment).
        /// </summary>
        public byte[] GetUserAccessToken(string redirectUrl, out AccessCredentialsFull_v1_5 accessCredentials)
        {
            // Throws UriFormatException unless redirectUrl is an absolute URI.
            var uri = new Uri(redirectUrl);
            // Query and fragment are read as one list. An empty part only leaves an empty entry,
            // which is dropped. A key given in both throws ArgumentException from ToDictionary,
            // and a key with no '=' maps to an empty string.
            var values = (uri.Query.TrimStart('?') + "&" + uri.Fragment.TrimStart('#')).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : string.Empty);
            string accessToken, refreshToken;
            if (!values.TryGetValue("access_token", out accessToken))
                throw new UpdateAuthCredentialsException(null, "The sign-in did not return an access token.");
            // The refresh token is optional and stays null when absent.
            values.TryGetValue("refresh_token", out refreshToken);
            accessCredentials = new AccessCredentialsFull_v1_5 { AccessToken = accessToken, RefreshToken = refreshToken };
            return Encoding.UTF8.GetBytes(accessToken);
        }

        public List<Destination> GetAllDestinations(CloudDestinationType destinationType)
        {
            // Only Folder narrows the request. Every other type, All included, asks for every
            // destination.
            var query = destinationType == CloudDestinationType.Folder ? "?Type=" + FolderDestinationType : string.Empty;
            return ((JArray)Send(HttpMethod.Get, "destinations" + query)).Select(ToDestination).ToList();
        }

        public IEnumerable<Destination> GetDestinations()
        {
            return GetAllDestinations(CloudDestinationType.All);
        }

        public Destination GetDestination(string destinationId)
        {
            var destination = Send(HttpMethod.Get, "destinations/" + Uri.EscapeDataString(destinationId));
            // Send answers null for a 404 or an empty body, so an unknown id gives null.
            return destination == null ? null : ToDestination(destination);
        }

        public void RemoveDestination(long destinationId)
        {
            Send(HttpMethod.Delete, "destinations/" + destinationId);
        }

        /// <summary>
        /// The destinations every user of the product exports to (they hold no account token), after the project's
        /// own location on this computer, which the export window keeps as its first entry. Their token is empty, not missing,
        /// as the export sends it as the destination's token.
        /// </summary>
        public IEnumerable<Destination> LoadExportDestinations(string productName)
        {
            // The local entry has id 0 and carries "My Computer" as its token, so callers can tell
            // it from library destinations, which are always given an empty token.
            var projectLocation = new Destination(0, string.Empty, 0, string.Empty, Encoding.UTF8.GetBytes("My Computer")) { Name = "My Computer" };
            // GetDestinations runs at once. The filter and the token replacement run only as the
            // result is enumerated, and they change the Destination objects handed out.
            return new[] { projectLocation }.Concat(GetDestinations().Where(destination => destination.AccessToken == null || destination.AccessToken.Length == 0)
                .Select(destination => { destination.AccessToken = new byte[0]; return destination; }));
        }

        /// <summary>
        /// The destinations of the user's own accounts (they hold an account token). Each one's token is tried once the caller
        /// has taken the destination, so a refused one throws UpdateAuthCredentialsException naming a destination the caller holds.
        /// </summary>
        public IEnumerable<Destination> LoadExportAccountDestinations(string productName)
        {
            // This is an iterator, so nothing is requested until the caller enumerates.
            foreach (var destination in GetDestinations().Where(destination => destination.AccessToken != null && destination.AccessToken.Length > 0))
            {
                yield return destination;
                // The token check runs only when the caller asks for the next item. A destination
                // the caller stops after is never checked. A 401 throws
                // UpdateAuthCredentialsException carrying this destination, and a 404 passes
                // silently.
                Send(HttpMethod.Get, "destinations/" + destination.Id, null, Encoding.UTF8.GetString(destination.AccessToken), destination);
            }
        }

        /// <summary>
        /// Stores the destination's renewed credentials in the library.
        /// </summary>
        public void UpdateDestination(Destination destination)
        {
            // Only the two tokens are sent. Json.NET writes the byte arrays as base64 strings.
            Send(HttpMethod.Put, "destinations/" + destination.Id, new JObject { { "AccessToken", destination.AccessToken }, { "RefreshToken", destination.RefreshToken } });
        }

        /// <summary>
        /// The destination's publishes grouped by folder: the publishes outside any folder under id 0, each folder after it.
        /// </summary>
        public IEnumerable<PublishSummary> GetPublishSummariesForDestination(long destinationId, bool isForEdit)
        {
            var publishes = ((JArray)Send(HttpMethod.Get, "publishes?DestinationId=" + destinationId)).Select(publish => publish.ToObject<Publish>()).ToList();
            var summaries = new List<PublishSummary>();
            long folderId = 0;
            // Publishes with no folder share the empty key. It sorts first under ordinal order and
            // so takes id 0, and folders are then numbered 1, 2, ... For folders "b", none and
            // "a", the ids are: none 0, "a" 1, "b" 2. With no unfoldered publishes, there is no id
            // 0 entry.
            foreach (var folder in publishes.GroupBy(publish => publish.PublishFolderId ?? string.Empty).OrderBy(group => group.Key, StringComparer.Ordinal))
            {
                // Both dates are the time of the call, not taken from the publishes.
                var summary = new PublishSummary(folder.Key.Length == 0 ? 0 : ++folderId, folder.Key, folder.Key, DateTime.Now, DateTime.Now);
                summary.Summary.AddRange(folder);
                summaries.Add(summary);
            }
            return summaries;
        }

        /// <summary>
        /// The files of the destination of that short name, an entry each, titled with its place there (folder/name).
        /// </summary>
        public Task<IList<PublishSummary>> LoadFilesAsync(string destinationShortName)
        {
            // Ids run from 1 in the order destinations, then folders, then publishes come back.
            // Titles are "folder/name", or the bare name outside a folder.
            return Task.Run(() => (IList<PublishSummary>)LoadPublishSummaries(destinationShortName).SelectMany(folder => folder.Summary).Select((publish, index) =>
            {
                var file = new PublishSummary(index + 1, string.IsNullOrEmpty(publish.PublishFolderId) ? publish.FileName : publish.PublishFolderId + "/" + publish.FileName, publish.FileName, DateTime.Now, DateTime.Now);
                file.Summary.Add(publish);
                return file;
            }).ToList());
        }

        public Task<IList<PublishSummary>> LoadFoldersAsync(string destinationShortName)
        {
            return Task.Run(() => LoadPublishSummaries(destinationShortName));
        }

        private IList<PublishSummary> LoadPublishSummaries(string destinationShortName)
        {
            // Several destinations may share a short name. All of them contribute, so folder ids
            // can repeat, and none matching gives an empty list.
            return GetDestinations().Where(destination => destination.ShortName == destinationShortName)
                .SelectMany(destination => GetPublishSummariesForDestination(destination.Id, true)).ToList();
        }

        public IList<string> GetFilesInPublish(string publishId)
        {
            // A null publish id is sent as an empty query value.
            return ((JArray)Send(HttpMethod.Get, "files?PublishId=" + Uri.EscapeDataString(publishId ?? string.Empty))).Select(file => (string)file["Name"]).ToList();
        }

        public PublishDetail GetPublishDetail(string publishId)
        {
            var publish = Send(HttpMethod.Get, "publishes/" + Uri.EscapeDataString(publishId));
            return publish == null ? null : publish.ToObject<PublishDetail>();
        }

        /// <summary>
        /// Adds the publish to the destination (or updates it) and uploads the file into it.
        /// </summary>
        public void UpdateOrAddPublishSummaryWithFile(long destinationId, Publish publish, string fileToShare)
        {
            // This sets the destination on the caller's Publish object itself.
            publish.DestinationId = destinationId;
            var uploadLocation = new UploadLocation(GetDestination(destinationId.ToString()), publish);
            // Blocks the calling thread until the upload finishes. Upload failures surface wrapped
            // in an AggregateException.
            PublishAsset(UploadFileAsync(fileToShare, uploadLocation, CancellationToken.None).Result, uploadLocation, publish.IsPublished);
        }

        /// <summary>
        /// Starts a publish of the video at the destination of that short name, with the host's options, and returns where to upload it.
        /// The file name may lead with the destination's folder (folder/name).
        /// </summary>
        public IUploadLocation BeginPublishingVideo(string fileToExport, string accessToken, string destinationShortName, string fileName, bool share, bool isPublished, bool includeBranding, bool includeGreenScreen, int categoryId)
        {
            // The first destination with that short name is used if several match.
            var destination = GetDestinations().FirstOrDefault(candidate => candidate.ShortName == destinationShortName);
            if (destination == null)
                throw new InvalidOperationException("No destination " + destinationShortName + ".");
            // The split is at the last slash: "clips/2024/intro.mp4" gives folder "clips/2024" and
            // name "intro.mp4". With no slash, the index is -1, the whole text is the name and the
            // folder is null.
            var folderEnd = fileName.LastIndexOf('/');
            var publish = new Publish
            {
                DestinationId = destination.Id,
                FileName = UI.Implementation.FileNameChecker.EnsureDestinationFileExtensionMatchesSource(fileName.Substring(folderEnd + 1), fileToExport),
                PublishFolderId = folderEnd < 0 ? null : fileName.Substring(0, folderEnd),
                IsPublished = isPublished
            };
            // SavePublish merges these into the publish body, so they travel with the first save
            // only.
            var options = new JObject { { "Share", share }, { "IncludeBranding", includeBranding }, { "IncludeGreenScreen", includeGreenScreen }, { "CategoryId", categoryId } };
            // The location holds the publish as the library returned it, id included, not the one
            // built here.
            return new UploadLocation(destination, SavePublish(publish, options, accessToken));
        }

        /// <summary>
        /// Uploads the file to storage and stores it in the library under the location's path.
        /// </summary>
        public async Task<ObsaDexFile> UploadFileAsync(string fileToUpload, IUploadLocation uploadLocation, CancellationToken cancellationToken)
        {
            // A new storage client per upload. The file keeps it in Storage.
            var storageClient = new StorageClient(_accessTokenProvider, _apiBaseUrl);
            ObsaDexFile file;
            long size;
            using (var stream = File.OpenRead(fileToUpload))
            {
                // The size is read while the stream is open. The stream is closed before any
                // library call is made.
                size = stream.Length;
                file = await storageClient.UploadAsync(stream, Path.GetFileName(fileToUpload), cancellationToken).ConfigureAwait(false);
            }

            // The publish's file name wins over the local one, so the stored path matches the name
            // chosen at BeginPublishingVideo.
            var fileName = uploadLocation.Publish != null && !string.IsNullOrEmpty(uploadLocation.Publish.FileName) ? uploadLocation.Publish.FileName : Path.GetFileName(fileToUpload);
            // For destination 42 and folder "clips", this gives "destinations/42/clips/intro.mp4".
            file.Path = uploadLocation.TargetPath + "/" + fileName;
            file.LocalFilePath = fileToUpload;
            file.Storage = storageClient;
            // The blob record is written only after the storage upload has succeeded.
            Send(HttpMethod.Post, "blobs", new BlobInfo { Path = file.Path, FileId = file.Id, ContentUrl = file.ContentUrl, Size = size });
            return file;
        }

        /// <summary>
        /// Puts the uploaded file into the location's publish (made when the location has none) and answers the publish with its preview.
        /// </summary>
        public PublishDetail PublishAsset(ObsaDexFile file, IUploadLocation uploadLocation, bool isPublished)
        {
            // With no publish, a new one is named after the path's last segment:
            // "destinations/42/intro.mp4" gives "intro.mp4".
            var publish = uploadLocation.Publish ?? new Publish { DestinationId = uploadLocation.Destination.Id, FileName = file.Path.Substring(file.Path.LastIndexOf('/') + 1) };
            publish.IsPublished = isPublished;
            // Saved without a destination token. The saved copy supplies the id the file record
            // needs.
            publish = SavePublish(publish, null);
            Send(HttpMethod.Post, "files", new JObject { { "PublishId", publish.Id }, { "Name", publish.FileName }, { "Path", file.Path }, { "FileId", file.Id }, { "ContentUrl", file.ContentUrl } });
            // Null if the library answers 404 for the publish.
            return GetPublishDetail(publish.Id);
        }

        /// <summary>
        /// The file stored under the path, or null when there is none.
        /// </summary>
        public BlobInfo GetBlobInfo(string path)
        {
            var blobs = (JArray)Send(HttpMethod.Get, "blobs?Path=" + Uri.EscapeDataString(path));
            // When several blobs share a path, the first one listed is returned.
            return blobs.Count == 0 ? null : blobs[0].ToObject<BlobInfo>();
        }

        private Publish SavePublish(Publish publish, JObject options, string accessToken = null)
        {
            var body = JObject.FromObject(publish);
            // Option values win over same-named publish properties.
            if (options != null)
                body.Merge(options);
            // A publish without an id is created with POST. One with an id is replaced with PUT.
            var isNew = string.IsNullOrEmpty(publish.Id);
            return Send(isNew ? HttpMethod.Post : HttpMethod.Put, isNew ? "publishes" : "publishes/" + Uri.EscapeDataString(publish.Id), body, accessToken).ToObject<Publish>();
        }

        private static Destination ToDestination(JToken destination)
        {
            // Any other or missing Type deserializes as a plain Destination.
            return FolderDestinationType.Equals((string)destination["Type"]) ? destination.ToObject<FolderDestination>() : destination.ToObject<Destination>();
        }

        private JToken Send(HttpMethod method, string relativeUrl, object body = null, string accessToken = null, Destination destination = null)
        {
            using (var request = new HttpRequestMessage(method, _apiBaseUrl + "library/" + relativeUrl))
            {
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                // Runs on the thread pool, so blocking on Result does not wait for a continuation
                // queued to the caller's context, such as the UI dispatcher.
                var userToken = Task.Run(() => _accessTokenProvider.GetAccessTokenAsync()).Result;
                // Every call goes as the signed-in user. A destination's own token travels in its
                // separate header.
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", userToken.AccessToken);
                if (accessToken != null)
                    request.Headers.Add(DestinationTokenHeader, accessToken);
                // Blocking. Network failures surface as an AggregateException.
                using (var response = HttpClient.SendAsync(request).Result)
                {
                    // Callers read null as "not there".
                    if (response.StatusCode == HttpStatusCode.NotFound)
                        return null;
                    // The destination is null unless the caller passed one.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                        throw new UpdateAuthCredentialsException(destination, "The library refused the credentials.");
                    // Any other failure status throws HttpRequestException.
                    response.EnsureSuccessStatusCode();
                    var text = response.Content.ReadAsStringAsync().Result;
                    // An empty body gives null, the same as a 404.
                    return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
                }
            }
        }
    }
}
