/*
 * Authenticates RestSharp.Portable requests with a bearer token: each Authenticate call asks the
 * provider for a token, unless the request already carries an Authorization header or no provider
 * was given.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RestSharp.Portable;
using RestSharp.Portable.Authenticators;
using ObsaDex.CloudServices.Api.OAuth;

namespace ObsaDex.CloudServices.Api.RestSharp
{
    /// <summary>
    /// Adds "Authorization: Bearer" with the provider's access token to a request that has no Authorization header yet.
    /// </summary>
    public class AccessTokenAuthenticator : IAsyncAuthenticator
    {
        private readonly IOauth2AccessTokenProvider _accessTokenProvider;

        public AccessTokenAuthenticator(IOauth2AccessTokenProvider accessTokenProvider)
        {
            _accessTokenProvider = accessTokenProvider;
        }

        public async Task Authenticate(IRestClient client, IRestRequest request)
        {
            // A null provider makes this a no-op instead of failing; the header name is matched in
            // any letter case.
            if (_accessTokenProvider == null ||
                request.Parameters.Any(p => p.Type == ParameterType.HttpHeader && "Authorization".Equals(p.Name, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            // ConfigureAwait(false) lets the rest run off the caller's synchronization context.
            var accessToken = await _accessTokenProvider.GetAccessTokenAsync().ConfigureAwait(false);
            request.AddHeader("Authorization", "Bearer " + accessToken.AccessToken);
        }
    }
}
