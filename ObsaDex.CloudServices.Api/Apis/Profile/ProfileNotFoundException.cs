/*
 * Signals a missing profile; it derives from StorageApiException, so any handler written for
 * storage API errors also catches it.
 */
using System;
using ObsaDex.CloudServices.Api.Apis.Upload;


namespace ObsaDex.CloudServices.Api.Apis.Profile
{
    public class ProfileNotFoundException : StorageApiException
    {
        public ProfileNotFoundException()
        {
        }

        public ProfileNotFoundException(string message) : base(message)
        {
        }

        public ProfileNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }


    }
}
