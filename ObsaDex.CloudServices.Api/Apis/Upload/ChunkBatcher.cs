/*
 * Splits a sequence of chunks into ChunkBatch groups, yielding each group as soon as it fills and
 * a shorter final group for any remainder.
 */
using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    /// <summary>
    /// Groups chunks into batches of at most the given count, one batch per request; reads lazily.
    /// </summary>
    internal class ChunkBatcher
    {
        private readonly uint _chunksPerRequest;

        public ChunkBatcher(uint chunksPerRequest)
        {
            _chunksPerRequest = chunksPerRequest;
        }

        public IEnumerable<ChunkBatch> PartitionChunksIntoBatches(IEnumerable<ChunkData> chunks)
        {
            var batch = new List<ChunkData>();
            foreach (var chunk in chunks)
            {
                batch.Add(chunk);
                // A new list starts after each yield, so yielded batches never share a list; with
                // 3 chunks per request, 7 chunks give batches of 3, 3 and 1.
                if (batch.Count == _chunksPerRequest)
                {
                    yield return new ChunkBatch(batch);
                    batch = new List<ChunkData>();
                }
            }

            // Skipped for empty input, so no empty batch is ever yielded; with a limit of 0 the
            // count never matches, and all chunks land in this one batch.
            if (batch.Count > 0)
            {
                yield return new ChunkBatch(batch);
            }
        }
    }
}
