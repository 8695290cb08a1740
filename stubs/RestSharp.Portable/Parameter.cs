// Stand-in for RestSharp.Portable: request parameters (only the members parts 003 and 006 call).
namespace RestSharp.Portable
{
    public enum ParameterType
    {
        GetOrPost,
        UrlSegment,
        HttpHeader,
        RequestBody
    }

    public enum ContentCollectionMode
    {
        MultiPart = 1 // 0, the default, is multipart only for files
    }

    public class Parameter
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public ParameterType Type { get; set; }

        public string ContentType { get; set; }

        public string FileName { get; set; }

        public bool IsFile => FileName != null;
    }
}
