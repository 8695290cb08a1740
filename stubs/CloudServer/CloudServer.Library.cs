// Stand-in for the ObsaDex cloud library's REST surface that SharedLibrary's LibraryClient uses: destinations,
// publishes (with the share address each gets), the files put into publishes and blobs (files stored under a
// library path), each kept per user as it was sent; lists filter on the query's fields; a publish's share address
// leads to its first file's content. A destination has a show address and holds the account token last stored on it:
// a call that sends another (X-Destination-Token) on that destination is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ObsaDex.Stubs
{
    public sealed partial class CloudServer
    {
        private const string Owner = "Owner";
        private const string HeldToken = "HeldToken";

        private readonly Dictionary<string, List<JObject>> _library = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase)
        {
            { "destinations", new List<JObject>() },
            { "publishes", new List<JObject>() },
            { "files", new List<JObject>() },
            { "blobs", new List<JObject>() },
        };

        private long _lastLibraryId;

        [Route("GET", "/library/{collection}")]
        private CloudResponse ListLibraryItems(CloudRequest request)
        {
            lock (_sync)
            {
                var denied = LibraryCollection(request, out var items);
                if (denied != null)
                {
                    return denied;
                }

                var found = items.Where(item => (string)item[Owner] == request.User && request.Query.AllKeys.All(key => key == null || string.Equals(
                    (string)item.GetValue(key, StringComparison.OrdinalIgnoreCase), request.Query[key], StringComparison.OrdinalIgnoreCase)));
                return CloudResponse.Json(200, new JArray(found.Select(Visible)));
            }
        }

        [Route("GET", "/library/{collection}/{id}")]
        private CloudResponse GetLibraryItem(CloudRequest request)
        {
            lock (_sync)
            {
                var denied = LibraryItem(request, out _, out var item);
                return denied ?? CloudResponse.Json(200, Visible(item));
            }
        }

        [Route("POST", "/library/{collection}")]
        private CloudResponse AddLibraryItem(CloudRequest request)
        {
            lock (_sync)
            {
                var denied = LibraryCollection(request, out var items);
                var item = request.Json();
                if (denied != null || item == null)
                {
                    return denied ?? CloudResponse.Error(422, "a JSON object is required");
                }

                var collection = request["collection"].ToLowerInvariant();
                if (collection == "blobs")
                {
                    items.RemoveAll(blob => (string)blob[Owner] == request.User && (string)blob["Path"] == (string)item["Path"]);
                }

                item["Id"] = ++_lastLibraryId;
                item[Owner] = request.User;
                if (collection == "destinations")
                {
                    Held(item);
                }

                if (collection == "publishes")
                {
                    var refused = RefusedDestinationToken(request, _library["destinations"].FirstOrDefault(destination => (string)destination[Owner] == request.User && (string)destination["Id"] == (string)item["DestinationId"]));
                    if (refused != null)
                    {
                        return refused;
                    }

                    item["Preview"] = new JObject { { "LocationPath", BaseUrl + "library/share/" + _lastLibraryId + "/" + Uri.EscapeDataString((string)item["FileName"] ?? "file") } };
                }

                items.Add(item);
                return CloudResponse.Json(201, Visible(item));
            }
        }

        [Route("PUT", "/library/{collection}/{id}")]
        private CloudResponse UpdateLibraryItem(CloudRequest request)
        {
            lock (_sync)
            {
                var denied = LibraryItem(request, out var items, out var item);
                var changes = request.Json();
                if (denied != null || changes == null)
                {
                    return denied ?? CloudResponse.Error(422, "a JSON object is required");
                }

                changes.Remove("Id");
                changes.Remove(Owner);
                changes.Remove("Preview");
                item.Merge(changes);
                if (items == _library["destinations"])
                {
                    Held(item);
                }

                return CloudResponse.Json(200, Visible(item));
            }
        }

        [Route("DELETE", "/library/{collection}/{id}")]
        private CloudResponse RemoveLibraryItem(CloudRequest request)
        {
            lock (_sync)
            {
                var denied = LibraryItem(request, out var items, out var item);
                if (denied != null)
                {
                    return denied;
                }

                items.Remove(item);
                return CloudResponse.Empty(204);
            }
        }

        [Route("GET", "/library/share/{publishId}/{name}")]
        private CloudResponse OpenShare(CloudRequest request)
        {
            lock (_sync)
            {
                var file = _library["files"].FirstOrDefault(candidate => (string)candidate["PublishId"] == request["publishId"]);
                if (file == null || file["ContentUrl"] == null)
                {
                    return CloudResponse.Error(404, "nothing is shared there");
                }

                return new CloudResponse(302, "text/plain", null) { Location = (string)file["ContentUrl"] };
            }
        }

        private CloudResponse LibraryCollection(CloudRequest request, out List<JObject> items)
        {
            items = null;
            if (request.User == null)
            {
                return CloudResponse.Error(401, "a valid bearer token is required");
            }

            if (!_library.TryGetValue(request["collection"], out var all))
            {
                return CloudResponse.Error(404, "no such collection");
            }

            items = all;
            return null;
        }

        private CloudResponse LibraryItem(CloudRequest request, out List<JObject> items, out JObject item)
        {
            item = null;
            var denied = LibraryCollection(request, out items);
            if (denied != null)
            {
                return denied;
            }

            item = items.FirstOrDefault(candidate => (string)candidate[Owner] == request.User && (string)candidate["Id"] == request["id"]);
            if (item == null)
            {
                return CloudResponse.Error(404, "no such item");
            }

            return items == _library["destinations"] ? RefusedDestinationToken(request, item) : null;
        }

        // The destination gets its show address, and holds the account token it was given (a byte array, sent as base64).
        private JObject Held(JObject destination)
        {
            if (destination["Url"] == null || destination["Url"].Type == JTokenType.Null)
            {
                destination["Url"] = BaseUrl + "Destinations/Show/" + destination["Id"];
            }

            if (destination["AccessToken"] != null && destination["AccessToken"].Type == JTokenType.String)
            {
                destination[HeldToken] = Encoding.UTF8.GetString(Convert.FromBase64String((string)destination["AccessToken"]));
            }

            return destination;
        }

        private static CloudResponse RefusedDestinationToken(CloudRequest request, JObject destination)
        {
            var token = request.Headers["X-Destination-Token"];
            var held = destination == null ? null : (string)destination[HeldToken];
            return token == null || held == null || token == held ? null : CloudResponse.Error(401, "the destination's token is refused");
        }

        private static JObject Visible(JObject item)
        {
            var copy = (JObject)item.DeepClone();
            copy.Remove(Owner);
            copy.Remove(HeldToken);
            return copy;
        }
    }
}
