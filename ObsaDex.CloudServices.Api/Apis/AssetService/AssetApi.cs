/*
 * Wraps the asset endpoints under api/v2 with typed asynchronous calls that fetch one asset, list
 * a collection's assets with an optional filter, create an asset and delete one. Each method
 * checks its arguments first and throws ArgumentException synchronously, before any Task exists.
 * It then builds a JSON RestRequest and sends it through the RestClient inherited from BaseApi. A
 * continuation maps the HTTP status: 404 becomes ResourceDoesNotExistException, other failures
 * become UnexpectedServerResponseException or a more specific error, and 200 yields the
 * deserialized body. The methods share no state beyond that client.
 */
namespace ObsaDex.CloudServices.Api.Apis.AssetService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using global::RestSharp.Portable;
    using global::RestSharp.Portable.Serializers;
    using ObsaDex.CloudServices.Api.Apis.Exceptions;
    using ObsaDex.CloudServices.Api.Models.AssetService;
    using ObsaDex.CloudServices.Api.OAuth;
    using ObsaDex.CloudServices.Sdk.Common;
    using ObsaDex.CloudServices.Sdk.Common.RestSharp;

    public class AssetApi : BaseApi, IAssetApi
    {
        /// <summary>
        /// Passes the token provider, the api/v2 base path and true to BaseApi; AssetApiFactory
        /// uses this overload when a token provider is supplied.
        /// </summary>
        public AssetApi(IOauth2AccessTokenProvider tokenProvider, ApiConfig config)
            : base(tokenProvider, config, "api/v2", true)
        {
        }
        
        /// <summary>
        /// Passes a null token provider and false to BaseApi, so the base class is given no token
        /// source.
        /// </summary>
        public AssetApi(ApiConfig config)
            : base(null, config, "api/v2", false)
        {
        }

        public Task<Asset> GetAssetAsync(string collectionName, string assetKey)
        {
            // These checks run before the request is built, and the method is not async, so bad
            // input raises ArgumentException directly to the caller rather than through the
            // returned Task.
            if (string.IsNullOrWhiteSpace(collectionName))
            {
                throw new ArgumentException("The collection name cannot be null or empty", "collectionName");
            }

            if (string.IsNullOrWhiteSpace(assetKey))
            {
                throw new ArgumentException("The asset key cannot be null or empty", "assetKey");
            }

            var request = new RestRequest
            {
                Resource = $"assets/{collectionName}/{assetKey}",
                Method = HttpMethod.Get,
                Serializer = new JsonSerializer()
            };
            request.AddHeader("Accept", "application/json");

            // Only 200 counts as success; 404 is split out so callers can tell a missing asset
            // from other failures, and any other code becomes UnexpectedServerResponseException.
            return RestClient.ExecuteAsync<Asset>(request).ContinueAndPropagateExceptions(response =>
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new ResourceDoesNotExistException(response.ToErrorString());
                }

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new UnexpectedServerResponseException(response.ToErrorString());
                }

                return response.Data;
            });
        }

        public Task<List<Asset>> GetAssetsInCollectionAsync(string collectionName, string filter = null)
        {
            if (string.IsNullOrWhiteSpace(collectionName))
            {
                throw new ArgumentException("The collection name cannot be null or empty", "collectionName");
            }

            var resource = $"assets/{collectionName}";
            // A whitespace-only filter is dropped as if none were given; otherwise it is escaped,
            // so a filter such as a b&c is sent as a%20b%26c and cannot break the query string.
            if (!string.IsNullOrWhiteSpace(filter))
            {
                resource = $"{resource}?filter={Uri.EscapeDataString(filter)}";
            }

            var request = new RestRequest()
            {
                Resource = resource,
                Method = HttpMethod.Get,
                Serializer = new JsonSerializer()
            };
            request.AddHeader("Accept", "application/json");

            return RestClient.ExecuteAsync<List<Asset>>(request).ContinueAndPropagateExceptions(response =>
            {
                // A missing collection surfaces as ResourceDoesNotExistException rather than as an
                // empty list.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new ResourceDoesNotExistException(response.ToErrorString());
                }

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new UnexpectedServerResponseException(response.ToErrorString());
                }

                return response.Data;
            });
        }

        public Task<Asset> CreateAssetAsync(CreateAssetRequest createRequest)
        {
            if (string.IsNullOrWhiteSpace(createRequest.CollectionName))
            {
                throw new ArgumentException("The collection name cannot be null or empty");
            }

            // Rejects any upper-case letter while allowing digits and punctuation: my-docs2
            // passes, while myDocs fails on D. This runs after the whitespace check, so
            // CollectionName is known to be non-null here.
            if (createRequest.CollectionName.ToCharArray().Any(char.IsUpper))
            {
                throw new ArgumentException("The collection name must contain only lower-case characters");
            }

            if (string.IsNullOrWhiteSpace(createRequest.Name))
            {
                throw new ArgumentException("The asset name cannot be null or empty");
            }

            if (string.IsNullOrWhiteSpace(createRequest.Content))
            {
                throw new ArgumentException("The asset content cannot be null or empty");
            }

            var request = new RestRequest
            {
                Resource = "assets",
                Method = HttpMethod.Post,
                Serializer = new JsonSerializer()
            };

            request.AddHeader("Accept", "application/json");
            // The whole CreateAssetRequest becomes the JSON body through the JsonSerializer set on
            // the request.
            request.AddBody(createRequest);

            return RestClient.ExecuteAsync<Asset>(request).ContinueAndPropagateExceptions(response =>
            {
                // Unauthorized, NotFound and Conflict each map to their own exception. In the
                // default branch only 200 falls through to return the deserialized asset, so any
                // other status, including other 2xx codes, throws
                // UnexpectedServerResponseException.
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        // Fully qualified because this file imports the Exceptions namespace but
                        // not Errors.
                        throw new Apis.Errors.UnauthorizedException(response.ToErrorString());
                    case HttpStatusCode.NotFound:
                        throw new ResourceDoesNotExistException(response.ToErrorString());
                    case HttpStatusCode.Conflict:
                        throw new ResourceAlreadyExistsException(response.ToErrorString());
                    default:
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new UnexpectedServerResponseException(response.ToErrorString());
                        }
                        break;
                }

                return response.Data;
            });
        }

        public Task DeleteAssetAsync(string collectionName, string assetKey)
        {
            if (string.IsNullOrWhiteSpace(collectionName))
            {
                throw new ArgumentException("The collection name cannot be null or empty", "collectionName");
            }

            if (string.IsNullOrWhiteSpace(assetKey))
            {
                throw new ArgumentException("The asset key cannot be null or empty", "assetKey");
            }

            var request = new RestRequest()
            {
                Resource = $"assets/{collectionName}/{assetKey}",
                Method = HttpMethod.Delete,
                Serializer = new JsonSerializer()
            };

            request.AddHeader("Accept", "application/json");

            // Uses the untyped ExecuteAsync because no response body is deserialized here; only
            // the status code is examined.
            return RestClient.ExecuteAsync(request).ContinueAndPropagateExceptions(response =>
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new Apis.Errors.UnauthorizedException(response.ToErrorString());
                    case HttpStatusCode.NotFound:
                        throw new ResourceDoesNotExistException(response.ToErrorString());
                    default:
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new UnexpectedServerResponseException(response.ToErrorString());
                        }
                        break;
                }

                // The true value only gives the continuation a result; the method's plain Task
                // return type does not expose it to callers.
                return true;
            });
        }
    }
}
