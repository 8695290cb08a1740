/*
 * Posts a media record to the presentation service asynchronously.
 */
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
	public interface IMediaApi
	{
		Task PostMediaAsync(MediaInfo mediaInfo);
	}
}
