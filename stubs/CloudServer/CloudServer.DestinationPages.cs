// Stand-in for the ObsaDex cloud library's destination web pages that part 008's browser controls open: the page that adds
// a destination for the user a one-time sign-in token names (answered by a redirect to the new destination's show
// address), the show page, and a destination's sign-in page, which comes back to the destination's address with new tokens.
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ObsaDex.Stubs
{
    public sealed partial class CloudServer
    {
        /// <summary>The destination holds another token from now on (its account revoked the one the library has).</summary>
        public void RefuseDestinationToken(long destinationId)
        {
            lock (_sync)
            {
                _library["destinations"].First(destination => (long)destination["Id"] == destinationId)[HeldToken] = NewId();
            }
        }

        [Route("GET", "/Destinations/List")]
        private CloudResponse DestinationListPage(CloudRequest request)
        {
            return Page("<form method=\"post\" action=\"List\"><input type=\"hidden\" name=\"signin_token\" value=\"" + WebUtility.HtmlEncode(request.Query["signin_token"])
                + "\" />Name <input name=\"Name\" /> Short name <input name=\"ShortName\" /> <button type=\"submit\">Add</button></form>");
        }

        [Route("POST", "/Destinations/List")]
        private CloudResponse AddDestinationFromPage(CloudRequest request)
        {
            var form = request.Form();
            lock (_sync)
            {
                form.TryGetValue("signin_token", out var signInToken);
                var user = RedeemSignInToken(signInToken);
                if (user == null)
                {
                    return CloudResponse.Error(401, "unknown, used or expired sign-in token");
                }

                form.TryGetValue("Name", out var name);
                form.TryGetValue("ShortName", out var shortName);
                var destination = new JObject { { "Name", name }, { "ShortName", shortName }, { "Id", ++_lastLibraryId }, { Owner, user } };
                _library["destinations"].Add(Held(destination));
                return new CloudResponse(302, "text/plain", null) { Location = (string)destination["Url"] };
            }
        }

        [Route("GET", "/Destinations/Show/{id}")]
        private CloudResponse DestinationShowPage(CloudRequest request)
        {
            return Page("Destination " + WebUtility.HtmlEncode(request["id"]) + ".");
        }

        [Route("GET", "/Destinations/Show/{id}/SignIn")]
        private CloudResponse DestinationSignInPage(CloudRequest request)
        {
            return Page("<form method=\"post\" action=\"SignIn\"><button type=\"submit\">Sign in</button></form>");
        }

        [Route("POST", "/Destinations/Show/{id}/SignIn")]
        private CloudResponse DestinationSignIn(CloudRequest request)
        {
            return new CloudResponse(302, "text/plain", null) { Location = BaseUrl + "Destinations/Show/" + request["id"] + "#access_token=" + NewId() + "&refresh_token=" + NewId() };
        }

        private static CloudResponse Page(string body)
        {
            return new CloudResponse(200, "text/html", Encoding.UTF8.GetBytes("<!DOCTYPE html><html><body>" + body + "</body></html>"));
        }
    }
}
