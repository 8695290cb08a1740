/*
 * Tests the OAuth sign-in of GoogleDriveLib against the local server that GoogleHost starts. One
 * test walks the code flow from the authorization URL, through the consent redirect, to the token
 * exchange. It then checks that a new instance on the same registry root finds the stored token,
 * and that clearing the token signs out every later instance. The other test feeds in callbacks
 * that must be refused. Both run in the "GoogleDrive" collection because GoogleHost rewrites the
 * process-wide endpoint URLs.
 */
using System;
using System.Reflection;
using DrariZo;
using Google.Apis.Auth.OAuth2;
using Microsoft.Win32;
using Xunit;

namespace ObsaDex.Tests.GoogleDrive
{
    [Collection("GoogleDrive")]
    public class AuthorizationTests
    {
        [Fact]
        public void CodeFlowAuthenticatesAndTheTokensOutliveTheInstance()
        {
            using (var host = new GoogleHost())
            {
                GoogleDriveLib lib = host.NewLib();
                Assert.False(lib.IsAuthenticated());
                string url = null;
                // The URL filled in by RequestUserAuthorization must come back unchanged from
                // GetUserAuthorizationURL.
                Assert.True(lib.RequestUserAuthorization(ref url));
                string again = null;
                Assert.True(lib.GetUserAuthorizationURL(ref again));
                Assert.Equal(url, again);
                Assert.StartsWith(host.Server.BaseUrl + "o/oauth2/v2/auth?", url);
                Assert.Contains("client_id=client-1", url);
                Assert.Contains("access_type=offline", url);
                // The scopes are space-separated and escaped in the query, so the URL is unescaped
                // before the three scopes are matched in order.
                Assert.Contains("scope=" + GoogleDriveDefines.GOOGLEDRIVE_SCOPE + " " + GoogleDriveDefines.YOUTUBE_SCOPE + " " + GoogleDriveDefines.EMAIL_SCOPE, Uri.UnescapeDataString(url));

                // Google adds the scope and more after the code.
                string callback = host.Consent(url) + "&scope=" + Uri.EscapeDataString(GoogleDriveDefines.GOOGLEDRIVE_SCOPE) + "&authuser=0&prompt=consent";
                // A redirect that carries extra parameters after the code must still be recognized
                // as the callback.
                Assert.True(GoogleDriveLib.StartsWithCallbackURL(callback));
                Assert.True(lib.ObtainAccessToken(callback), "" + lib.GetError());
                Assert.True(lib.IsAuthenticated());

                // This instance shares the registry root, so it reports itself authenticated
                // before LoadAccessToken is called.
                GoogleDriveLib later = host.NewLib();
                Assert.True(later.IsAuthenticated());
                Assert.True(later.LoadAccessToken(), "" + later.GetError());
                // Reflection reads the private _UserCredential field to compare the loaded token
                // with the AccessToken value under Root\Google; renaming that field breaks this
                // test.
                var used = (UserCredential)typeof(GoogleDriveLib).GetField("_UserCredential", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(later);
                Assert.Equal(used.Token.AccessToken, Registry.GetValue(@"HKEY_CURRENT_USER\" + host.Root + @"\Google", "AccessToken", null));

                // Clearing removes the stored token, so fresh instances on the same root can
                // neither report authentication nor load a token.
                Assert.True(later.ClearAccessToken());
                Assert.False(later.IsAuthenticated());
                Assert.False(host.NewLib().IsAuthenticated());
                Assert.False(host.NewLib().LoadAccessToken());
            }
        }

        [Fact]
        public void RefusedCallbacksLeaveItUnauthenticated()
        {
            using (var host = new GoogleHost())
            {
                GoogleDriveLib lib = host.NewLib();
                // Three refusals are checked: an error callback, a redirect to another host, and a
                // code that the server never issued.
                Assert.False(lib.ObtainAccessToken(GoogleDriveDefines.REDIRECT_URI + "?error=access_denied"));
                Assert.False(lib.ObtainAccessToken("http://elsewhere.example/?code=abc"));
                Assert.False(lib.ObtainAccessToken(GoogleDriveDefines.REDIRECT_URI + "?code=never-issued"));
                // Only the last failure is checked for a recorded error.
                Assert.NotNull(lib.GetError());
                Assert.False(lib.IsAuthenticated());
            }
        }
    }
}
