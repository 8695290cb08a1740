/*
 * Exception raised when the server answers 403 Forbidden, as FileMetadataApi does when it reads a
 * file's metadata.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Exceptions
{
    public class ForbiddenException : Exception
    {
        public ForbiddenException()
        {
        }

        public ForbiddenException(string message)
            : base(message)
        {
        }

        public ForbiddenException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
