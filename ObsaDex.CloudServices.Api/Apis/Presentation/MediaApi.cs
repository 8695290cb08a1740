/*
 * Sends a media record to the presentation service: the constructor builds an authenticated client
 * on BasePresentUrl plus api/v1, and PostMediaAsync posts the record to media as JSON.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using RestSharp.Portable;
using ObsaDex.CloudServices.Api.Clients.Presentation;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
	/// <summary>
	/// The presentation service's media records (api/v1/media on PresentationConfig's BasePresentUrl).
	/// </summary>
	public class MediaApi : BaseApi, IMediaApi
	{
		public MediaApi(IOauth2AccessTokenProvider tokenProvider, PresentationConfig config)
			: base(tokenProvider, new ApiConfig(config.BasePresentUrl), "api/v1", true)
		{
		}

		public Task PostMediaAsync(MediaInfo mediaInfo)
		{
			var request = new RestRequest("media", HttpMethod.Post);
			request.AddHeader("Accept", "application/json");
			request.AddJsonBody(mediaInfo);

			// Any status other than 201 Created, including 200 OK, becomes a PostMediaException
			// that carries the response's error text; the true value is dropped, since callers get
			// only a Task.
			return RestClient.ExecuteAsync(request).ContinueAndPropagateExceptions(response =>
			{
				if (response.StatusCode != HttpStatusCode.Created)
				{
					throw new PostMediaException(response.ToErrorString());
				}

				return true;
			});
		}
	}
}
