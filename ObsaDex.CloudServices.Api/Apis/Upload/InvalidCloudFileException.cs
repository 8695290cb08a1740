/*
 * Raised by ObsaDexStorageApi when the service answers 404 Not Found; a StorageApiException
 * subtype.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public class InvalidCloudFileException : StorageApiException
    {
        public InvalidCloudFileException() {}
        public InvalidCloudFileException(string message) : base(message) {}
        public InvalidCloudFileException(string message, Exception inner) : base(message, inner) {}
    }
}
