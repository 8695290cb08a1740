/*
 * Base of the storage errors; ObsaDexStorageApi throws it directly for unmapped status codes and
 * for JSON responses it cannot parse.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public class StorageApiException : Exception
    {
        public StorageApiException()
        {
        }

        public StorageApiException(string message)
            : base(message)
        {
        }

        public StorageApiException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
