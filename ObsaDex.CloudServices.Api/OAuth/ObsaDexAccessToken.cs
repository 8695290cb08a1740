/*
 * An access token and its expiry; the helper fills ExpiresAt in UTC.
 */
using System;

namespace ObsaDex.CloudServices.Api.OAuth
{
	public class ObsaDexAccessToken
	{
		public string AccessToken { get; set; }

		public DateTime ExpiresAt { get; set; }
	}
}
