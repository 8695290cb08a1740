/*
 * Changes an existing share on the presentation service: an authenticated client on BasePresentUrl
 * plus api/v1 sends a PUT to shares/{hash} with the request as JSON.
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
	/// The presentation service's shares (api/v1/shares on PresentationConfig's BasePresentUrl).
	/// </summary>
	public class ShareApi : BaseApi, IShareApi
	{
		public ShareApi(IOauth2AccessTokenProvider tokenProvider, PresentationConfig config)
			: base(tokenProvider, new ApiConfig(config.BasePresentUrl), "api/v1", true)
		{
		}

		public Task UpdateShareAsync(string shareHash, UpdateShareRequest updateShareRequest)
		{
			var request = new RestRequest("shares/{hash}", HttpMethod.Put);
			// The hash fills the {hash} segment; for example, hash abc gives shares/abc under the
			// api/v1 base.
			request.AddUrlSegment("hash", shareHash);
			request.AddHeader("Accept", "application/json");
			request.AddJsonBody(updateShareRequest);

			return RestClient.ExecuteAsync(request).ContinueAndPropagateExceptions(response =>
			{
				// Only 200 OK counts as success; any other status, even 204, raises
				// UpdateShareException with the response's error text.
				if (response.StatusCode != HttpStatusCode.OK)
				{
					throw new UpdateShareException(response.ToErrorString());
				}

				return true;
			});
		}
	}
}
