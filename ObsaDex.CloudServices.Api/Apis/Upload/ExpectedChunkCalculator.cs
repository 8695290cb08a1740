using System;
using System.Collections.Generic;
using ObsaDex.CloudServices.Api.Models;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    /// <summary>
    /// Splits a file of a given length into chunks of the chunk size; the last one holds the rest.
    /// </summary>
    internal class ExpectedChunkCalculator
    {
        private readonly int _chunkSize;

        public ExpectedChunkCalculator(int chunkSize)
        {
            // With zero the loop condition below would never change for a positive total, so it is
            // refused here.
            if (chunkSize <= 0)
            {
                throw new ArgumentOutOfRangeException("chunkSize", "The chunk size must be positive.");
            }

            _chunkSize = chunkSize;
        }

        public List<ChunkMetadata> Calculate(long totalBytes)
        {
            var chunks = new List<ChunkMetadata>();
            // Chunk size 100 and 250 bytes give sizes 100, 100, 50 at indexes 0 to 2; zero or
            // negative totals give an empty list.
            for (long index = 0; index * _chunkSize < totalBytes; ++index)
            {
                chunks.Add(new ChunkMetadata
                {
                    Index = index,
                    SizeInBytes = (int)Math.Min(_chunkSize, totalBytes - index * _chunkSize)
                });
            }

            return chunks;
        }
    }
}
