// Stand-in for RestSharp.Portable: the JSON body serializer, on Newtonsoft.Json.
using Newtonsoft.Json;

namespace RestSharp.Portable.Serializers
{
    public class JsonSerializer
    {
        public string ContentType { get; set; } = "application/json";

        public string Serialize(object obj) => JsonConvert.SerializeObject(obj);
    }
}
