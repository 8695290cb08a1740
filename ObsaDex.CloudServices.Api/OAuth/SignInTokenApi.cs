using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using RestSharp.Portable;
using RestSharp.Portable.Authenticators;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.RestSharp;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.OAuth
{
	/// <summary>
	/// the SignInToken API is used to generate one time use tokens used during a secondary logon where the client app
	/// is in a UI context and will allow the user to provide appropriate credentials or allow the STS to identify him
	/// or her based on an existing session cookie. if successful, once the token has been returned, the it should be
	/// passed to the native client application which will exchange it via the TokenApi for an access token via a signin_token
	/// grant. the secondary app will then be able to connect to any SSO based services because of the domain single signon
	/// session cookie which has been set in the browser.
	/// </summary>
	public class SignInTokenApi : ISignInTokenApi, IAsyncAuthenticator
	{
		/// <summary>
		/// Resolved against the client's base URL, which already ends in the OAuth version path.
		/// </summary>
		private const string SignInTokenPath = "SignInToken";

		private readonly IOauth2AccessTokenProvider _accessTokenProvider;
		private readonly IRestClient _restClient;

		/// <summary>
		/// Initializes a new instance of the <see cref="SignInTokenApi" /> class.
		/// </summary>
		/// <param name="accessTokenProvider">The access token provider.</param>
		public SignInTokenApi(IOauth2AccessTokenProvider accessTokenProvider, string stsBaseUrl)
		{
			_accessTokenProvider = accessTokenProvider;
			// This client signs every request with the provider's bearer token, so the caller must
			// already be able to get an access token. The header comes from
			// AccessTokenAuthenticator, not from this class's own Authenticate.
			_restClient = RestClientFactory.Create(stsBaseUrl + OAuthConstants.OAuthVersionPath, accessTokenProvider);
		}

		/// <summary>
		/// gets a signin token for the current user based on their existing session without
		/// any additional login forms rendered if they are related to a single signon provider
		/// and owners of an active session
		/// </summary>
		/// <returns>
		/// SignIn Token which can be retrieved from this call.
		/// This can be returned to the client and the client may make it's own call to the TokenAPI to get back an
		/// <see cref="ObsaDexAccessToken" />.  This may happen in certain circumstances like when the client is in a UI context
		/// and a secondary web browser needs to be launched in order for the user to provide additional credentials that
		/// should be shared by the client once authentication is complete.
		/// </returns>
		public Task<ObsaDexSignInToken> GetSignInTokenAsync()
		{
			// Sent with no parameters; the user is identified only by the bearer token.
			IRestRequest request = new RestRequest { Resource = SignInTokenPath, Method = HttpMethod.Post };
			return _restClient.ExecuteAsync<ObsaDexSignInToken>(request)
				.ContinueAndPropagateExceptions(response =>
				{
					HandleErrorsFromResponse(response);
					// Reached only after the status check passes. Data is the body deserialized
					// into ObsaDexSignInToken.
					return response.Data;
				});
		}

		/// <summary>
		/// gets a domain restricted signin token for the current user based on their existing session without
		/// any additional login forms rendered if they are related to a single signon provider
		/// and owners of an active session. this token holds a domain_restricted_session parameter which means
		/// the session cookie responsible for back-end session will not be allowed to go across domain boundaries
		/// </summary>
		/// <returns>
		/// SignIn Token which can be retrieved from this call.
		/// This can be returned to the client and the client may make it's own call to the TokenAPI to get back an
		/// <see cref="ObsaDexAccessToken" />.  This may happen in certain circumstances like when the client is in a UI context
		/// and a secondary web browser needs to be launched in order for the user to provide additional credentials that
		/// should be shared by the client once authentication is complete.
		/// </returns>
		public Task<ObsaDexSignInToken> GetDomainRestrictedSigninTokenAsync()
		{
			// An empty restriction is skipped below, so only domain_restricted_session is sent.
			return GetDomainRestrictedSigninTokenAsync(string.Empty);
		}

		/// <summary>
		/// gets a domain restricted signin token for the current user based on their existing session without
		/// any additional login forms rendered if they are related to a single signon provider
		/// and owners of an active session. this token holds a domain_restricted_session parameter which means
		/// the session cookie responsible for back-end session will not be allowed to go across domain boundaries
		/// </summary>
		/// <returns>
		/// SignIn Token which can be retrieved from this call.
		/// This can be returned to the client and the client may make it's own call to the TokenAPI to get back an
		/// <see cref="ObsaDexAccessToken" />.  This may happen in certain circumstances like when the client is in a UI context
		/// and a secondary web browser needs to be launched in order for the user to provide additional credentials that
		/// should be shared by the client once authentication is complete.
		/// </returns>
		public Task<ObsaDexSignInToken> GetDomainRestrictedSigninTokenAsync(string sessionAuthorizationRestriction)
		{
			IRestRequest request = new RestRequest { Resource = SignInTokenPath, Method = HttpMethod.Post };
			// Sent as the string "true".
			request.AddParameter("domain_restricted_session", "true");
			// A null, empty or whitespace restriction is left out of the request entirely.
			if (!string.IsNullOrWhiteSpace(sessionAuthorizationRestriction))
			{
				request.AddParameter("session_authorization_restriction", sessionAuthorizationRestriction);
			}

			return _restClient.ExecuteAsync<ObsaDexSignInToken>(request)
				.ContinueAndPropagateExceptions(
					response =>
					{
						HandleErrorsFromResponse(response);
						return response.Data;
					});
		}

		/// <summary>
		/// Success here is 201 Created, not 200. A 403 becomes UnauthorizedException. Every other
		/// code, including 200 and 401, becomes UnexpectedServerResponseException.
		/// </summary>
		protected static void HandleErrorsFromResponse(IRestResponse response)
		{
			// Checked first so that a forbidden response is reported as an authorization failure,
			// not an unexpected status.
			if (response.StatusCode == HttpStatusCode.Forbidden)
			{
				throw new UnauthorizedException("Server returned a forbidden status code to SignInToken call.");
			}
			if (response.StatusCode != HttpStatusCode.Created)
			{
				throw new UnexpectedServerResponseException(
					string.Format(CultureInfo.InvariantCulture, "Server returned unexpected status code of {0} to SignInToken call.", response.StatusCode),
					response);
			}
		}

		/// <summary>
		/// Adds a bearer header unless the request already has a parameter named Authorization of
		/// any parameter type. AccessTokenAuthenticator looks at header parameters only. With no
		/// provider the request is left untouched.
		/// </summary>
		public async Task Authenticate(IRestClient client, IRestRequest request)
		{
			// Parameters with a null or blank name are skipped before the case-insensitive name
			// comparison.
			if (_accessTokenProvider != null &&
					!request.Parameters.Any(p => !string.IsNullOrWhiteSpace(p.Name) && p.Name.Equals("Authorization", StringComparison.OrdinalIgnoreCase)))
			{
				// Uses the provider's shared token task; a fault or cancellation of the fetch
				// surfaces here from the await.
				ObsaDexAccessToken accessToken = await _accessTokenProvider.GetAccessTokenAsync().ConfigureAwait(false);

				request.AddHeader("Authorization", "Bearer " + accessToken.AccessToken);
			}
		}
	}
}
