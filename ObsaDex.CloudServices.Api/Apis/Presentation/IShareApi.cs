/*
 * Updates an existing share, named by its hash, asynchronously.
 */
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
	public interface IShareApi
	{
		Task UpdateShareAsync(string shareHash, UpdateShareRequest updateShareRequest);
	}
}
