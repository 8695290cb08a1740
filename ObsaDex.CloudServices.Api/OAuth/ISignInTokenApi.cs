/*
 * Fetches sign-in tokens asynchronously; two overloads get domain-restricted ones, one taking a
 * session restriction string.
 */
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.OAuth
{
	public interface ISignInTokenApi
	{
		Task<ObsaDexSignInToken> GetSignInTokenAsync();

		Task<ObsaDexSignInToken> GetDomainRestrictedSigninTokenAsync();

		Task<ObsaDexSignInToken> GetDomainRestrictedSigninTokenAsync(string sessionAuthorizationRestriction);
	}
}
