// Stand-in for RestSharp.Portable: a request built from parameters, sent by RestClient.
using System.Collections.Generic;
using System.Net.Http;
using RestSharp.Portable.Serializers;

namespace RestSharp.Portable
{
    public class RestRequest : IRestRequest
    {
        public RestRequest()
            : this(string.Empty, HttpMethod.Get)
        {
        }

        public RestRequest(HttpMethod method)
            : this(string.Empty, method)
        {
        }

        public RestRequest(string resource)
            : this(resource, HttpMethod.Get)
        {
        }

        public RestRequest(string resource, HttpMethod method)
        {
            Resource = resource;
            Method = method;
            Serializer = new JsonSerializer();
        }

        public string Resource { get; set; }

        public HttpMethod Method { get; set; }

        public JsonSerializer Serializer { get; set; }

        public IList<Parameter> Parameters { get; } = new List<Parameter>();

        public ContentCollectionMode ContentCollectionMode { get; set; }

        public IRestRequest AddParameter(string name, object value, ParameterType type = ParameterType.GetOrPost)
        {
            Parameters.Add(new Parameter { Name = name, Value = value, Type = type });
            return this;
        }

        public IRestRequest AddHeader(string name, object value) => AddParameter(name, value, ParameterType.HttpHeader);

        public IRestRequest AddUrlSegment(string name, object value) => AddParameter(name, value, ParameterType.UrlSegment);

        public IRestRequest AddBody(object obj)
        {
            Parameters.Add(new Parameter { Value = Serializer.Serialize(obj), Type = ParameterType.RequestBody, ContentType = Serializer.ContentType });
            return this;
        }

        public IRestRequest AddJsonBody(object obj)
        {
            Serializer = new JsonSerializer();
            return AddBody(obj);
        }

        public IRestRequest AddFile(string name, byte[] bytes, string fileName, string contentType = "application/octet-stream")
        {
            Parameters.Add(new Parameter { Name = name, Value = bytes, FileName = fileName, ContentType = contentType, Type = ParameterType.GetOrPost });
            return this;
        }
    }
}
