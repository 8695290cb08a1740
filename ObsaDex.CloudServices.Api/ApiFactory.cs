/*
 * Hands out IObsaDexStorageApi instances. Both public getters go through one private builder,
 * which returns an injected override when one has been set and otherwise constructs a new
 * ObsaDexStorageApi from the token provider and base URL.
 */
using ObsaDex.CloudServices.Api.Apis.Upload;
using ObsaDex.CloudServices.Api.OAuth;

namespace ObsaDex.CloudServices.Api
{
    public static class ApiFactory
    {
        /// <summary>
        /// This override is shared process-wide by every caller. While it is non-null, the token
        /// provider and base URL passed to the getters are ignored, and setting it back to null
        /// restores normal construction.
        /// </summary>
        static IObsaDexStorageApi _apiForTesting;
        public static void SetObsaDexStorageApi(IObsaDexStorageApi api)
        {
            _apiForTesting = api;
        }

        public static IObsaDexStorageApi GetObsaDexStorageApiWithThreading(IOauth2AccessTokenProvider accessTokenProvider, string baseUrl)
        {
            return GetObsaDexStorageApi(accessTokenProvider, baseUrl);
        }

        public static IObsaDexStorageApi GetObsaDexStorageApiWithoutThreading(IOauth2AccessTokenProvider accessTokenProvider, string baseUrl)
        {
            return GetObsaDexStorageApi(accessTokenProvider, baseUrl);
        }

        static IObsaDexStorageApi GetObsaDexStorageApi(IOauth2AccessTokenProvider accessTokenProvider, string baseUrl)
        {
            if (_apiForTesting != null)
            {
                return _apiForTesting;
            }
            else
            {
                return new ObsaDexStorageApi(accessTokenProvider, baseUrl);
            }
        }
    }
}
