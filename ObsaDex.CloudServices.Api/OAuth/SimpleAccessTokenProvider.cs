/*
 * Exchanges an OAuth authorization code for an access token through the authorization_code grant.
 * It follows the same flow as the sign-in token provider: the code and redirect URI are captured
 * at construction, and GetObsaDexAccessTokenAsync posts the grant to the base class's access token
 * path. The response body is converted into an ObsaDexAccessToken, and the stored code is then
 * cleared.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using RestSharp.Portable;
using ObsaDex.CloudServices.Api.RestSharp;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;

namespace ObsaDex.CloudServices.Api.OAuth
{
	public class SimpleAccessTokenProvider : AbstractTokenProvider
	{
		protected readonly Uri _redirectUrl;
		protected IRestClient _restClient;
		private string _authCode;

		public SimpleAccessTokenProvider(string authCode, AccessTokenRequestConfig config)
			: base(config)
		{
			_authCode = authCode;
			_redirectUrl = config.RedirectUri;
			_restClient = RestClientFactory.Create(_stsBaseUrl);
		}

		protected Task<ObsaDexAccessToken> GetObsaDexAccessTokenWithAuthCodeAsync(string authCode)
		{
			IRestRequest request = GetRequest(authCode);
			return _restClient.ExecuteAsync(request).ContinueAndPropagateExceptions(response =>
			{
				HandleErrorsFromResponse(response, null);

				string responseContent = response.Content();
				return ObsaDexAccessTokenHelper.ConvertFromStsTokenResponseBody(responseContent);
			});
		}

		private RestRequest GetRequest(string authCode)
		{
			var request = new RestRequest(_accessTokenPath, HttpMethod.Post);
			request.AddParameter("code", authCode);
			request.AddParameter("client_id", _clientId);
			request.AddParameter("client_secret", _clientSecret);
			request.AddParameter("grant_type", "authorization_code");
			// The redirect URI goes in absolute form, since OAuth requires it to match the
			// redirect URI used when the code was requested.
			request.AddParameter("redirect_uri", _redirectUrl.AbsoluteUri);

			if (_scopes.Any())
			{
				request.AddParameter("scope", string.Join(",", _scopes));
			}

			return request;
		}

		protected override Task<ObsaDexAccessToken> GetObsaDexAccessTokenAsync()
		{
			return GetObsaDexAccessTokenWithAuthCodeAsync(_authCode).ContinueAndPropagateExceptions(
				token =>
				{
					// Clearing the code once a token is returned stops the provider from holding a
					// code that has already been exchanged.
					_authCode = null;
					return token;
				});
		}
	}
}
