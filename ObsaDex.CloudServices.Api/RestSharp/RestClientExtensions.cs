/*
 * Authenticates a single request and sends it, for clients without an authenticator of their own;
 * the generic overload also deserializes the response as T.
 */
using System.Threading.Tasks;
using RestSharp.Portable;
using ObsaDex.CloudServices.Api.OAuth;

namespace ObsaDex.CloudServices.Api.RestSharp
{
    public static class RestClientExtensions
    {
        /// <summary>
        /// Adds a bearer token from the provider to the request, then sends it.
        /// </summary>
        public static async Task<IRestResponse> AuthenticateAndExecuteTaskAsync(this IRestClient client, IRestRequest request, IOauth2AccessTokenProvider accessTokenProvider)
        {
            // A new authenticator per call; when the request already has an Authorization header
            // or the provider is null, the request is sent unchanged.
            await new AccessTokenAuthenticator(accessTokenProvider).Authenticate(client, request).ConfigureAwait(false);
            return await client.ExecuteAsync(request).ConfigureAwait(false);
        }

        public static async Task<IRestResponse<T>> AuthenticateAndExecuteTaskAsync<T>(this IRestClient client, IRestRequest request, IOauth2AccessTokenProvider accessTokenProvider)
        {
            await new AccessTokenAuthenticator(accessTokenProvider).Authenticate(client, request).ConfigureAwait(false);
            return await client.ExecuteAsync<T>(request).ConfigureAwait(false);
        }
    }
}
