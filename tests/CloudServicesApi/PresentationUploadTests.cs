/*
 * Drives PresentationUpload.CompleteAsync against a CloudServer. The upload sends the media and
 * the optional poster, sprite and XMP files through StorageClient, puts the media file's id on the
 * share through ShareApi, and posts a media record through MediaApi. The constructor writes four
 * small files into a fresh temporary folder that Dispose deletes. A failure in the share or media
 * step is wrapped in CompletePresentationFailedException, with that step's own exception inside.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Presentation;
using ObsaDex.CloudServices.Api.Clients.Presentation;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.CloudServices.Api.SystemWrapper;
using ObsaDex.Stubs;
using Xunit;

namespace ObsaDex.Tests.CloudServicesApi
{
    public sealed class PresentationUploadTests : IDisposable
    {
        private readonly CloudServer _cloud = new CloudServer();
        /// <summary>
        /// A GUID-named folder keeps separate test instances from touching each other's files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public PresentationUploadTests()
        {
            Directory.CreateDirectory(_dir);
            foreach (var name in new[] { "talk.mp4", "poster.png", "sprite.png", "talk.xmp" })
            {
                File.WriteAllText(Path.Combine(_dir, name), "bytes of " + name);
            }
        }

        public void Dispose()
        {
            _cloud.Dispose();
            Directory.Delete(_dir, true);
        }

        private string FilePath(string name) => Path.Combine(_dir, name);

        private PresentationUpload Upload(string title = "Talk", string privacy = "unlisted")
        {
            var ann = Cloud.SignIn(_cloud, "ann");
            // Every URL setting points at the same server, so storage, share and media requests
            // all reach one CloudServer.
            var config = new PresentationConfig(_cloud.BaseUrl, _cloud.BaseUrl, CloudServer.DefaultClientId, CloudServer.DefaultClientSecret, Cloud.RedirectUri, _cloud.BaseUrl, "present");
            // Title and privacy come from the arguments: privacy "everyone" and a null title are
            // what the failure test uses to make the share update or the media post fail.
            var share = new ShareResponse { Hash = "h4sh", Title = title, Privacy = privacy, Url = _cloud.BaseUrl + "h4sh" };
            return new PresentationUpload(share, new MediaApi(ann, config), new StorageClient(ann, config.BaseStorageUrl), new ShareApi(ann, config)) { Description = "A talk" };
        }

        [Fact]
        public async Task CompleteUploadsTheFilesUpdatesTheShareAndPostsTheMedia()
        {
            var upload = Upload();
            await upload.CompleteAsync(FilePath("talk.mp4"), FilePath("poster.png"), FilePath("sprite.png"), FilePath("talk.xmp"), new FileWrap());

            // Four distinct ids show that each file was uploaded separately.
            Assert.Equal(4, new[] { upload.FileId, upload.PosterId, upload.SpriteId, upload.XmpId }.Distinct().Count());
            Assert.Equal(upload.FileId, (string)_cloud.Shares["h4sh"]["FileId"]);
            Assert.Equal("unlisted", (string)_cloud.Shares["h4sh"]["Privacy"]);
            var media = _cloud.Media.Single();
            Assert.Equal(new[] { "Talk", "A talk", upload.FileId, upload.PosterId, upload.SpriteId, upload.XmpId },
                new[] { "Title", "Description", "VideoId", "PosterId", "SpriteId", "XmpId" }.Select(k => (string)media[k]));
            // Sorting both sides compares them as sets: the server holds exactly these four files
            // and no others.
            Assert.Equal(new[] { upload.FileId, upload.PosterId, upload.SpriteId, upload.XmpId }.OrderBy(i => i), _cloud.FileIds.OrderBy(i => i));
        }

        [Fact]
        public async Task MediaAloneIsEnoughButAMissingMediaPathIsRefused()
        {
            var upload = Upload();
            // With only a media path, PosterId stays null and the posted media record carries null
            // for it too.
            await upload.CompleteAsync(FilePath("talk.mp4"), new FileWrap());
            Assert.Null(upload.PosterId);
            Assert.Null((string)_cloud.Media.Single()["PosterId"]);

            await Assert.ThrowsAsync<ArgumentException>(() => Upload().CompleteAsync(null, new FileWrap()));
        }

        [Fact]
        public async Task ShareAndMediaFailuresBecomeCompletePresentationFailed()
        {
            // Privacy "everyone" makes the share update fail, and no media is posted afterwards,
            // so the share step runs before the media step.
            var share = await Assert.ThrowsAsync<CompletePresentationFailedException>(() => Upload(privacy: "everyone").CompleteAsync(FilePath("talk.mp4"), new FileWrap()));
            Assert.IsType<UpdateShareException>(share.InnerException);
            Assert.Empty(_cloud.Media);

            var media = await Assert.ThrowsAsync<CompletePresentationFailedException>(() => Upload(title: null).CompleteAsync(FilePath("talk.mp4"), new FileWrap()));
            Assert.IsType<PostMediaException>(media.InnerException);
        }
    }
}
