using System;
using System.Net.Http;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.Stubs;

namespace ObsaDex.Tests.CloudServicesApi
{
    // Signs a user in at the stand-in cloud as the product does: a one-time code exchanged by part 006's token provider.
    internal static class Cloud
    {
        /// <summary>
        /// The server refuses a code issued for another redirect, so IssueCode and Config both take
        /// this URI.
        /// </summary>
        public static readonly Uri RedirectUri = new Uri("http://localhost/signed-in");

        public static AccessTokenRequestConfig Config(CloudServer cloud, string secret = CloudServer.DefaultClientSecret) =>
            new AccessTokenRequestConfig(CloudServer.DefaultClientId, secret, RedirectUri, cloud.BaseUrl, new[] { "storage" });

        /// <summary>
        /// The code is issued for the same client id and redirect that Config sends, so exchanging
        /// it succeeds.
        /// </summary>
        public static SimpleAccessTokenProvider SignIn(CloudServer cloud, string user) =>
            new SimpleAccessTokenProvider(cloud.IssueCode(user, CloudServer.DefaultClientId, RedirectUri.AbsoluteUri), Config(cloud));

        public static byte[] Download(string url)
        {
            using (var http = new HttpClient())
            {
                return http.GetByteArrayAsync(url).Result;
            }
        }
    }
}
