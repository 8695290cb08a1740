// Stand-in for RestSharp.Portable: the client interface (only the members parts 003 and 006 call).
using System;
using System.Threading.Tasks;
using RestSharp.Portable.Authenticators;

namespace RestSharp.Portable
{
    public interface IRestClient
    {
        Uri BaseUrl { get; set; }

        IAsyncAuthenticator Authenticator { get; set; }

        Task<IRestResponse> ExecuteAsync(IRestRequest request);

        Task<IRestResponse<T>> ExecuteAsync<T>(IRestRequest request);
    }
}
