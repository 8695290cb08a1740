/*
 * Carries the chunks the service reports as missing when CompleteAsync gets a 409 Conflict.
 * MissingChunks stays null when a constructor without a list is used, and a list that is passed in
 * is kept as the same reference. It derives from Exception, not StorageApiException, so storage
 * error handlers do not catch it.
 */
using System;
using System.Collections.Generic;
using ObsaDex.CloudServices.Api.Models;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public class MissingChunksException : Exception
    {
        public List<ChunkMetadata> MissingChunks { get; private set; }

        public MissingChunksException()
        {
        }

        public MissingChunksException(string message) : base(message)
        {
        }

        public MissingChunksException(string message, Exception exception) : base(message, exception)
        {
        }

        public MissingChunksException(List<ChunkMetadata> missingChunks)
        {
            MissingChunks = missingChunks;
        }

        public MissingChunksException(string message, List<ChunkMetadata> missingChunks) : base(message)
        {
            MissingChunks = missingChunks;
        }

        public MissingChunksException(string message, List<ChunkMetadata> missingChunks, Exception inner) : base(message, inner)
        {
            MissingChunks = missingChunks;
        }

    }
}
