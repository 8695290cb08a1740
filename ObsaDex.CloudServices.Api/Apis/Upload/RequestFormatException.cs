/*
 * Raised by ObsaDexStorageApi when the service returns status 422 for a request.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public class RequestFormatException : StorageApiException
    {
        public RequestFormatException() {}

        public RequestFormatException(string message) : base(message) {}

        public RequestFormatException(string message, Exception inner) : base(message, inner) {}
    }
}
