/*
 * Exception for a failure of the thumbnail API; it holds only a message and, optionally, the
 * exception that caused it.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Exceptions
{
    public class ThumbnailApiException : Exception
    {
        public ThumbnailApiException()
        {
        }

        public ThumbnailApiException(string message)
            : base(message)
        {
        }

        public ThumbnailApiException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
