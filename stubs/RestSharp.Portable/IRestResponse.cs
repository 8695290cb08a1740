// Stand-in for RestSharp.Portable: responses (a non-2xx status is a response, not an exception).
using System.Net;

namespace RestSharp.Portable
{
    public interface IRestResponse
    {
        HttpStatusCode StatusCode { get; }

        string StatusDescription { get; }

        byte[] RawBytes { get; }
    }

    public interface IRestResponse<T> : IRestResponse
    {
        T Data { get; }
    }

    internal class RestResponse<T> : IRestResponse<T>
    {
        public HttpStatusCode StatusCode { get; set; }

        public string StatusDescription { get; set; }

        public byte[] RawBytes { get; set; }

        public T Data { get; set; }
    }
}
