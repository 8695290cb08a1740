using System;
using System.Collections.Generic;
using System.Net.Http;
using DrariZo;
using GoogleServer;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObsaDex.Tests.GoogleDrive
{
    // GoogleDriveDefines are process-wide: every test that points them at a stand-in runs in this collection.
    [CollectionDefinition("GoogleDrive", DisableParallelization = true)]
    public class GoogleDriveCollection
    {
    }

    // Records the progress it is given, tells OnProgress of it and asks to cancel once it passes CancelAt.
    public sealed class ProgressLog : IProgress
    {
        public readonly List<double> Values = new List<double>();
        public double CancelAt = double.MaxValue;
        public Action<double> OnProgress = delegate { };

        public void SetProgress(double dPercent)
        {
            Values.Add(dPercent);
            OnProgress(dPercent);
        }

        /// <summary>
        /// An empty log never asks to cancel, and with the default CancelAt of double.MaxValue no
        /// finite progress does.
        /// </summary>
        public bool GetCanceled() => Values.Count > 0 && Values[Values.Count - 1] >= CancelAt;
    }

    // A stand-in Google on a free port, the endpoints pointed at it, and a registry root of the test's own.
    public sealed class GoogleHost : IDisposable
    {
        public readonly Server Server = new Server(TestHttpServer.FreePort());
        /// <summary>
        /// A fresh GUID subkey per host, so stored tokens start empty and Dispose can drop the
        /// whole tree.
        /// </summary>
        public readonly string Root = @"Software\ObsaDexTests\" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// These are static and stay pointed at this server after Dispose, which is why the
        /// collection runs serially.
        /// </summary>
        public GoogleHost()
        {
            GoogleDriveDefines.AUTHORIZATION_URL = Server.BaseUrl + "o/oauth2/v2/auth";
            GoogleDriveDefines.TOKEN_URL = Server.BaseUrl + "token";
            GoogleDriveDefines.DRIVE_API_URL = Server.BaseUrl + "drive/v2/";
            GoogleDriveDefines.USERINFO_URL = Server.BaseUrl + "oauth2/v3/userinfo";
        }

        public GoogleDriveLib NewLib() => new GoogleDriveLib(Root, "client-1", "secret-1");

        // The host's part: open the authorization URL in a "browser" and catch the redirect to REDIRECT_URI.
        public string Consent(string url)
        {
            // Redirects are not followed, so the response's Location, which carries the code, is
            // returned as is.
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                return client.GetAsync(url).Result.Headers.Location.ToString();
            }
        }

        public GoogleDriveLib SignIn(string name, string email)
        {
            Server.UserName = name;
            Server.UserEMail = email;
            GoogleDriveLib lib = NewLib();
            string url = null;
            lib.RequestUserAuthorization(ref url);
            // "" + turns a null error into an empty message.
            Assert.True(lib.ObtainAccessToken(Consent(url)), "" + lib.GetError());
            return lib;
        }

        public string Add(string owner, string title, string mimeType, string parent = null, byte[] content = null)
        {
            var metadata = new JObject { ["title"] = title, ["mimeType"] = mimeType };
            // parents is an array of {id} objects, as Drive v2 takes it.
            if (parent != null) metadata["parents"] = new JArray(new JObject { ["id"] = parent });
            return Server.AddFile(owner, metadata, content);
        }

        public void Dispose()
        {
            Server.Dispose();
            // false: no throw if the library never created the subkey.
            Registry.CurrentUser.DeleteSubKeyTree(Root, false);
        }
    }
}
