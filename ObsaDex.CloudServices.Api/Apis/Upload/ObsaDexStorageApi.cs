/*
 * Wraps the storage service's REST endpoints under the /v6 path: creating files, sending chunks,
 * completing uploads, copying, deleting, reading metadata and changing a file's owner. Each public
 * method checks its arguments synchronously, builds a RestRequest and sends it through the shared
 * client. The returned task is continued with HandleErrorResponses, which turns any status outside
 * the expected set into a typed exception. The FileId in a NewResult is the id that the chunk,
 * complete, metadata and delete methods address. Response bodies are read either by the client's
 * typed execute or by the Deserialize helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp.Portable;
using RestSharp.Portable.Serializers;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Exceptions;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Api.RestSharp;
using ObsaDex.CloudServices.Api.SystemExtensions;
using ObsaDex.CloudServices.Api.SystemWrapper;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;
using JsonSerializer = RestSharp.Portable.Serializers.JsonSerializer;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    internal class ObsaDexStorageApi : IObsaDexStorageApi
    {
        /// <summary>
        /// Appended to the base URI derived from the configured URL, so every resource such as
        /// "files/{FileId}" resolves under /v6.
        /// </summary>
        const string _storageApiRelativePath = "/v6";
        /// <summary>
        /// Header name used only by CopyFileAsync, whose hint is a plain string; the other methods
        /// take the header name from the hint object's GetName.
        /// </summary>
        const string _multiplexingHeaderName = "tscmultiplexinghint";
        /// <summary>
        /// The status is cast from its number so it can serve as a case label in
        /// HandleErrorResponses, where it maps to RequestFormatException.
        /// </summary>
        internal const HttpStatusCode UnprocessableEntity = (HttpStatusCode)422;
        private readonly IOauth2AccessTokenProvider _accessTokenProvider;
        private readonly IRestClient _restClient;

        /// <summary>
        /// The same token provider goes to the client factory and is kept for the
        /// AuthenticateAndExecuteTaskAsync calls; the Uri constructor throws on a null or malformed
        /// URL before anything is stored.
        /// </summary>
        public ObsaDexStorageApi(IOauth2AccessTokenProvider oauth2AccessTokenProvider, string storageApiBaseUrl)
        {
            var baseStorageApiUri = new Uri(storageApiBaseUrl).GetBaseUri();
            _accessTokenProvider = oauth2AccessTokenProvider;
            _restClient = RestClientFactory.Create(baseStorageApiUri + _storageApiRelativePath, oauth2AccessTokenProvider);
        }

        /// <summary>
        /// The request is built before any task exists, so a null argument throws
        /// ArgumentNullException straight to the caller rather than faulting the task. The
        /// continuation checks for 200 first, so Deserialize only sees a successful body.
        /// </summary>
        public Task<NewResult> NewUploadAsync(NewUploadDetails newUploadDetails)
        {
            var request = CreateNewUploadRequest(newUploadDetails);
            return _restClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.OK);
                return Deserialize<NewResult>(response);
            });
        }

        private static RestRequest CreateNewUploadRequest(NewUploadDetails newUploadDetails)
        {
            if (newUploadDetails == null)
            {
                throw new ArgumentNullException("newUploadDetails");
            }
            var request = new RestRequest
            {
                Resource = "files",
                Method = HttpMethod.Post,
                Serializer = new JsonSerializer()
            };

            // The nested route needs both values; if only one is non-blank the request stays on
            // plain "files". For example, ParentId "p1" with SupportingFileType "t" posts to
            // files/p1/t.
            if (!string.IsNullOrWhiteSpace(newUploadDetails.ParentId) && !string.IsNullOrWhiteSpace(newUploadDetails.SupportingFileType))
            {
                request.Resource = "files/{fileId}/{type}";
                request.AddUrlSegment("fileId", newUploadDetails.ParentId);
                request.AddUrlSegment("type", newUploadDetails.SupportingFileType);
            }

            // JSON names follow the anonymous members, so the body holds FileName (taken from the
            // property name) and sharedStorageId.
            request.AddBody(new { newUploadDetails.FileName, sharedStorageId = newUploadDetails.SharedStorageId });

            // The hint object supplies both the header name and its value; no header is added when
            // the hint is null.
            if (newUploadDetails.MultiplexingHint != null)
            {
                request.AddHeader(newUploadDetails.MultiplexingHint.GetName(), newUploadDetails.MultiplexingHint.GetValue());
            }

            return request;
        }

        /// <summary>
        /// Posts to the same "files" resource as NewUploadAsync, but the body carries a source URL,
        /// assessment flag, content type and file name. There is no null check, so a null argument
        /// throws NullReferenceException while the body is built, before any request is sent.
        /// </summary>
        public Task<NewResult> NewUploadFromUrlAsync(NewUploadFromUrlDetails newUploadDetails)
        {
            var request = new RestRequest
            {
                Resource = "files",
                Method = HttpMethod.Post,
                Serializer = new JsonSerializer()
            };

            request.AddBody(new { fileUrl = newUploadDetails.FileUrl, shouldGenerateAssessment = newUploadDetails.ShouldGenerateAssessment, contentType = newUploadDetails.ContentType, filename = newUploadDetails.FileName});

            if (newUploadDetails.MultiplexingHint != null)
            {
                request.AddHeader(newUploadDetails.MultiplexingHint.GetName(), newUploadDetails.MultiplexingHint.GetValue());
            }

            return _restClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.OK);
                return Deserialize<NewResult>(response);
            });
        }

        public Task<NewResult> NewUploadFromDestinationAndPublishIdAsync(NewUploadFromDestinationAndPublishDetails newUploadDetails)
        {
            var request = GetNewUploadFromDestinationAndPublishRequest(newUploadDetails);

            return _restClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.OK);
                return Deserialize<NewResult>(response);
            });
        }

        /// <summary>
        /// Unlike the other builders this sets no Serializer and uses AddJsonBody; the body names a
        /// destination and a publish id instead of a file name.
        /// </summary>
        private static RestRequest GetNewUploadFromDestinationAndPublishRequest(NewUploadFromDestinationAndPublishDetails newUploadDetails)
        {
            var request = new RestRequest
            {
                Resource = "files",
                Method = HttpMethod.Post
            };

            request.AddJsonBody(new
            {
                destinationId = newUploadDetails.DestinationId,
                publishId = newUploadDetails.PublishId,
                shouldGenerateAssessment = newUploadDetails.ShouldGenerateAssessment,
                contentType = newUploadDetails.ContentType
            });

            if (newUploadDetails.MultiplexingHint != null)
            {
                request.AddHeader(newUploadDetails.MultiplexingHint.GetName(), newUploadDetails.MultiplexingHint.GetValue());
            }
            return request;
        }

        /// <summary>
        /// Both ids are checked before any request is built, and the PUT body repeats fileId next
        /// to the new owner although it is also in the URL. Only 200 is accepted, and the updated
        /// FileMetadata is parsed from the raw content.
        /// </summary>
        public Task<FileMetadata> ChangeFileOwnerAsync(string fileId, string newObsaDexId)
        {
            
            if(string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");
            }

            if (string.IsNullOrWhiteSpace(newObsaDexId))
            {
                throw new ArgumentException("NewObsaDexId cannot be null or whitespace.", "newObsaDexId");
            }

            var request = new RestRequest
            {
                Resource = "files/{FileId}",
                Method = HttpMethod.Put,
                Serializer = new JsonSerializer()
            };

            request.AddUrlSegment("FileId", fileId);

            request.AddBody(new { fileId = fileId, obsaDexId = newObsaDexId });
            return _restClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.OK);
                return Deserialize<FileMetadata>(response);
            });
        }

        /// <summary>
        /// Sends one chunk as a multipart PUT, with its index as a chunkIndex parameter; only 204
        /// No Content counts as success, and the true result only gives the continuation a value.
        /// </summary>
        public Task UploadFileChunkAsync(string id, long chunkIndex, IReadOnlyStreamWrap stream, int sizeInBytes)
        {

            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", "id");
            }


            var request = new RestRequest
            {
                Resource = "files/{FileId}",
                Method = HttpMethod.Put,
                Serializer = new JsonSerializer()
            };

            request.AddUrlSegment("FileId", id);
            request.AddParameter("chunkIndex", chunkIndex.ToString(), ParameterType.GetOrPost);

            // The buffer is always sizeInBytes long; a negative size throws OverflowException and
            // zero sends an empty part.
            var bytes = new byte[sizeInBytes];
            var offset = 0;
            int read;
            // Read is called until the buffer is full or it returns 0, so short reads accumulate.
            // If the stream ends early the tail stays zero: sizeInBytes 10 with 4 bytes available
            // sends those 4 followed by 6 zero bytes.
            while (offset < sizeInBytes && (read = stream.Read(bytes, offset, sizeInBytes - offset)) > 0)
            {
                offset += read;
            }

            request.AddFile("chunkData", bytes, "chunkData");
            request.ContentCollectionMode = ContentCollectionMode.MultiPart;

            // This call, like the multi-chunk and complete calls, uses ExecuteAsync rather than
            // AuthenticateAndExecuteTaskAsync with the token provider.
            return _restClient.ExecuteAsync(request).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.NoContent);
                return true;
            });
        }

        /// <summary>
        /// Packs several chunks into one PUT, each part named from its metadata index, so index 3
        /// becomes "chunkData.3" and no chunkIndex parameter is sent. Each buffer is sized from the
        /// metadata SizeInBytes and filled with the same loop, zero-padded if its stream runs
        /// short.
        /// </summary>
        public Task UploadFileChunkMultipleAsync(string id, IDictionary<ChunkMetadata, IReadOnlyStreamWrap> chunks)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", "id");
            }

            var request = new RestRequest
            {
                Resource = "files/{FileId}",
                Method = HttpMethod.Put,
                Serializer = new JsonSerializer()
            };

            request.AddUrlSegment("FileId", id);

            foreach (var chunk in chunks)
            {

                var chunkName = string.Format("chunkData.{0}", chunk.Key.Index);
                var sizeInBytes = chunk.Key.SizeInBytes;

                var bytes = new byte[sizeInBytes];
                var offset = 0;
                int read;
                while (offset < sizeInBytes && (read = chunk.Value.Read(bytes, offset, sizeInBytes - offset)) > 0)
                {
                    offset += read;
                }

                request.AddFile(chunkName, bytes, chunkName);
            }

            return _restClient.ExecuteAsync(request).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.NoContent);
                return true;
            });
        }

        /// <summary>
        /// Uses the typed execute, so the FileMetadata comes from the client's own parsing into
        /// response.Data, not from Deserialize, and parse errors there are not wrapped by that
        /// helper.
        /// </summary>
        public Task<FileMetadata> GetFileMetadataAsync(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");
            }

            var request = new RestRequest
            {
                Resource = "files/{FileId}",
                Method = HttpMethod.Get,
                Serializer = new JsonSerializer()
            };

            request.AddUrlSegment("FileId", fileId);

            return _restClient.AuthenticateAndExecuteTaskAsync<FileMetadata>(request, _accessTokenProvider).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.OK);
                return response.Data;
            });
        }

        /// <summary>
        /// Asks the service to finish the file from the listed chunks. 201 Created means done; 409
        /// Conflict is passed as expected so HandleErrorResponses lets it through, and it then
        /// becomes MissingChunksException with the server's list. A null expectedChunks throws
        /// ArgumentNullException from Select before any request is sent.
        /// </summary>
        public Task CompleteAsync(string id, List<ChunkMetadata> expectedChunks, ConflictHandlingMode conflictHandlingMode)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", "id");
            }

            var request = new RestRequest
            {
                Resource = "files/{FileId}/complete",
                Method = HttpMethod.Post,
                Serializer = new JsonSerializer()
            };

            request.AddUrlSegment("FileId", id);
            // Projects each chunk to just index and sizeInBytes, so only those two fields are
            // serialized for each chunk.
            var chunks = expectedChunks.Select(c => new { index = c.Index, sizeInBytes = c.SizeInBytes }).ToList();
            request.AddBody(new { chunks = chunks, conflictHandlingMode = conflictHandlingMode });

            return _restClient.ExecuteAsync(request).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.Conflict, HttpStatusCode.Created);
                if (response.StatusCode == HttpStatusCode.Conflict)
                {
                    throw new MissingChunksException(Deserialize<MissingChunksResponse>(response).MissingChunks);
                }
                return true;
            });
        }

        /// <summary>
        /// The hint here is a string, sent under the fixed header name and only when it is
        /// non-blank; a null copyFileDetails throws NullReferenceException at the first check. The
        /// body is read back as a NewResult by the typed execute.
        /// </summary>
        public Task<NewResult> CopyFileAsync(CopyFileDetails copyFileDetails)
        {
            if (string.IsNullOrWhiteSpace(copyFileDetails.ExistingFileId))
            {
                throw new ArgumentException("ExistingFileId cannot be null or whitespace.");
            }

            var request = new RestRequest
            {
                Resource = "files",
                Method = HttpMethod.Post,
                Serializer = new JsonSerializer()
            };

            request.AddBody(new { fileId = copyFileDetails.ExistingFileId, shouldGenerateAssessment = copyFileDetails.ShouldGenerateAssessment }); 

            if (!string.IsNullOrWhiteSpace(copyFileDetails.MultiplexingHint))
            {
                request.AddHeader(_multiplexingHeaderName, copyFileDetails.MultiplexingHint);
            }

            return _restClient.AuthenticateAndExecuteTaskAsync<NewResult>(request, _accessTokenProvider).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.OK);
                return response.Data;
            });
        }

        /// <summary>
        /// Deletion succeeds only on 202 Accepted; any other status, including 200 or 204, raises
        /// StorageApiException through HandleErrorResponses.
        /// </summary>
        public Task DeleteFileAsync(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");
            }

            var request = new RestRequest
            {
                Resource = "files/{FileId}",
                Method = HttpMethod.Delete,
                Serializer = new JsonSerializer()
            };

            request.AddUrlSegment("FileId", fileId);

            return _restClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.Accepted);
                return true;
            });
        }

        /// <summary>
        /// Returns quietly when the status is in the expected list, which is checked first so a
        /// caller can treat a code like 409 as normal. Otherwise 401, 422, 404 and 403 map to their
        /// own exception types and every other status maps to StorageApiException, each built from
        /// response.ToErrorString().
        /// </summary>
        private static void HandleErrorResponses(IRestResponse response, params HttpStatusCode[] expected)
        {
            var expectedHttpStatusCodes = expected.ToList();
            if (expectedHttpStatusCodes.Contains(response.StatusCode))
            {
                return;
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw new UnauthorizedException(response.ToErrorString());
                case UnprocessableEntity:
                    throw new RequestFormatException(response.ToErrorString());
                case HttpStatusCode.NotFound:
                    throw new InvalidCloudFileException(response.ToErrorString());
                case HttpStatusCode.Forbidden:
                    throw new ForbiddenException(response.ToErrorString());
                default:
                    throw new StorageApiException(response.ToErrorString());
            }
        }

        /// <summary>
        /// Reads response.Content() as text through Newtonsoft's JsonSerializer; any JsonException
        /// is rethrown as StorageApiException, whose message includes the raw content and whose
        /// inner exception is the original.
        /// </summary>
        private static T Deserialize<T>(IRestResponse response) where T : new()
        {
            using (var stringReader = new StringReader(response.Content()))
            {
                try
                {
                    var deserializer = new Newtonsoft.Json.JsonSerializer();
                    return deserializer.Deserialize<T>(new JsonTextReader(stringReader));
                }
                catch (JsonException exception)
                {
                    throw new StorageApiException(
                        string.Format("Could not parse json response. Response received: {0}",
                                      response.Content()), exception);
                }
            }
        }

    }
}
