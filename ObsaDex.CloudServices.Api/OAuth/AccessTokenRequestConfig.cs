/*
 * Holds what an access-token request needs beyond the base client settings: a redirect URI and
 * scopes, where null scopes become an empty list.
 */
using System;
using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.OAuth
{
	public class AccessTokenRequestConfig : BaseClientConfig
	{
		public Uri RedirectUri { get; private set; }

		public IEnumerable<string> Scopes { get; private set; }

		public AccessTokenRequestConfig(string clientId, string clientSecret, Uri redirectUri, string stsUrl, IEnumerable<string> scopes)
			: base(clientId, clientSecret, stsUrl)
		{
			RedirectUri = redirectUri;
			Scopes = scopes ?? new string[0];
		}
	}
}
