/*
 * Drives LibraryClient against a new Library in each test, in the same steps the share, import,
 * export and destination windows' view models take. The tests cover upload and publish, listing
 * files and folders, managing destinations, and reading account names and tokens. They check that
 * a refused or revoked token raises UpdateAuthCredentialsException. They also post the cloud's web
 * pages for adding and renewing a destination as a browser would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.CloudServices.Api.OAuth;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.ViewModels;
using Xunit;

namespace ObsaDex.Tests.SharedLibrary
{
    public class LibraryClientTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test and calls Dispose after it, so every test
        /// starts with an empty cloud.
        /// </summary>
        private readonly Library _library = new Library();

        [Fact]
        public void ASharedFileIsImportedBackWithTheSameBytes()
        {
            var destination = _library.AddDestination("Team videos", "screencast");
            var source = Library.TempFile("talk.mp4", "recorded frames");
            // the share window's pick (ShareLocationWindowVm.Select), then UploadController: upload, resume, publish unpublished
            var location = new UploadLocation(destination, new CloudDestinationVm(_library.Client, null) { Destination = destination }.ToPublish(source));
            var file = _library.Client.UploadFileAsync(source, location, CancellationToken.None).Result;
            UploadProgressEventArgs progress = null;
            // The handler is attached before the resumable upload, so the last report seen is the
            // final one.
            file.UploadProgressChanged += (sender, e) => progress = e;
            file.UploadResumableAsync().Wait();
            var detail = _library.Client.PublishAsset(file, location, false);

            // The file is stored as destinations/{destination id}/{source file name}.
            Assert.Equal("destinations/" + destination.Id + "/talk.mp4", file.Path);
            Assert.Equal(1.0, progress.Progress);
            Assert.Equal(new[] { "talk.mp4" }, _library.Client.GetFilesInPublish(detail.Id));
            // the share controller's target check: the stored file is found by its path, a free path is not
            Assert.Equal(file.Id, _library.Client.GetBlobInfo(location.TargetPath + "/talk.mp4").FileId);
            // A lookup of a free path gives null rather than throwing.
            Assert.Null(_library.Client.GetBlobInfo(location.TargetPath + "/other.mp4"));

            // the import window lists it at its destination, and DownloadController fetches the picked one's share address
            var import = new AddDestinationControlVm(_library.Client, null, null, null) { Destination = destination };
            import.SelectedPublish = import.Publishes.Single();
            using (var web = new WebClient())
            {
                // The preview's LocationPath is a plain downloadable address that returns the
                // original bytes.
                Assert.Equal("recorded frames", Encoding.UTF8.GetString(web.DownloadData(import.SelectedPublishDetail.Preview.LocationPath)));
            }
        }

        [Fact]
        public void EachFileTheExportWindowOffersIsWhereTheExportLands()
        {
            _library.AddDestination("Videos", "screencast");
            // Last() is used because the export list starts with "My Computer" and added
            // destinations follow it.
            var destination = _library.Client.LoadExportDestinations("ScreenCapture").Last();
            _library.Client.UpdateOrAddPublishSummaryWithFile(destination.Id, new Publish { FileName = "a.mp4" }, Library.TempFile("a.mp4", "a"));
            // The second file goes into the "drafts" folder, so its entry name carries that folder
            // as a prefix.
            _library.Client.UpdateOrAddPublishSummaryWithFile(destination.Id, new Publish { FileName = "b.mp4", PublishFolderId = "drafts" }, Library.TempFile("b.mp4", "b"));
            var source = Library.TempFile("cut.mov", "new cut");

            // the export window's tree (CloudDestinationControlVm) offers a file entry each; Export publishes to the picked entry's name
            // with the destination's token
            var entries = _library.Client.LoadFilesAsync("screencast").Result.Select(summary => new FilePublishVm(_library.Client, summary)).ToList();
            Assert.Equal(new[] { "a.mp4", "drafts/b.mp4" }, entries.Select(entry => entry.FileName));
            // The root folder has an empty title.
            Assert.Equal(new[] { "", "drafts" }, _library.Client.LoadFoldersAsync("screencast").Result.Select(folder => folder.Title));
            foreach (var entry in entries)
            {
                // The stored access token bytes are decoded as UTF-8 text before the call.
                var location = _library.Client.BeginPublishingVideo(source, Encoding.UTF8.GetString(destination.AccessToken), destination.ShortName, entry.FileName, false, false, false, false, 0);
                var file = _library.Client.UploadFileAsync(source, location, CancellationToken.None).Result;
                _library.Client.PublishAsset(file, location, false);
                // The source's .mov replaces the entry's extension and the folder prefix is kept,
                // so drafts/b.mp4 lands as destinations/{id}/drafts/b.mov.
                Assert.Equal("destinations/" + destination.Id + "/" + Path.ChangeExtension(entry.FileName, ".mov"), file.Path);
            }
        }

        [Fact]
        public void DestinationsAreListedFoundByIdAndRemoved()
        {
            var videos = _library.AddDestination("Videos", "youtube");
            var folder = _library.AddDestination("Drafts", "screencast", "FolderDestination");

            // Destinations are listed in the order they were added.
            Assert.Equal(new[] { "Videos", "Drafts" }, _library.Client.GetAllDestinations(CloudDestinationType.All).Select(d => d.Name));
            // The Folder filter returns only the destination added with the FolderDestination
            // type, as that type.
            Assert.IsType<FolderDestination>(_library.Client.GetAllDestinations(CloudDestinationType.Folder).Single());
            Assert.Equal("Videos", _library.Client.GetDestination(videos.Id.ToString()).Name);
            // the export window keeps the project's own location as its first entry
            Assert.Equal(new[] { "My Computer", "Videos", "Drafts" }, _library.Client.LoadExportDestinations("ScreenCapture").Select(d => d.Name));

            _library.Client.RemoveDestination(videos.Id);

            // Looking up a removed destination gives null rather than throwing.
            Assert.Null(_library.Client.GetDestination(videos.Id.ToString()));
            Assert.Equal(new[] { folder.Id }, _library.Client.GetDestinations().Select(d => d.Id));
        }

        [Fact]
        public void CredentialsAreReadFromTokensAndRedirectsAndRefusedOnesAskForSignIn()
        {
            // A token that is not a JWT is returned as its own text.
            Assert.Equal("My Computer", _library.Client.AccountNameFromAccessToken(Encoding.UTF8.GetBytes("My Computer")));
            var jwt = "h." + Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"name\":\"Ann Lee\"}")).TrimEnd('=') + ".s";
            // The JWT's middle segment is unpadded base64 JSON, and the account name is read from
            // its "name" claim.
            Assert.Equal("Ann Lee", _library.Client.AccountNameFromAccessToken(Encoding.UTF8.GetBytes(jwt)));

            var token = _library.Client.GetUserAccessToken("http://localhost/done#access_token=t%201&refresh_token=r2", out var credentials);
            // Tokens are read from the redirect's fragment and URL-decoded, so "t%201" becomes "t
            // 1".
            Assert.Equal("t 1", Encoding.UTF8.GetString(token));
            Assert.Equal("r2", credentials.RefreshToken);
            // A redirect that carries an error query parameter raises the credentials exception.
            Assert.Throws<UpdateAuthCredentialsException>(() => _library.Client.GetUserAccessToken("http://localhost/done?error=denied", out credentials));

            Assert.Empty(_library.Client.GetDestinations());
            _library.Cloud.RevokeTokens("ann");
            // After the user's tokens are revoked, a call that worked before now asks for sign-in
            // through this exception.
            Assert.Throws<UpdateAuthCredentialsException>(() => _library.Client.GetDestinations());
        }

        [Fact]
        public void TheNewDestinationPageAddsADestinationForTheUserItsSignInTokenNames()
        {
            var signInToken = new SignInTokenApi(_library.User, _library.Cloud.BaseUrl.TrimEnd('/')).GetSignInTokenAsync().Result.Token;
            var page = new NewDestinationControlVm(_library.Cloud.BaseUrl, signInToken);
            var added = false;
            page.OnNewDestinationAdded += (sender, e) => added = true;

            // the control's browser: open the page, post its form, land where the redirect leads
            using (var browser = new HttpClient())
            {
                var form = browser.GetStringAsync(page.SourceUri).Result;
                // The form's hidden signin_token is scraped and posted back with the new
                // destination's fields.
                var fields = new Dictionary<string, string> { { "signin_token", Regex.Match(form, "name=\"signin_token\" value=\"([^\"]*)\"").Groups[1].Value }, { "Name", "Team videos" }, { "ShortName", "screencast" } };
                // The address reached after redirects is given to the page as TargetUri, which is
                // what raises OnNewDestinationAdded (checked just below).
                page.TargetUri = browser.PostAsync(new Uri(page.SourceUri, "List"), new FormUrlEncodedContent(fields)).Result.RequestMessage.RequestUri;
            }

            Assert.True(added);
            // The new destination's id is read from the address the page ends on.
            var id = EmbeddedFileDestination.FromUrl(page.TargetUri.AbsoluteUri).Id;
            Assert.Equal("Team videos", _library.Client.GetDestinations().Single(destination => destination.Id == id).Name);
        }

        [Fact]
        public void ARefusedDestinationIsNamedOnceTakenAndItsSignInPageRenewsIt()
        {
            _library.AddDestination("Videos", "youtube", accessToken: "token-1");
            var refused = _library.AddDestination("Channel", "vimeo", accessToken: "token-2");
            // Only the second destination's token is refused.
            _library.Cloud.RefuseDestinationToken(refused.Id);

            // as ExportWindowVm.RefreshDestinations takes them: the refusal names the destination whose entry was just made
            var taken = new List<Destination>();
            var refusal = Assert.Throws<UpdateAuthCredentialsException>(() =>
            {
                foreach (var destination in _library.Client.LoadExportAccountDestinations("ScreenCapture"))
                    taken.Add(destination);
            });
            // Listing is lazy: the refused destination is yielded first and the exception comes
            // after it, so both point at the same id.
            Assert.Equal(new[] { refused.Id, refused.Id }, new[] { refusal.Destination.Id, taken.Last().Id });

            // its update control's browser opens the sign-in page under the destination's address, which comes back to it
            // (Uri equality leaves the fragment out, as the view model's check does) with new tokens; CloudDestinationVm reads
            // them and the export window's renewal stores them
            var renewed = taken.Last();
            // Redirects are turned off so the Location header can be read.
            using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var signInPage = renewed.Url + "/SignIn";
                Assert.Contains("<form", browser.GetStringAsync(signInPage).Result);
                var back = browser.PostAsync(signInPage, null).Result.Headers.Location;
                // Uri equality ignores the fragment, so the redirect that carries tokens still
                // equals the destination's address.
                Assert.Equal(new Uri(renewed.Url), back);
                renewed.AccessToken = _library.Client.GetUserAccessToken(back.AbsoluteUri, out var credentials);
                renewed.RefreshToken = credentials.RefreshToken;
            }

            _library.Client.UpdateDestination(renewed);
            // Once the renewed tokens are stored, both destinations list again without a refusal.
            Assert.Equal(new[] { "Videos", "Channel" }, _library.Client.LoadExportAccountDestinations("ScreenCapture").Select(destination => destination.Name));
        }

        [Theory]
        [InlineData("http://127.0.0.1/Destinations/Show/12", 12L)]
        [InlineData("http://127.0.0.1/Destinations/List", null)]
        [InlineData("http://127.0.0.1/Destinations/Show/new", null)]
        [InlineData("not an address", null)]
        public void ANewDestinationIsKnownByTheAddressItsPageShows(string url, long? id)
        {
            // Only a numeric id under Show gives an id. "new", the List page and a string that is
            // not an address all give null through the ?. operator.
            Assert.Equal(id, EmbeddedFileDestination.FromUrl(url)?.Id);
        }

        public void Dispose() => _library.Dispose();
    }
}
