/*
 * Exception for a refused authorization; FileMetadataApi throws it on a 401 status, and the token
 * provider throws it on a 400, 401 or 403 response.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Errors
{
    public class UnauthorizedException : Exception
    {
        public UnauthorizedException()
        {
        }

        public UnauthorizedException(string message)
            : base(message)
        {
        }

        public UnauthorizedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
