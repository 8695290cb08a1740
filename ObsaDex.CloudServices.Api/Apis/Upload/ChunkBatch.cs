/*
 * Sends one batch of a file's chunks to storage, choosing the single-chunk or the multiple-chunk
 * upload call by the number of chunks in the batch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Api.SystemWrapper;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    /// <summary>
    /// Chunks of one file sent in one request: a single chunk as such, several as a multiple-chunk request.
    /// </summary>
    internal class ChunkBatch
    {
        private readonly List<ChunkData> _chunks;

        public ChunkBatch(List<ChunkData> chunks)
        {
            _chunks = chunks;
        }

        public long Size
        {
            // Each size is widened to long before summing so the total cannot overflow int; two 1
            // GiB chunks sum to 2147483648.
            get { return _chunks.Sum(c => (long)c.Size); }
        }

        public Task UploadToAsync(IObsaDexStorageApi storageApi)
        {
            // ChunkBatcher never yields an empty batch, so the code below can index the first
            // chunk.
            if (_chunks.Count == 1)
            {
                var chunk = _chunks[0];
                return storageApi.UploadFileChunkAsync(chunk.FileId, chunk.Index, new ReadOnlyStreamWrap(chunk.GetChunkStream()), chunk.Size);
            }

            // Only the first chunk's FileId is sent, so a batch must hold chunks of a single file;
            // each chunk is keyed by its index and size, and its stream is wrapped read-only.
            var chunks = _chunks.ToDictionary(
                c => new ChunkMetadata { Index = c.Index, SizeInBytes = c.Size },
                c => (IReadOnlyStreamWrap)new ReadOnlyStreamWrap(c.GetChunkStream()));
            return storageApi.UploadFileChunkMultipleAsync(_chunks[0].FileId, chunks);
        }
    }
}
