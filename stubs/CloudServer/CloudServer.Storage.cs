// Stand-in for the ObsaDex storage API v6 and the metadata API: files made plain, as supporting files, from a URL,
// from a destination's publish or as copies; chunked uploads completed when every expected chunk arrived; content
// served under /content/{fileId}/{fileName}; owners, deletes and the 401/403/404/422 answers the service gives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace ObsaDex.Stubs
{
    public sealed partial class CloudServer
    {
        private static readonly string[] SupportingFileTypes = { "thumbnail", "xmp", "encodedMedia" };

        private readonly Dictionary<string, StoredFile> _files = new Dictionary<string, StoredFile>();
        private readonly Dictionary<string, byte[]> _blobs = new Dictionary<string, byte[]>();
        private readonly HashSet<long> _chunksToLose = new HashSet<long>();
        private readonly Dictionary<string, KeyValuePair<string, byte[]>> _publishes = new Dictionary<string, KeyValuePair<string, byte[]>>();

        /// <summary>The next chunk received with this index is answered as stored but dropped.</summary>
        public void LoseChunkOnce(long index)
        {
            lock (_sync)
            {
                _chunksToLose.Add(index);
            }
        }

        /// <summary>Holds a published file of a destination, which storage can then make a file from.</summary>
        public void AddPublish(string destinationId, string publishId, string fileName, byte[] content)
        {
            lock (_sync)
            {
                _publishes[destinationId + "/" + publishId] = new KeyValuePair<string, byte[]>(fileName, content);
            }
        }

        /// <summary>The ids of the files that exist now.</summary>
        public List<string> FileIds
        {
            get
            {
                lock (_sync)
                {
                    return _files.Keys.ToList();
                }
            }
        }

        [Route("POST", "/v6/files")]
        private CloudResponse CreateFile(CloudRequest request)
        {
            var body = request.Json();
            if (request.User == null)
            {
                return CloudResponse.Error(401, "a valid bearer token is required");
            }

            if (body == null)
            {
                return CloudResponse.Error(422, "a JSON body is required");
            }

            var fileUrl = Str(body, "fileUrl");
            if (fileUrl != null)
            {
                return CreateFileFromUrl(request.User, fileUrl, Str(body, "filename"));
            }

            lock (_sync)
            {
                var sourceId = Str(body, "fileId");
                var destinationId = Str(body, "destinationId");
                if (sourceId != null)
                {
                    var denied = Access(request, sourceId, out var source);
                    if (denied != null)
                    {
                        return denied;
                    }

                    return source.Complete ? NewFile(request.User, source.FileName, source.Content) : CloudResponse.Error(422, "the file to copy is not complete");
                }

                if (destinationId != null)
                {
                    if (!_publishes.TryGetValue(destinationId + "/" + Str(body, "publishId"), out var publish))
                    {
                        return CloudResponse.Error(404, "no such destination or publish");
                    }

                    return NewFile(request.User, publish.Key, publish.Value);
                }

                var fileName = Str(body, "fileName");
                return string.IsNullOrWhiteSpace(fileName) ? CloudResponse.Error(422, "fileName, fileUrl, fileId or destinationId is required") : NewFile(request.User, fileName, null);
            }
        }

        [Route("POST", "/v6/files/{id}/{type}")]
        private CloudResponse CreateSupportingFile(CloudRequest request)
        {
            var fileName = Str(request.Json(), "fileName");
            lock (_sync)
            {
                var denied = Access(request, request["id"], out var parent);
                if (denied != null)
                {
                    return denied;
                }

                if (!SupportingFileTypes.Contains(request["type"]) || string.IsNullOrWhiteSpace(fileName))
                {
                    return CloudResponse.Error(422, "a supporting file needs a known type and a fileName");
                }

                var response = NewFile(request.User, fileName, null, out var file);
                file.ParentId = parent.Id;
                file.Type = request["type"];
                return response;
            }
        }

        [Route("PUT", "/v6/files/{id}")]
        private CloudResponse PutFile(CloudRequest request)
        {
            var parts = request.IsMultipart ? request.Parts() : null;
            var body = request.IsMultipart ? null : request.Json();
            lock (_sync)
            {
                var denied = Access(request, request["id"], out var file);
                if (denied != null)
                {
                    return denied;
                }

                if (body != null)
                {
                    var newOwner = Str(body, "obsaDexId");
                    if (string.IsNullOrWhiteSpace(newOwner))
                    {
                        return CloudResponse.Error(422, "obsaDexId is required");
                    }

                    file.Owner = newOwner;
                    return CloudResponse.Json(200, MetadataOf(file));
                }

                var chunks = new Dictionary<long, byte[]>();
                foreach (var part in parts ?? new Dictionary<string, byte[]>())
                {
                    long index;
                    if (part.Key == "chunkData" && parts.ContainsKey("chunkIndex") && long.TryParse(System.Text.Encoding.UTF8.GetString(parts["chunkIndex"]), out index)
                        || part.Key.StartsWith("chunkData.") && long.TryParse(part.Key.Substring(10), out index))
                    {
                        chunks[index] = part.Value;
                    }
                }

                if (chunks.Count == 0)
                {
                    return CloudResponse.Error(422, "a form with chunkIndex and chunkData, or chunkData.N parts, is required");
                }

                foreach (var chunk in chunks)
                {
                    if (!_chunksToLose.Remove(chunk.Key))
                    {
                        file.Chunks[chunk.Key] = chunk.Value;
                    }
                }

                return CloudResponse.Empty(204);
            }
        }

        [Route("POST", "/v6/files/{id}/complete")]
        private CloudResponse CompleteFile(CloudRequest request)
        {
            var expected = request.Json()?["chunks"] as JArray;
            lock (_sync)
            {
                var denied = Access(request, request["id"], out var file);
                if (denied != null)
                {
                    return denied;
                }

                if (expected == null)
                {
                    return CloudResponse.Error(422, "the expected chunks are required");
                }

                var chunks = expected.Select(c => new { index = (long)c["index"], sizeInBytes = (int)c["sizeInBytes"] }).ToList();
                var missing = chunks.Where(c => !file.Chunks.TryGetValue(c.index, out var bytes) || bytes.Length != c.sizeInBytes).ToList();
                if (missing.Count > 0)
                {
                    return CloudResponse.Json(409, new { missingChunks = missing });
                }

                Store(file, chunks.SelectMany(c => file.Chunks[c.index]).ToArray());
                return CloudResponse.Json(201, new { fileId = file.Id, fileUri = ContentUrl(file) });
            }
        }

        [Route("GET", "/v6/files/{id}")]
        private CloudResponse GetFile(CloudRequest request)
        {
            lock (_sync)
            {
                return Access(request, request["id"], out var file) ?? CloudResponse.Json(200, MetadataOf(file));
            }
        }

        [Route("DELETE", "/v6/files/{id}")]
        private CloudResponse DeleteFile(CloudRequest request)
        {
            lock (_sync)
            {
                var denied = Access(request, request["id"], out var file);
                if (denied != null)
                {
                    return denied;
                }

                _files.Remove(file.Id);
                foreach (var path in _blobs.Keys.Where(k => k.StartsWith(file.Id + "/")).ToList())
                {
                    _blobs.Remove(path);
                }

                return CloudResponse.Empty(202);
            }
        }

        // The metadata API: content URL, readiness and the thumbnails made so far.
        [Route("GET", "/api/v1/metadata/{id}")]
        private CloudResponse GetMetadata(CloudRequest request)
        {
            lock (_sync)
            {
                var denied = Access(request, request["id"], out var file);
                if (denied != null)
                {
                    return denied;
                }

                var thumbnails = file.Thumbnails.Where(t => t.Made).Select(t => new { fileId = file.Id, folder = t.Folder, fileName = t.FileName, url = BaseUrl + "content/" + EscapePath(ThumbnailPath(file, t)) });
                return CloudResponse.Json(200, new { id = file.Id, contentUrl = ContentUrl(file), isReady = file.Complete, uploadDateTime = file.Created, viewCount = 0, metadata = new object[0], thumbnails });
            }
        }

        // Public content: files once complete, and the thumbnails made beside them.
        [Route("GET", "/content/{*path}")]
        private CloudResponse GetContent(CloudRequest request)
        {
            lock (_sync)
            {
                return _blobs.TryGetValue(request["path"], out var bytes) ? new CloudResponse(200, "application/octet-stream", bytes) : CloudResponse.Error(404, "no such content");
            }
        }

        private CloudResponse CreateFileFromUrl(string user, string fileUrl, string fileName)
        {
            byte[] content;
            try
            {
                using (var client = new HttpClient())
                {
                    content = client.GetByteArrayAsync(fileUrl).Result;
                }
            }
            catch (Exception e)
            {
                return CloudResponse.Error(422, "could not fetch " + fileUrl + ": " + e.GetBaseException().Message);
            }

            lock (_sync)
            {
                return NewFile(user, string.IsNullOrWhiteSpace(fileName) ? new Uri(fileUrl).Segments.Last() : fileName, content);
            }
        }

        // Caller holds _sync. Answers 401, 404 or 403 for a request that may not touch the file, null when it may.
        private CloudResponse Access(CloudRequest request, string fileId, out StoredFile file) =>
            OwnerOnly(request, _files.TryGetValue(fileId, out file), file?.Owner, "file " + fileId);

        // Caller holds _sync. 401 without a user, 422 when the id names no file of the user, null when it does.
        private CloudResponse OwnFile(CloudRequest request, string fileId, string field)
        {
            var denied = Access(request, fileId ?? string.Empty, out _);
            return denied == null || denied.Status == 401 ? denied : CloudResponse.Error(422, field + " must name a file of this user");
        }

        private static CloudResponse OwnerOnly(CloudRequest request, bool exists, string owner, string what)
        {
            if (request.User == null)
            {
                return CloudResponse.Error(401, "a valid bearer token is required");
            }

            if (!exists)
            {
                return CloudResponse.Error(404, "no such " + what);
            }

            return owner == request.User ? null : CloudResponse.Error(403, "the " + what + " belongs to another user");
        }

        // Caller holds _sync. A new file, complete at once when its content is given.
        private CloudResponse NewFile(string owner, string fileName, byte[] content) => NewFile(owner, fileName, content, out _);

        private CloudResponse NewFile(string owner, string fileName, byte[] content, out StoredFile file)
        {
            file = new StoredFile { Id = NewId(), Owner = owner, FileName = fileName, Created = DateTime.UtcNow };
            _files.Add(file.Id, file);
            if (content != null)
            {
                Store(file, content);
            }

            return CloudResponse.Json(200, new { fileId = file.Id, fileUri = ContentUrl(file) });
        }

        private void Store(StoredFile file, byte[] content)
        {
            file.Content = content;
            _blobs[file.Id + "/" + file.FileName] = content;
            MakeThumbnails(file);
        }

        private object MetadataOf(StoredFile file) => new
        {
            fileId = file.Id,
            fileName = file.FileName,
            obsaDexId = file.Owner,
            parentId = file.ParentId,
            type = file.Type,
            contentUri = ContentUrl(file),
            isComplete = file.Complete
        };

        private string ContentUrl(StoredFile file) => BaseUrl + "content/" + EscapePath(file.Id + "/" + file.FileName);

        private static string EscapePath(string path) => string.Join("/", path.Split('/').Select(Uri.EscapeDataString));

        private static string Str(JObject body, string name) => (string)body?.GetValue(name, StringComparison.OrdinalIgnoreCase);

        private sealed class StoredFile
        {
            public string Id;
            public string Owner;
            public string FileName;
            public string ParentId;
            public string Type;
            public DateTime Created;
            public byte[] Content;
            public readonly Dictionary<long, byte[]> Chunks = new Dictionary<long, byte[]>();
            public readonly List<ThumbnailRecord> Thumbnails = new List<ThumbnailRecord>();

            public bool Complete => Content != null;
        }
    }
}
