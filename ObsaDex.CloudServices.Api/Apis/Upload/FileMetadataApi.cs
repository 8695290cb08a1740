/*
 * Fetches one file's metadata with an authenticated GET to api/v1/metadata/{fileId}, using a
 * client built once in the constructor, and maps each error status to its own exception type.
 */
namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Errors;
    using Exceptions;
    using OAuth;
    using RestSharp;
    using global::RestSharp.Portable;
    using Sdk.Common;
    using Sdk.Common.RestSharp;

    /// <summary>
    /// Reads a file's metadata (content URL, readiness, thumbnails) from the metadata API.
    /// </summary>
    public class FileMetadataApi
    {
        /// <summary>
        /// A relative path whose {fileId} segment is filled per request, so the id abc becomes
        /// api/v1/metadata/abc under the base URL.
        /// </summary>
        private const string _metadataApiUrl = "api/v1/metadata/{fileId}";

        private readonly IOauth2AccessTokenProvider _oauth2AccessTokenProvider;
        private readonly IRestClient _metadataClient;

        public FileMetadataApi(IOauth2AccessTokenProvider oauth2AccessTokenProvider, Uri metadataApiBaseUrl)
        {
            _oauth2AccessTokenProvider = oauth2AccessTokenProvider;
            _metadataClient = RestClientFactory.Create(metadataApiBaseUrl);
        }

        public async Task<MetadataResponse> GetAsync(string fileId)
        {
            // Rejects null, empty and whitespace ids before any request goes out, so no call is
            // made with an empty segment.
            if (string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");
            }

            var request = new RestRequest(_metadataApiUrl, HttpMethod.Get);
            request.AddUrlSegment("fileId", fileId);
            request.AddHeader("Accept", "application/json");

            // The token provider is passed with each call, so the request is authenticated when it
            // runs; ConfigureAwait(false) keeps the continuation off the caller's context.
            var response = await _metadataClient.AuthenticateAndExecuteTaskAsync<MetadataResponse>(request, _oauth2AccessTokenProvider).ConfigureAwait(false);
            // A 200 returns the deserialized body; 401, 403 and 404 map to UnauthorizedException,
            // ForbiddenException and IdNotFoundException; any other status, such as 500, raises
            // UnexpectedServerResponseException with the response attached.
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return response.Data;
                case HttpStatusCode.Unauthorized:
                    throw new UnauthorizedException(response.ToErrorString());
                case HttpStatusCode.Forbidden:
                    throw new ForbiddenException(response.ToErrorString());
                case HttpStatusCode.NotFound:
                    throw new IdNotFoundException(response.ToErrorString());
                default:
                    throw new UnexpectedServerResponseException(response.ToErrorString(), response);
            }
        }
    }
}
