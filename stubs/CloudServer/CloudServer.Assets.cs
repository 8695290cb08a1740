// Stand-in for the ObsaDex asset service (api/v2): named collections, each owned by the user who made it, holding
// assets with a generated key. Reads are open; changes need a bearer token and, for a collection's content, its owner.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaDex.Stubs
{
    public sealed partial class CloudServer
    {
        private readonly Dictionary<string, AssetCollectionRecord> _collections = new Dictionary<string, AssetCollectionRecord>();

        [Route("GET", "/api/v2/collections")]
        private CloudResponse GetCollections(CloudRequest request)
        {
            lock (_sync)
            {
                return CloudResponse.Json(200, _collections.Values.Select(c => new { name = c.Name, title = c.Title, description = c.Description }));
            }
        }

        [Route("POST", "/api/v2/collections")]
        private CloudResponse CreateCollection(CloudRequest request)
        {
            var body = request.Json();
            var name = Str(body, "name");
            lock (_sync)
            {
                if (request.User == null)
                {
                    return CloudResponse.Error(401, "a valid bearer token is required");
                }

                if (string.IsNullOrWhiteSpace(name) || name.Any(char.IsUpper))
                {
                    return CloudResponse.Error(422, "a lower-case collection name is required");
                }

                if (_collections.ContainsKey(name))
                {
                    return CloudResponse.Error(409, "the collection exists: " + name);
                }

                _collections[name] = new AssetCollectionRecord { Name = name, Title = Str(body, "title"), Description = Str(body, "description"), Owner = request.User };
                return CloudResponse.Json(200, new { name });
            }
        }

        [Route("DELETE", "/api/v2/collections/{name}")]
        private CloudResponse DeleteCollection(CloudRequest request)
        {
            lock (_sync)
            {
                var denied = CollectionAccess(request, request["name"], out var collection);
                if (denied == null)
                {
                    _collections.Remove(collection.Name);
                }

                return denied ?? CloudResponse.Empty(200);
            }
        }

        [Route("GET", "/api/v2/assets/{collection}")]
        private CloudResponse GetAssets(CloudRequest request)
        {
            var filter = request.Query["filter"];
            lock (_sync)
            {
                if (!_collections.TryGetValue(request["collection"], out var collection))
                {
                    return CloudResponse.Error(404, "no such collection");
                }

                var assets = collection.Assets.Values.Where(a => string.IsNullOrEmpty(filter) || a.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0);
                return CloudResponse.Json(200, assets.ToList());
            }
        }

        [Route("GET", "/api/v2/assets/{collection}/{key}")]
        private CloudResponse GetAsset(CloudRequest request)
        {
            lock (_sync)
            {
                return _collections.TryGetValue(request["collection"], out var collection) && collection.Assets.TryGetValue(request["key"], out var asset)
                    ? CloudResponse.Json(200, asset)
                    : CloudResponse.Error(404, "no such asset");
            }
        }

        [Route("POST", "/api/v2/assets")]
        private CloudResponse CreateAsset(CloudRequest request)
        {
            var body = request.Json();
            var name = Str(body, "name");
            lock (_sync)
            {
                var denied = CollectionAccess(request, Str(body, "collectionName") ?? string.Empty, out var collection);
                if (denied != null)
                {
                    return denied;
                }

                if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(Str(body, "content")))
                {
                    return CloudResponse.Error(422, "an asset needs a name and content");
                }

                if (collection.Assets.Values.Any(a => a.Name == name))
                {
                    return CloudResponse.Error(409, "the collection holds an asset named " + name);
                }

                var asset = new AssetRecord { Key = NewId(), CollectionName = collection.Name, Name = name, Content = Str(body, "content") };
                collection.Assets[asset.Key] = asset;
                return CloudResponse.Json(200, asset);
            }
        }

        [Route("DELETE", "/api/v2/assets/{collection}/{key}")]
        private CloudResponse DeleteAsset(CloudRequest request)
        {
            lock (_sync)
            {
                var denied = CollectionAccess(request, request["collection"], out var collection);
                if (denied != null)
                {
                    return denied;
                }

                return collection.Assets.Remove(request["key"]) ? CloudResponse.Empty(200) : CloudResponse.Error(404, "no such asset");
            }
        }

        // Caller holds _sync. Answers 401, 404 or 403 for a request that may not change the collection, null when it may.
        private CloudResponse CollectionAccess(CloudRequest request, string name, out AssetCollectionRecord collection)
        {
            collection = null;
            if (request.User == null)
            {
                return CloudResponse.Error(401, "a valid bearer token is required");
            }

            if (!_collections.TryGetValue(name, out collection))
            {
                return CloudResponse.Error(404, "no such collection: " + name);
            }

            return collection.Owner == request.User ? null : CloudResponse.Error(403, "the collection belongs to another user");
        }

        private sealed class AssetCollectionRecord
        {
            public string Name;
            public string Title;
            public string Description;
            public string Owner;
            public readonly Dictionary<string, AssetRecord> Assets = new Dictionary<string, AssetRecord>();
        }

        private sealed class AssetRecord
        {
            public string Key { get; set; }
            public string CollectionName { get; set; }
            public string Name { get; set; }
            public string Content { get; set; }
        }
    }
}
