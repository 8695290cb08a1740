/*
 * Requests thumbnail generation from a thumbnail service and builds Thumbnail objects pointing to
 * where the results will be stored. Each thumbnail's URL is derived from the source file's
 * ContentUrl, fetched through FileMetadataApi, by cutting off the last path segment and appending
 * the optional folder and the file name. The generation POST is sent only after all URLs are
 * built, and it is expected to return 202 because the work runs in the background. The returned
 * objects may therefore not exist yet, and their IsReadyAsync can be polled.
 */
namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Exceptions;
    using Models;
    using OAuth;
    using RestSharp;
    using global::RestSharp.Portable;
    using Sdk.Common.RestSharp;

    public class ThumbnailApi : IThumbnailApi
    {
        /// <summary>
        /// Two separate base URLs are used: the thumbnail client posts to one and the metadata
        /// lookups go to the other, both with the same token provider.
        /// </summary>
        public ThumbnailApi(Uri thumbnailApiBaseUrl, Uri metadataApiBaseUrl, IOauth2AccessTokenProvider oauth2AccessTokenProvider)
        {
            _oauth2AccessTokenProvider = oauth2AccessTokenProvider;
            _thumbnailClient = RestClientFactory.Create(thumbnailApiBaseUrl);
            _fileMetadataApi = new FileMetadataApi(_oauth2AccessTokenProvider, metadataApiBaseUrl);
        }

        /// <summary>
        /// Wraps the single request in a one-item list. Single fits because the batch path returns
        /// exactly one Thumbnail per requested item.
        /// </summary>
        public async Task<IThumbnail> CreateThumbnailAsync(string fileId, ThumbnailRequestInfo thumbnailRequestInfo)
        {
            var thumbnails = await CreateThumbnailsAsync(fileId, new List<ThumbnailRequestInfo> {thumbnailRequestInfo})
                .ConfigureAwait(false);
            return thumbnails.Single();
        }

        public Task<IEnumerable<IThumbnail>> CreateThumbnailsAsync(string fileId,
            IEnumerable<ThumbnailRequestInfo> thumbnailRequests)
        {
            return CreateThumbnailsAsync(new ThumbnailRequest(fileId, thumbnailRequests.ToList()));
        }

        /// <summary>
        /// All URL lookups happen before the POST, so a metadata failure throws before any
        /// generation is requested. Each requested thumbnail triggers its own metadata fetch.
        /// </summary>
        public async Task<IEnumerable<IThumbnail>> CreateThumbnailsAsync(ThumbnailRequest thumbnailRequest)
        {
            var restRequest = new RestRequest(_thumbnailApiUrl, HttpMethod.Post);
            restRequest.AddHeader("Accept", "application/json");
            restRequest.AddJsonBody(thumbnailRequest);
            var thumbnails = new List<IThumbnail>();
            foreach (var thumbnail in thumbnailRequest.Thumbnails)
            {
                var thumbnailUrl = await GetThumbnailUrlAsync(thumbnailRequest.FileId, thumbnail.Folder, thumbnail.FileName).ConfigureAwait(false);
                thumbnails.Add(new Thumbnail(thumbnailUrl.AbsoluteUri)
                {
                    FileId = thumbnailRequest.FileId,
                    Folder = thumbnail.Folder,
                    FileName = thumbnail.FileName
                });
            }

            // The precomputed thumbnails are returned only if this response is 202. Any other
            // status throws inside HandleErrorResponses.
            var response = await _thumbnailClient.AuthenticateAndExecuteTaskAsync(restRequest, _oauth2AccessTokenProvider).ConfigureAwait(false);

            HandleErrorResponses(response, thumbnailRequest.FileId);

            return thumbnails;
        }

        /// <summary>
        /// Builds a Thumbnail for an existing location without contacting the thumbnail service;
        /// only the metadata lookup is made.
        /// </summary>
        public async Task<IThumbnail> GetThumbnailAsync(string fileId, string folder, string fileName)
        {
            var thumbnailUrl = await GetThumbnailUrlAsync(fileId, folder, fileName).ConfigureAwait(false);

            return new Thumbnail(thumbnailUrl.AbsoluteUri)
            {
                FileId = fileId,
                Folder = folder,
                FileName = fileName
            };
        }

        private async Task<Uri> GetThumbnailUrlAsync(string fileId, string folder, string fileName)
        {
            var blobContainerUrlStr = await GetRootBlobContainerUrlAsync(fileId).ConfigureAwait(false);

            if (!string.IsNullOrWhiteSpace(folder))
            {
                return new Uri(new Uri(blobContainerUrlStr), $"{folder}/{fileName}");
            }

            return new Uri(new Uri(blobContainerUrlStr), fileName);
        }

        /// <summary>
        /// Only 202 passes. Unlisted statuses, including other success codes, become a generic
        /// ThumbnailApiException naming the file id.
        /// </summary>
        private static void HandleErrorResponses(IRestResponse response, string fileId)
        {
            switch (response.StatusCode)
            {
                //We are requesting the a thumbnail to be generated in an asynchronous (background) process. 
                //Thus we do not expect a 201; we expect a 202 when we make a request successfully.
                case HttpStatusCode.Accepted:
                    break;

                    case HttpStatusCode.Unauthorized:
                    throw new Errors.UnauthorizedException(response.ToErrorString());

                    case ObsaDexStorageApi.UnprocessableEntity:
                    throw new RequestFormatException(response.ToErrorString());

                case HttpStatusCode.NotFound:
                    throw new IdNotFoundException(response.ToErrorString());

                case HttpStatusCode.Forbidden:
                    throw new ForbiddenException(response.ToErrorString());

                default:
                    throw new ThumbnailApiException($"Failure occured while creating thumbnail for file id : {fileId}");
            }
        }

        private async Task<string> GetRootBlobContainerUrlAsync(string fileId)
        {
            var metadataResponse = await _fileMetadataApi.GetAsync(fileId).ConfigureAwait(false);

            var contentUri = metadataResponse.ContentUrl;

            // Get the last path component and truncate at its index
            return contentUri.AbsoluteUri.Remove(contentUri.AbsoluteUri.Length - contentUri.Segments.Last().Length);
        }

        #region Fields

        private readonly IOauth2AccessTokenProvider _oauth2AccessTokenProvider;
        private readonly IRestClient _thumbnailClient;
        private readonly FileMetadataApi _fileMetadataApi;

        /// <summary>
        /// Relative path resolved against the thumbnail base URL for the generation POST.
        /// </summary>
        private const string _thumbnailApiUrl = "api/v2";

        #endregion
    }
}
