// Stand-in for the ObsaDex presentation service (api/v1): shares updated to point at an uploaded file with a privacy,
// and media records posted for uploaded videos. Both need a bearer token and files of that user.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ObsaDex.Stubs
{
    public sealed partial class CloudServer
    {
        private static readonly string[] Privacies = { "public", "unlisted", "private" };

        /// <summary>The shares as last updated, by hash.</summary>
        public Dictionary<string, JObject> Shares { get; } = new Dictionary<string, JObject>();

        /// <summary>The media records posted, in order.</summary>
        public List<JObject> Media { get; } = new List<JObject>();

        [Route("PUT", "/api/v1/shares/{hash}")]
        private CloudResponse UpdateShare(CloudRequest request)
        {
            var body = request.Json();
            lock (_sync)
            {
                var denied = Access(request, Str(body, "fileId") ?? string.Empty, out _);
                if (denied != null)
                {
                    return denied.Status == 401 ? denied : CloudResponse.Error(422, "fileId must name a file of this user");
                }

                if (System.Array.IndexOf(Privacies, Str(body, "privacy")) < 0)
                {
                    return CloudResponse.Error(422, "privacy must be one of " + string.Join(", ", Privacies));
                }

                Shares[request["hash"]] = body;
                return CloudResponse.Json(200, body);
            }
        }

        [Route("POST", "/api/v1/media")]
        private CloudResponse PostMedia(CloudRequest request)
        {
            var body = request.Json();
            lock (_sync)
            {
                var denied = Access(request, Str(body, "videoId") ?? string.Empty, out _);
                if (denied != null)
                {
                    return denied.Status == 401 ? denied : CloudResponse.Error(422, "videoId must name a file of this user");
                }

                if (string.IsNullOrWhiteSpace(Str(body, "title")))
                {
                    return CloudResponse.Error(422, "a title is required");
                }

                Media.Add(body);
                return CloudResponse.Json(201, body);
            }
        }
    }
}
