using RestSharp.Portable;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Api.RestSharp;

namespace ObsaDex.CloudServices.Api
{
    /// <summary>
    /// An API on the config's base URL plus a relative path; its requests carry a bearer token when authenticated.
    /// </summary>
    public abstract class BaseApi
    {
        protected IRestClient RestClient { get; private set; }

        protected BaseApi(IOauth2AccessTokenProvider tokenProvider, ApiConfig config, string relativePath, bool authenticate)
        {
            var url = config.BaseUrl.TrimEnd('/') + "/" + relativePath.TrimStart('/');
            // Only an authenticated API gets a client built with the token provider.
            RestClient = authenticate ? RestClientFactory.Create(url, tokenProvider) : RestClientFactory.Create(url);
        }
    }
}
