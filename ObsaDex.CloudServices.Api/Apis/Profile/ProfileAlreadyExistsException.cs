/*
 * Signals that a profile already exists; it derives from Exception directly, so handlers that
 * catch StorageApiException do not catch it.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Profile
{
    public class ProfileAlreadyExistsException : Exception
    {
        public ProfileAlreadyExistsException()
        {
        }

        public ProfileAlreadyExistsException(string message) : base(message)
        {

        }

        public ProfileAlreadyExistsException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
