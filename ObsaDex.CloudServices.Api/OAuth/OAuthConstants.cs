/*
 * Token service paths; AccessTokenPath works out to "/oauth/v1/Token".
 */
namespace ObsaDex.CloudServices.Api.OAuth
{
	public static class OAuthConstants
	{
		public const string OAuthVersionPath = "/oauth/v1";

		public const string AccessTokenPath = OAuthVersionPath + "/Token";
	}
}
