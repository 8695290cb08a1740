/*
 * Holds a client id, a client secret and an StsUrl, each set once by the constructor; the private
 * setters keep them read-only afterwards.
 */
namespace ObsaDex.CloudServices.Api
{
    public class BaseClientConfig
    {
        public string ClientId { get; private set; }

        public string ClientSecret { get; private set; }

        public string StsUrl { get; private set; }

        public BaseClientConfig(string clientId, string clientSecret, string stsUrl)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            StsUrl = stsUrl;
        }
    }
}
