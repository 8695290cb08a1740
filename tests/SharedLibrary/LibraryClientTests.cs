using System;
using System.Linq;
using System.Text;
using System.Threading;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.Tests.CloudServicesApi;
using SharedLibrary.Product.Services.Clients;
using Xunit;

namespace ObsaDex.Tests.SharedLibrary
{
    public class LibraryClientTests : IDisposable
    {
        private readonly Library _library = new Library();

        [Fact]
        public void UploadThenPublishGivesAShareUrlThatLeadsToTheFile()
        {
            var destination = _library.AddDestination("Team videos", "screencast");
            var source = Library.TempFile("clip.mp4", "recorded frames");
            var location = new UploadLocation(destination, null);

            // as UploadController does: upload, resume (nothing missing), then publish unpublished
            var file = _library.Client.UploadFileAsync(source, location, CancellationToken.None).Result;
            UploadProgressEventArgs progress = null;
            file.UploadProgressChanged += (sender, e) => progress = e;
            file.UploadResumableAsync().Wait();
            var detail = _library.Client.PublishAsset(file, location, false);

            Assert.Equal("destinations/" + destination.Id + "/clip.mp4", file.Path);
            Assert.Equal(1.0, progress.Progress);
            Assert.False(detail.IsPublished);
            Assert.Equal("recorded frames", Encoding.UTF8.GetString(Cloud.Download(detail.Preview.LocationPath)));
            Assert.Equal(new[] { "clip.mp4" }, _library.Client.GetFilesInPublish(detail.Id));

            // the share controller's target check: the stored file is found by its path, a free path is not
            Assert.Equal(file.Id, _library.Client.GetBlobInfo(location.TargetPath + "/clip.mp4").FileId);
            Assert.Null(_library.Client.GetBlobInfo(location.TargetPath + "/other.mp4"));
        }

        [Fact]
        public void DestinationsAreListedFoundByIdAndRemoved()
        {
            var videos = _library.AddDestination("Videos", "youtube");
            var folder = _library.AddDestination("Drafts", "screencast", "FolderDestination");

            Assert.Equal(new[] { "Videos", "Drafts" }, _library.Client.GetAllDestinations(CloudDestinationType.All).Select(d => d.Name));
            Assert.IsType<FolderDestination>(_library.Client.GetAllDestinations(CloudDestinationType.Folder).Single());
            Assert.Equal("Videos", _library.Client.GetDestination(videos.Id.ToString()).Name);
            // the export window keeps the project's own location as its first entry
            Assert.Equal(new[] { "My Computer", "Videos", "Drafts" }, _library.Client.LoadExportDestinations("ScreenCapture").Select(d => d.Name));

            _library.Client.RemoveDestination(videos.Id);

            Assert.Null(_library.Client.GetDestination(videos.Id.ToString()));
            Assert.Equal(new[] { folder.Id }, _library.Client.GetDestinations().Select(d => d.Id));
        }

        [Fact]
        public void PublishSummariesGroupByFolderAndHideUnpublishedUnlessEditing()
        {
            var destination = _library.AddDestination("Videos", "screencast");
            var shared = new Publish { FileName = "a.mp4", IsPublished = true };
            _library.Client.UpdateOrAddPublishSummaryWithFile(destination.Id, shared, Library.TempFile("a.mp4", "a"));
            var draft = new Publish { FileName = "b.mp4", PublishFolderId = "drafts" };
            _library.Client.UpdateOrAddPublishSummaryWithFile(destination.Id, draft, Library.TempFile("b.mp4", "b"));

            var forEdit = _library.Client.GetPublishSummariesForDestination(destination.Id, true).ToList();
            Assert.Equal(new long[] { 0, 1 }, forEdit.Select(s => s.Id));
            Assert.Equal(new[] { "b.mp4" }, forEdit[1].Summary.Select(p => p.FileName));
            Assert.Equal(new[] { "a.mp4" }, _library.Client.LoadFilesAsync("screencast").Result.SelectMany(s => s.Summary).Select(p => p.FileName));
        }

        [Fact]
        public void CredentialsAreReadFromTokensAndRedirectsAndRefusedOnesAskForSignIn()
        {
            Assert.Equal("My Computer", _library.Client.AccountNameFromAccessToken(Encoding.UTF8.GetBytes("My Computer")));
            var jwt = "h." + Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"name\":\"Ann Lee\"}")).TrimEnd('=') + ".s";
            Assert.Equal("Ann Lee", _library.Client.AccountNameFromAccessToken(Encoding.UTF8.GetBytes(jwt)));

            var token = _library.Client.GetUserAccessToken("http://localhost/done#access_token=t%201&refresh_token=r2", out var credentials);
            Assert.Equal("t 1", Encoding.UTF8.GetString(token));
            Assert.Equal("r2", credentials.RefreshToken);
            Assert.Throws<UpdateAuthCredentialsException>(() => _library.Client.GetUserAccessToken("http://localhost/done?error=denied", out credentials));

            Assert.Empty(_library.Client.GetDestinations());
            _library.Cloud.RevokeTokens("ann");
            Assert.Throws<UpdateAuthCredentialsException>(() => _library.Client.GetDestinations());
        }

        [Theory]
        [InlineData("http://127.0.0.1/Destinations/Show/12", 12L)]
        [InlineData("http://127.0.0.1/Destinations/List", null)]
        [InlineData("http://127.0.0.1/Destinations/Show/new", null)]
        [InlineData("not an address", null)]
        public void ANewDestinationIsKnownByTheAddressItsPageShows(string url, long? id)
        {
            Assert.Equal(id, EmbeddedFileDestination.FromUrl(url)?.Id);
        }

        public void Dispose() => _library.Dispose();
    }
}
