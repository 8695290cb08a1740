using System;
using Newtonsoft.Json.Linq;

namespace ObsaDex.CloudServices.Api.OAuth
{
	public static class ObsaDexAccessTokenHelper
	{
		/// <summary>
		/// Reads the token service's JSON body: access_token and expires_in (seconds from now; a token without it does not expire).
		/// </summary>
		public static ObsaDexAccessToken ConvertFromStsTokenResponseBody(string responseBody)
		{
			JObject body = JObject.Parse(responseBody);
			// A missing or null expires_in gives null here. A value of 3600 means one hour after
			// this call, in UTC.
			var expiresIn = (double?)body["expires_in"];
			return new ObsaDexAccessToken
			{
				AccessToken = (string)body["access_token"],
				ExpiresAt = expiresIn.HasValue ? DateTime.UtcNow.AddSeconds(expiresIn.Value) : DateTime.MaxValue
			};
		}
	}
}
