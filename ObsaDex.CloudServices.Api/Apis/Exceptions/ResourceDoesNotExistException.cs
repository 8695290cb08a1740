/*
 * Exception for a resource that does not exist; like its siblings, it carries only a message and
 * an optional inner exception.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Exceptions
{
    public class ResourceDoesNotExistException : Exception
    {
        public ResourceDoesNotExistException()
        {
        }

        public ResourceDoesNotExistException(string message)
            : base(message)
        {
        }

        public ResourceDoesNotExistException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
