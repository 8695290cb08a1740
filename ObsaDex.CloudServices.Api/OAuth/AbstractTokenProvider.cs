using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using RestSharp.Portable;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;

namespace ObsaDex.CloudServices.Api.OAuth
{
	/// <summary>
	/// Fetches an access token from the token service once and hands it out until it expires.
	/// </summary>
	public abstract class AbstractTokenProvider : IOauth2AccessTokenProvider
	{
		protected readonly string _stsBaseUrl;
		protected readonly string _accessTokenPath;
		protected readonly string _clientId;
		protected readonly string _clientSecret;
		protected readonly IEnumerable<string> _scopes;

		private readonly object _lock = new object();
		private Task<ObsaDexAccessToken> _accessTokenTask;

		protected AbstractTokenProvider(AccessTokenRequestConfig config)
		{
			_stsBaseUrl = config.StsUrl;
			_accessTokenPath = OAuthConstants.AccessTokenPath;
			_clientId = config.ClientId;
			_clientSecret = config.ClientSecret;
			_scopes = config.Scopes;
		}

		public Task<ObsaDexAccessToken> GetAccessTokenAsync()
		{
			// The lock makes concurrent callers share one pending request instead of each starting
			// its own.
			lock (_lock)
			{
				var task = _accessTokenTask;
				// A new fetch starts only when there is none yet, the last one faulted or was
				// cancelled, or its token has expired. A task still running is handed out as is,
				// so Result is read only after completion and never blocks inside the lock.
				if (task == null || task.IsFaulted || task.IsCanceled || (task.Status == TaskStatus.RanToCompletion && task.Result.ExpiresAt <= DateTime.UtcNow))
				{
					_accessTokenTask = task = GetObsaDexAccessTokenAsync();
				}

				return task;
			}
		}

		/// <summary>
		/// Called while the lock is held, so it should return its task without waiting on the
		/// request.
		/// </summary>
		protected abstract Task<ObsaDexAccessToken> GetObsaDexAccessTokenAsync();

		/// <summary>
		/// Turns an error status from the token service into an exception: a refused grant or client (400, 401, 403)
		/// into <see cref="UnauthorizedException"/>, any other status but 200 into <see cref="UnexpectedServerResponseException"/>.
		/// </summary>
		/// <param name="message">The exception's message, or null for one made from the response.</param>
		protected static void HandleErrorsFromResponse(IRestResponse response, string message)
		{
			switch (response.StatusCode)
			{
				// Only 200 passes. Any other success code, such as 201, falls to the default and
				// throws.
				case HttpStatusCode.OK:
					return;
				case HttpStatusCode.BadRequest:
				case HttpStatusCode.Unauthorized:
				case HttpStatusCode.Forbidden:
					throw new UnauthorizedException(message ?? response.ToErrorString());
				default:
					throw new UnexpectedServerResponseException(
						message ?? string.Format(CultureInfo.InvariantCulture, "Token service returned unexpected status code of {0}. {1}", response.StatusCode, response.ToErrorString()),
						response);
			}
		}
	}
}
