/*
 * Holds a base URL, set only by the constructor and read-only outside it.
 */
namespace ObsaDex.CloudServices.Api
{
    public class ApiConfig
    {
        public string BaseUrl { get; private set; }

        public ApiConfig(string baseUrl)
        {
            BaseUrl = baseUrl;
        }
    }
}
