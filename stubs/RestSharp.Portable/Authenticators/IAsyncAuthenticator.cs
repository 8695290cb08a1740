// Stand-in for RestSharp.Portable: an authenticator the client applies before each request.
using System.Threading.Tasks;

namespace RestSharp.Portable.Authenticators
{
    public interface IAsyncAuthenticator
    {
        Task Authenticate(IRestClient client, IRestRequest request);
    }
}
