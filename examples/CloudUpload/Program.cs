// Signs a user in at the cloud's token service, uploads the file given on the command line with StorageClient and
// prints the new file's id and content URL. Usage: CloudUpload.exe CLOUD_URL FILE [USER]
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Api.SystemWrapper;

namespace CloudUpload
{
    public static class Program
    {
        /// <summary>
        /// Sent with the token request; the same ClientId also goes into the authorize URL.
        /// </summary>
        private const string ClientId = "obsadex-example";
        private const string ClientSecret = "example-secret";
        /// <summary>
        /// The same value goes into the authorize URL and into AccessTokenRequestConfig; the
        /// redirect is never followed, so no server needs to run at this address.
        /// </summary>
        private static readonly Uri RedirectUri = new Uri("http://localhost/signed-in");

        public static async Task<int> Main(string[] args)
        {
            // Exit codes: 2 for bad usage, 1 when sign-in returns no code, 0 after an upload.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: CloudUpload.exe CLOUD_URL FILE [USER]");
                return 2;
            }

            // One or more trailing slashes become exactly one, and a missing slash is added, so
            // the relative paths appended later join cleanly.
            var cloudUrl = args[0].TrimEnd('/') + "/";
            // The optional third argument is the login hint; without it, demo is used.
            var code = await SignInAsync(cloudUrl, args.Length > 2 ? args[2] : "demo");
            if (code == null)
            {
                Console.Error.WriteLine("sign-in failed: the token service sent no code");
                return 1;
            }
            var config = new AccessTokenRequestConfig(ClientId, ClientSecret, RedirectUri, cloudUrl, new[] { "storage" });
            var tokenProvider = new SimpleAccessTokenProvider(code, config);
            // The token is fetched here, before the upload, and its expiry is printed in the "u"
            // (universal sortable) format.
            Console.WriteLine("signed in, access token expires " + (await tokenProvider.GetAccessTokenAsync()).ExpiresAt.ToString("u"));

            var storage = new StorageClient(tokenProvider, cloudUrl);
            // Attached before UploadAsync starts, so every progress report is printed.
            storage.UploadProgressChanged += (s, e) => Console.WriteLine("{0}: {1} of {2} bytes", e.FileName, e.BytesSent, e.TotalBytes);
            var file = await storage.UploadAsync(args[1], new FileWrap());
            Console.WriteLine("file id:     " + file.Id);
            Console.WriteLine("content URL: " + file.ContentUrl);
            return 0;
        }

        // The sign-in page redirects back to the client with a one-time code.
        private static async Task<string> SignInAsync(string cloudUrl, string user)
        {
            // Automatic redirects are off, so the redirect response itself comes back and its
            // Location header can be read.
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var url = cloudUrl + "oauth/v1/Authorize?client_id=" + ClientId + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri.AbsoluteUri) + "&login_hint=" + Uri.EscapeDataString(user);
                var response = await http.GetAsync(url);
                // A missing Location gives an empty string and so no match; the code is the text
                // after code= up to the next &, returned still escaped, so code=ab%2Fc gives
                // ab%2Fc.
                var match = Regex.Match(response.Headers.Location?.OriginalString ?? string.Empty, "[?&]code=([^&]+)");
                return match.Success ? match.Groups[1].Value : null;
            }
        }
    }
}
