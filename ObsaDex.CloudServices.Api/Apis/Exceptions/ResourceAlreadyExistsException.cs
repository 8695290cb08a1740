/*
 * Exception for an attempt to create a resource that already exists; it adds nothing beyond the
 * three standard exception constructors.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Exceptions
{
    public class ResourceAlreadyExistsException : Exception
    {
        public ResourceAlreadyExistsException()
        {
        }

        public ResourceAlreadyExistsException(string message)
            : base(message)
        {
        }

        public ResourceAlreadyExistsException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
