/*
 * Builds RestSharp.Portable clients from a base URL, optionally with an AccessTokenAuthenticator
 * so each request gets a bearer token when sent.
 */
using System;
using RestSharp.Portable;
using ObsaDex.CloudServices.Api.OAuth;

namespace ObsaDex.CloudServices.Api.RestSharp
{
    public static class RestClientFactory
    {
        public static IRestClient Create(string baseUrl)
        {
            // new Uri throws on a null or malformed string, before any client is made.
            return Create(new Uri(baseUrl));
        }

        public static IRestClient Create(Uri baseUrl)
        {
            return new RestClient(baseUrl);
        }

        /// <summary>
        /// A client whose every request carries a bearer token from the provider.
        /// </summary>
        public static IRestClient Create(string baseUrl, IOauth2AccessTokenProvider accessTokenProvider)
        {
            var client = Create(baseUrl);
            client.Authenticator = new AccessTokenAuthenticator(accessTokenProvider);
            return client;
        }
    }
}
