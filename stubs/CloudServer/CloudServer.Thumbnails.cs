// Stand-in for the ObsaDex thumbnail service (POST api/v2): accepts a request for thumbnails of a file (202) and
// makes each one beside the file's content once the file is complete.
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ObsaDex.Stubs
{
    public sealed partial class CloudServer
    {
        [Route("POST", "/api/v2")]
        private CloudResponse RequestThumbnails(CloudRequest request)
        {
            var body = request.Json();
            var requested = body?.GetValue("thumbnails", StringComparison.OrdinalIgnoreCase) as JArray;
            lock (_sync)
            {
                var denied = Access(request, Str(body, "fileId") ?? string.Empty, out var file);
                if (denied != null)
                {
                    return denied;
                }

                if (requested == null || requested.Count == 0 || requested.Any(t => string.IsNullOrWhiteSpace(Str(t as JObject, "fileName"))))
                {
                    return CloudResponse.Error(422, "thumbnails, each with a fileName, are required");
                }

                file.Thumbnails.AddRange(requested.Select(t => new ThumbnailRecord { Folder = Str((JObject)t, "folder"), FileName = Str((JObject)t, "fileName") }));
                if (file.Complete)
                {
                    MakeThumbnails(file);
                }

                return CloudResponse.Empty(202);
            }
        }

        // Caller holds _sync.
        private void MakeThumbnails(StoredFile file)
        {
            foreach (var thumbnail in file.Thumbnails.Where(t => !t.Made))
            {
                _blobs[ThumbnailPath(file, thumbnail)] = Encoding.UTF8.GetBytes("thumbnail of " + file.FileName + " (" + file.Content.Length + " bytes)");
                thumbnail.Made = true;
            }
        }

        private static string ThumbnailPath(StoredFile file, ThumbnailRecord thumbnail) =>
            file.Id + "/" + (string.IsNullOrWhiteSpace(thumbnail.Folder) ? string.Empty : thumbnail.Folder + "/") + thumbnail.FileName;

        private sealed class ThumbnailRecord
        {
            public string Folder;
            public string FileName;
            public bool Made;
        }
    }
}
