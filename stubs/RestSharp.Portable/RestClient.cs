// Stand-in for RestSharp.Portable: a client that sends RestRequests over System.Net.Http.HttpClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp.Portable.Authenticators;

namespace RestSharp.Portable
{
    public class RestClient : IRestClient, IDisposable
    {
        private readonly HttpClient _httpClient = new HttpClient();

        public RestClient(string baseUrl)
            : this(new Uri(baseUrl))
        {
        }

        public RestClient(Uri baseUrl)
        {
            BaseUrl = baseUrl;
        }

        public Uri BaseUrl { get; set; }

        public IAsyncAuthenticator Authenticator { get; set; }

        public async Task<IRestResponse> ExecuteAsync(IRestRequest request) => await ExecuteAsync<object>(request, false).ConfigureAwait(false);

        public Task<IRestResponse<T>> ExecuteAsync<T>(IRestRequest request) => ExecuteAsync<T>(request, true);

        private async Task<IRestResponse<T>> ExecuteAsync<T>(IRestRequest request, bool deserialize)
        {
            if (Authenticator != null)
            {
                await Authenticator.Authenticate(this, request).ConfigureAwait(false);
            }

            using (var message = BuildMessage(request))
            using (var httpResponse = await _httpClient.SendAsync(message).ConfigureAwait(false))
            {
                var response = new RestResponse<T>
                {
                    StatusCode = httpResponse.StatusCode,
                    StatusDescription = httpResponse.ReasonPhrase,
                    RawBytes = await httpResponse.Content.ReadAsByteArrayAsync().ConfigureAwait(false)
                };
                // Every status, 4xx and 5xx included, comes back here as a response with Data left
                // at its default; RestSharp.Portable's RestClient throws on a non-success status
                // unless IgnoreResponseStatusCode is set, and this stub has no such setting.
                if (deserialize && httpResponse.IsSuccessStatusCode && response.RawBytes.Length > 0)
                {
                    response.Data = JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(response.RawBytes));
                }

                return response;
            }
        }

        private HttpRequestMessage BuildMessage(IRestRequest request)
        {
            var resource = request.Resource ?? string.Empty;
            foreach (var segment in request.Parameters.Where(p => p.Type == ParameterType.UrlSegment))
            {
                resource = resource.Replace("{" + segment.Name + "}", Uri.EscapeDataString(Convert.ToString(segment.Value)));
            }

            var url = BaseUrl.AbsoluteUri;
            if (resource.Length > 0)
            {
                url = url.TrimEnd('/') + "/" + resource.TrimStart('/');
            }

            var method = request.Method ?? HttpMethod.Get;
            var inQuery = method == HttpMethod.Get || method == HttpMethod.Delete || method == HttpMethod.Head;
            var body = request.Parameters.FirstOrDefault(p => p.Type == ParameterType.RequestBody);
            var files = request.Parameters.Where(p => p.IsFile).ToList();
            var fields = request.Parameters.Where(p => p.Type == ParameterType.GetOrPost && !p.IsFile).ToList();
            if (inQuery && fields.Count > 0)
            {
                url += (url.Contains("?") ? "&" : "?") + string.Join("&", fields.Select(p => Uri.EscapeDataString(p.Name) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value))));
                fields.Clear(); // sent in the query, so not in the body
            }

            var message = new HttpRequestMessage(method, url);
            if (files.Count > 0 || request.ContentCollectionMode == ContentCollectionMode.MultiPart)
            {
                var multipart = new MultipartFormDataContent();
                foreach (var field in fields)
                {
                    multipart.Add(new StringContent(Convert.ToString(field.Value)), field.Name);
                }

                foreach (var file in files)
                {
                    var content = new ByteArrayContent((byte[])file.Value);
                    content.Headers.ContentType = MediaTypeHeaderValue.Parse(file.ContentType);
                    multipart.Add(content, file.Name, file.FileName);
                }

                message.Content = multipart;
            }
            else if (body != null)
            {
                message.Content = new StringContent((string)body.Value, Encoding.UTF8, body.ContentType);
            }
            else if (fields.Count > 0)
            {
                message.Content = new FormUrlEncodedContent(fields.Select(p => new KeyValuePair<string, string>(p.Name, Convert.ToString(p.Value))));
            }

            foreach (var header in request.Parameters.Where(p => p.Type == ParameterType.HttpHeader))
            {
                if (!message.Headers.TryAddWithoutValidation(header.Name, Convert.ToString(header.Value)) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Name, Convert.ToString(header.Value));
                }
            }

            return message;
        }

        public void Dispose() => _httpClient.Dispose();
    }
}
