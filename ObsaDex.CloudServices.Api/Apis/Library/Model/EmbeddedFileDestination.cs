namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    using System;

    /// <summary>
    /// A destination the library's web pages name by its show address (.../Destinations/Show/{id}).
    /// </summary>
    public class EmbeddedFileDestination : Destination
    {
        public const string ShowUriComponent = "/Destinations/Show";

        /// <summary>
        /// Reads the destination a show address names; null when the address shows no destination.
        /// </summary>
        public static EmbeddedFileDestination FromUrl(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return null;
            }

            var path = uri.AbsolutePath;
            // Matched ignoring case against the path only, so a query string cannot supply the id.
            var index = path.IndexOf(ShowUriComponent, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
            {
                return null;
            }

            long id;
            // Slashes around the id are trimmed: "/Destinations/Show/42/" gives 42,
            // "/Destinations/Show/42/x" gives null.
            if (!long.TryParse(path.Substring(index + ShowUriComponent.Length).Trim('/'), out id))
            {
                return null;
            }

            return new EmbeddedFileDestination { Id = id, Url = url };
        }
    }
}
