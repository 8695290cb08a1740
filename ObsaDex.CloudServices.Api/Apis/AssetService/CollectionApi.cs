/*
 * Wraps the collection endpoints under api/v2: it lists every collection, creates one and deletes
 * one by name. As with the asset client, arguments are checked synchronously and throw
 * ArgumentException before any request is sent. A JSON RestRequest then goes through the inherited
 * RestClient, and a continuation turns the HTTP status into either the result or a typed
 * exception. Only 200 is treated as success. Creation and deletion complete as plain Tasks with no
 * payload.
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
    using ObsaDex.CloudServices.Api.Apis.Errors;
    using ObsaDex.CloudServices.Api.Apis.Exceptions;
    using ObsaDex.CloudServices.Api.Models.AssetService;
    using ObsaDex.CloudServices.Api.OAuth;
    using ObsaDex.CloudServices.Sdk.Common;
    using ObsaDex.CloudServices.Sdk.Common.RestSharp;

    public class CollectionApi : BaseApi, ICollectionApi
    {
        /// <summary>
        /// Uses the same BaseApi arguments as AssetApi: the token provider, api/v2 and true; the
        /// overload below passes null and false.
        /// </summary>
        public CollectionApi(IOauth2AccessTokenProvider tokenProvider, ApiConfig config)
            : base(tokenProvider, config, "api/v2", true)
        {
        }
        
        public CollectionApi(ApiConfig config)
            : base(null, config, "api/v2", false)
        {
        }

        public Task<List<AssetCollection>> GetAllCollectionsAsync()
        {
            var request = new RestRequest()
            {
                Resource = "collections",
                Method = HttpMethod.Get,
                Serializer = new JsonSerializer()
            };
            request.AddHeader("Accept", "application/json");

            // A 404 for the collection list throws ResourceDoesNotExistException instead of
            // yielding an empty list; any other non-200 status throws
            // UnexpectedServerResponseException.
            return RestClient.ExecuteAsync<List<AssetCollection>>(request).ContinueAndPropagateExceptions(response =>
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

        public Task CreateCollectionAsync(CreateCollectionRequest createRequest)
        {
            if (string.IsNullOrWhiteSpace(createRequest.Name))
            {
                throw new ArgumentException("The collection name cannot be empty");
            }

            // Applies the same lower-case rule as asset creation, so names accepted here also pass
            // the asset check: archive-1 passes, while Archive fails on A.
            if (createRequest.Name.ToCharArray().Any(char.IsUpper))
            {
                throw new ArgumentException("The collection name must contain only lower-case characters");
            }

            // Title and Description must both be non-blank, so a request that carries only a name
            // fails here before any call is made.
            if (string.IsNullOrWhiteSpace(createRequest.Title))
            {
                throw new ArgumentException("The collection title cannot be empty");
            }

            if (string.IsNullOrWhiteSpace(createRequest.Description))
            {
                throw new ArgumentException("The collection description cannot be empty");
            }

            var request = new RestRequest()
            {
                Resource = "collections",
                Method = HttpMethod.Post,
                Serializer = new JsonSerializer()
            };

            request.AddHeader("Accept", "application/json");
            request.AddBody(createRequest);

            // Uses the untyped ExecuteAsync because no response body is deserialized; only the
            // status code is examined.
            return RestClient.ExecuteAsync(request).ContinueAndPropagateExceptions(response =>
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new UnauthorizedException(response.ToErrorString());
                    case HttpStatusCode.Conflict:
                        // The conflict message is built from the requested name rather than from
                        // the server's error text, so it reads, for example, This collection
                        // already exists: archive.
                        throw new ResourceAlreadyExistsException($"This collection already exists: {createRequest.Name}");
                    default:
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new UnexpectedServerResponseException(response.ToErrorString());
                        }
                        break;
                }

                return true;
            });
        }

        public Task DeleteCollectionAsync(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("The collection name cannot be null or empty", "name");
            }

            // The name is placed in the path as given, so the name archive requests
            // collections/archive.
            var request = new RestRequest()
            {
                Resource = $"collections/{name}",
                Method = HttpMethod.Delete,
                Serializer = new JsonSerializer()
            };

            request.AddHeader("Accept", "application/json");

            return RestClient.ExecuteAsync(request).ContinueAndPropagateExceptions(response =>
            {
                // Unlike creation, this handles 404 but not 409, so a conflict on delete is
                // reported as UnexpectedServerResponseException.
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

                // Returns true only to give the continuation a value; callers receive a plain
                // Task.
                return true;
            });
        }
    }
}
