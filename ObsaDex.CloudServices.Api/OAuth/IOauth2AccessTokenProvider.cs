/*
 * Supplies an access token on demand, asynchronously, for authenticating requests.
 */
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.OAuth
{
	public interface IOauth2AccessTokenProvider
	{
		Task<ObsaDexAccessToken> GetAccessTokenAsync();
	}
}
