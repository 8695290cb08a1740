/*
 * Test fixture that signs a user in once at its own CloudServer, then serves LibraryClient tests
 * through a client built on that sign-in. AddDestination adds destinations over the server's HTTP
 * API with the same bearer token, and TempFile makes files to upload. Dispose shuts the server
 * down.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.Stubs;
using ObsaDex.Tests.CloudServicesApi;
using SharedLibrary.Product.Services.Clients;

namespace ObsaDex.Tests.SharedLibrary
{
    // A signed-in user's cloud library at the stand-in cloud, with the destinations an account would hold.
    public sealed class Library : IDisposable
    {
        /// <summary>
        /// Each Library owns its server, so tests never share cloud state.
        /// </summary>
        public readonly CloudServer Cloud = new CloudServer();
        public readonly IOauth2AccessTokenProvider User;
        public readonly LibraryClient Client;

        public Library()
        {
            User = CloudServicesApi.Cloud.SignIn(Cloud, "ann");
            // The app name given here is the same one tests pass to the Load*Destinations calls.
            Client = new LibraryClient(Cloud.BaseUrl, "ScreenCapture", User);
        }

        // Adds a destination as the library's web pages do.
        public Destination AddDestination(string name, string shortName, string type = null, string accessToken = null)
        {
            using (var http = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Post, Cloud.BaseUrl + "library/destinations");
                // The token comes from the same provider the client uses, so the destination
                // belongs to this user.
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", User.GetAccessTokenAsync().Result.AccessToken);
                // Newtonsoft writes a byte[] as base64. A null access token stays null.
                request.Content = new StringContent(JsonConvert.SerializeObject(new { Name = name, ShortName = shortName, Type = type, AccessToken = accessToken == null ? null : Encoding.UTF8.GetBytes(accessToken) }), Encoding.UTF8, "application/json");
                var response = http.SendAsync(request).Result;
                // A failed add throws here, which fails the test at the point of setup.
                response.EnsureSuccessStatusCode();
                return JObject.Parse(response.Content.ReadAsStringAsync().Result).ToObject<Destination>();
            }
        }

        public static string TempFile(string name, string text)
        {
            // A new GUID folder for each call keeps the requested file name exact, since tests
            // check it, while repeated names never clash.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose() => Cloud.Dispose();
    }
}
