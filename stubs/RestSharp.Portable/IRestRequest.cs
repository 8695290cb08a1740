// Stand-in for RestSharp.Portable: the request interface (only the members parts 003 and 006 call).
using System.Collections.Generic;
using System.Net.Http;
using RestSharp.Portable.Serializers;

namespace RestSharp.Portable
{
    public interface IRestRequest
    {
        string Resource { get; set; }

        HttpMethod Method { get; set; }

        JsonSerializer Serializer { get; set; }

        IList<Parameter> Parameters { get; }

        ContentCollectionMode ContentCollectionMode { get; set; }

        IRestRequest AddParameter(string name, object value, ParameterType type = ParameterType.GetOrPost);

        IRestRequest AddHeader(string name, object value);

        IRestRequest AddUrlSegment(string name, object value);

        IRestRequest AddBody(object obj);

        IRestRequest AddJsonBody(object obj);

        IRestRequest AddFile(string name, byte[] bytes, string fileName, string contentType = "application/octet-stream");
    }
}
