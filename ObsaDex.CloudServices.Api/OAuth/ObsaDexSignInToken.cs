/*
 * A sign-in token, read from the JSON field signin_token.
 */
using Newtonsoft.Json;

namespace ObsaDex.CloudServices.Api.OAuth
{
	public class ObsaDexSignInToken
	{
		[JsonProperty("signin_token")]
		public string Token { get; set; }
	}
}
