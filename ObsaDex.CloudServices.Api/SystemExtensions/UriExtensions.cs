using System;

namespace ObsaDex.CloudServices.Api.SystemExtensions
{
    public static class UriExtensions
    {
        /// <summary>
        /// The scheme, host and port of the URI, without path or trailing slash (e.g. "https://host:8080").
        /// </summary>
        public static string GetBaseUri(this Uri uri)
        {
            return uri.GetLeftPart(UriPartial.Authority);
        }
    }
}
