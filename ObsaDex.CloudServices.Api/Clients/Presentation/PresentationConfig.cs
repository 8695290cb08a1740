/*
 * Settings for a presentation client. The client id, secret and token service URL go to
 * BaseClientConfig, and this class adds a redirect URI, scope and two base URLs. The shorter
 * constructor fills the base URLs from ApiUrls defaults. The longer one runs the shorter one first
 * and then replaces both URLs.
 */
using System;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Clients.Presentation
{
    public class PresentationConfig : BaseClientConfig
    {
        public Uri RedirectUri { get; private set; }

        public string BasePresentUrl { get; private set; }

        public string BaseStorageUrl { get; private set; }

        public string Scope { get; private set; }

        /// <summary>
        /// Neither constructor sets this, so it stays null until a caller assigns it.
        /// </summary>
        public IMultiplexingHint MultiplexingHint { get; set; }

        public PresentationConfig(string basePresentUrl, string baseStorageUrl, string clientId, string clientSecret, Uri redirectUri, string stsUrl, string scope)
            : this(clientId, clientSecret, redirectUri, stsUrl, scope)
        {
            // These assignments run after the chained constructor, so they replace the ApiUrls
            // defaults it stored.
            BasePresentUrl = basePresentUrl;
            BaseStorageUrl = baseStorageUrl;
        }

        public PresentationConfig(string clientId, string clientSecret, Uri redirectUri, string stsUrl, string scope)
            : base (clientId, clientSecret, stsUrl)
        {
            BasePresentUrl= ApiUrls.PresentationBaseUrl;
            BaseStorageUrl = ApiUrls.StorageBaseUrl;
            RedirectUri = redirectUri;
            Scope = scope;
        }
    }
}
