/*
 * Represents a thumbnail at a fixed URL and checks whether it exists yet by probing that URL.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using RestSharp.Portable;
using ObsaDex.CloudServices.Api.RestSharp;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public class Thumbnail : IThumbnail
    {
        public string FileId { get; set; }
        public string FileName { get; set; }
        public string Folder { get; set; }
        /// <summary>
        /// This property is get-only, so the location is fixed by the constructor.
        /// </summary>
        public string Url { get; }
        public double TimeOffsetInSeconds { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int MinDimension { get; set; }

        public Thumbnail(string url)
        {
            Url = url;
        }

        /// <summary>
        /// Sends a HEAD request to Url and returns true only for status 200, so callers can poll
        /// until generation finishes. Every other status yields false.
        /// </summary>
        public async Task<bool> IsReadyAsync()
        {
            var response = await RestClientFactory.Create(Url)
                .ExecuteAsync(new RestRequest(HttpMethod.Head)).ConfigureAwait(false);
            return response.StatusCode == HttpStatusCode.OK;
        }
    }
}
