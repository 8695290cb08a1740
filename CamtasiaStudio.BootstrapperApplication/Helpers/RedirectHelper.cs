namespace CSBA.Helpers
{
    using System;

    /// <summary>
    /// Forms the links the installer's messages point the user to
    /// </summary>
    public static class RedirectHelper
    {
        /// <summary>
        /// The product's redirect page; a target names where it sends the user
        /// </summary>
        private const string RedirectBaseUri = "https://www.obsadex.com/redirect.asp";

        /// <summary>
        /// Forms the redirect link for a target
        /// </summary>
        /// <param name="target">the target the redirect page knows</param>
        /// <returns>the link</returns>
        public static string FormRedirectUri(string target)
        {
            // The target is escaped so spaces, '&' or '=' in it cannot break the query; "a b"
            // becomes "a%20b". A null target throws ArgumentNullException.
            return string.Format("{0}?target={1}&product=camtasia", RedirectBaseUri, Uri.EscapeDataString(target));
        }
    }
}
