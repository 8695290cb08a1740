/*
 * Exception raised when the server does not know a requested id; FileMetadataApi throws it on a
 * 404 Not Found response.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Exceptions
{
    public class IdNotFoundException : Exception
    {
        public IdNotFoundException()
        {
        }

        public IdNotFoundException(string message)
            : base(message)
        {
        }

        public IdNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
