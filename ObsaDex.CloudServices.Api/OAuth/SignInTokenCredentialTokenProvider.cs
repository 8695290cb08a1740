/*
 * Exchanges a sign-in token for an access token through the signin_token grant. The constructor
 * keeps the token and builds a REST client for the STS base URL inherited from the base class.
 * When the base class asks for a token, GetObsaDexAccessTokenAsync posts the grant request built
 * by GetRequest. The response body is then parsed into an ObsaDexAccessToken, and the stored
 * sign-in token is dropped.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using RestSharp.Portable;
using ObsaDex.CloudServices.Api.RestSharp;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;

namespace ObsaDex.CloudServices.Api.OAuth
{
	public class SignInTokenCredentialTokenProvider : AbstractTokenProvider
	{
		protected IRestClient _restClient;
		private string _signInToken;

		public SignInTokenCredentialTokenProvider(string signInToken, AccessTokenRequestConfig config)
			: base(config)
		{
			_signInToken = signInToken;
			_restClient = RestClientFactory.Create(_stsBaseUrl);
		}

		protected Task<ObsaDexAccessToken> GetObsaDexAccessTokenWithSignInTokenAsync(string signInToken)
		{
			IRestRequest request = GetRequest(signInToken);
			return _restClient.ExecuteAsync(request)
				.ContinueAndPropagateExceptions(response =>
				{
					HandleErrorsFromResponse(response, null);
					string responseContent = response.Content();
					return ObsaDexAccessTokenHelper.ConvertFromStsTokenResponseBody(responseContent);
				});
		}

		private RestRequest GetRequest(string signInToken)
		{
			var request = new RestRequest(_accessTokenPath, HttpMethod.Post);
			request.AddParameter("grant_type", "signin_token");
			request.AddParameter("signin_token", signInToken);
			request.AddParameter("client_id", _clientId);
			request.AddParameter("client_secret", _clientSecret);

			// Scopes are sent only when there are any, joined by commas: scopes "read" and "write"
			// become "read,write".
			if (_scopes.Any())
			{
				request.AddParameter("scope", string.Join(",", _scopes));
			}

			return request;
		}

		protected override Task<ObsaDexAccessToken> GetObsaDexAccessTokenAsync()
		{
			return GetObsaDexAccessTokenWithSignInTokenAsync(_signInToken).ContinueAndPropagateExceptions(
				token =>
				{
					// The stored sign-in token is cleared once the exchange has produced an access
					// token.
					_signInToken = null;
					return token;
				});
		}
	}
}
