/*
 * Storage operations for cloud files: starting an upload from local data, a URL or a destination's
 * publish, sending chunks, completing, copying, changing the owner, reading metadata and deleting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Upload;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Api.SystemWrapper;

namespace ObsaDex.CloudServices.Api
{
    public interface IObsaDexStorageApi
    {
        Task<NewResult> NewUploadAsync(NewUploadDetails newUploadDetails);

        Task<NewResult> NewUploadFromUrlAsync(NewUploadFromUrlDetails newUploadDetails);

        Task<NewResult> NewUploadFromDestinationAndPublishIdAsync(NewUploadFromDestinationAndPublishDetails newUploadDetails);

        Task<FileMetadata> ChangeFileOwnerAsync(string fileId, string newObsaDexId);

        Task UploadFileChunkAsync(string id, long chunkIndex, IReadOnlyStreamWrap stream, int sizeInBytes);

        /// <summary>
        /// Sends several chunks of one file in one call, each keyed by its index and size;
        /// ChunkBatch uses this for batches of more than one chunk.
        /// </summary>
        Task UploadFileChunkMultipleAsync(string id, IDictionary<ChunkMetadata, IReadOnlyStreamWrap> chunks);

        Task<FileMetadata> GetFileMetadataAsync(string fileId);

        /// <summary>
        /// Takes the list of chunks the file should have, such as ExpectedChunkCalculator builds;
        /// for example, 10 bytes at a chunk size of 4 give sizes 4, 4 and 2.
        /// </summary>
        Task CompleteAsync(string id, List<ChunkMetadata> expectedChunks, ConflictHandlingMode conflictHandlingMode);

        Task<NewResult> CopyFileAsync(CopyFileDetails copyFileDetails);

        Task DeleteFileAsync(string fileId);
    }
}
