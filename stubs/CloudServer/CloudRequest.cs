// Stand-in for the ObsaDex cloud services: one request as the handlers see it (JSON, form and multipart bodies).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ObsaDex.Stubs
{
    public sealed class CloudRequest
    {
        internal CloudRequest(HttpListenerRequest request)
        {
            Method = request.HttpMethod;
            Path = request.Url.AbsolutePath;
            Query = request.QueryString;
            Headers = request.Headers;
            ContentType = request.ContentType ?? string.Empty;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                Body = buffer.ToArray();
            }
        }

        public string Method { get; }

        public string Path { get; }

        public NameValueCollection Query { get; }

        public NameValueCollection Headers { get; }

        public string ContentType { get; }

        public byte[] Body { get; }

        /// <summary>The values of the route's {name} segments.</summary>
        public Dictionary<string, string> RouteValues { get; internal set; }

        /// <summary>The user the request's bearer token belongs to, or null.</summary>
        public string User { get; internal set; }

        public string BearerToken
        {
            get
            {
                var header = Headers["Authorization"] ?? string.Empty;
                return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
            }
        }

        public string this[string routeValue] => RouteValues[routeValue];

        public string Text => Encoding.UTF8.GetString(Body);

        public bool IsMultipart => ContentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase);

        /// <summary>The JSON body as an object, or null when the body is not a JSON object.</summary>
        public JObject Json()
        {
            try
            {
                return JToken.Parse(Text) as JObject;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The application/x-www-form-urlencoded body's fields.</summary>
        public Dictionary<string, string> Form()
        {
            return Text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(kv => Decode(kv[0]), kv => kv.Length > 1 ? Decode(kv[1]) : string.Empty);
        }

        /// <summary>The multipart/form-data body's parts, by field name.</summary>
        public Dictionary<string, byte[]> Parts()
        {
            var parts = new Dictionary<string, byte[]>();
            var boundaryMatch = Regex.Match(ContentType, "boundary=\"?([^\";]+)\"?");
            if (!boundaryMatch.Success)
            {
                return parts;
            }

            var delimiter = Encoding.ASCII.GetBytes("--" + boundaryMatch.Groups[1].Value);
            var start = IndexOf(Body, delimiter, 0);
            while (start >= 0)
            {
                var headersStart = start + delimiter.Length + 2;
                var next = IndexOf(Body, delimiter, headersStart);
                if (next < 0)
                {
                    break;
                }

                var headersEnd = IndexOf(Body, Encoding.ASCII.GetBytes("\r\n\r\n"), headersStart);
                if (headersEnd > 0 && headersEnd < next)
                {
                    var headers = Encoding.UTF8.GetString(Body, headersStart, headersEnd - headersStart);
                    var name = Regex.Match(headers, "(?:^|;)\\s*name=(?:\"(?<v>[^\"]*)\"|(?<v>[^;\\r\\n]*))", RegexOptions.Multiline);
                    var contentStart = headersEnd + 4;
                    var content = new byte[Math.Max(0, next - 2 - contentStart)];
                    Array.Copy(Body, contentStart, content, 0, content.Length);
                    parts[name.Groups["v"].Value] = content;
                }

                start = next;
            }

            return parts;
        }

        private static string Decode(string value) => Uri.UnescapeDataString(value.Replace('+', ' '));

        private static int IndexOf(byte[] haystack, byte[] needle, int from)
        {
            for (var i = from; i <= haystack.Length - needle.Length; i++)
            {
                var j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j])
                {
                    j++;
                }

                if (j == needle.Length)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
