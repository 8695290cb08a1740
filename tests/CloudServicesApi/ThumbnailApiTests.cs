/*
 * Tests ThumbnailApi against a CloudServer and against TestHttpServer instances that answer with
 * fixed statuses. ThumbnailApi is built from a thumbnail service URL, a storage URL and a token
 * provider. Thumbnails are placed relative to the folder that holds the file's content. A
 * thumbnail handle fetched before creation reports ready once the image exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Exceptions;
using ObsaDex.CloudServices.Api.Apis.Upload;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.Stubs;
using Xunit;

namespace ObsaDex.Tests.CloudServicesApi
{
    public sealed class ThumbnailApiTests : IDisposable
    {
        private readonly CloudServer _cloud = new CloudServer();
        private readonly StorageClient _storage;
        private readonly ThumbnailApi _thumbnails;

        public ThumbnailApiTests()
        {
            var ann = Cloud.SignIn(_cloud, "ann");
            _storage = new StorageClient(ann, _cloud.BaseUrl);
            _thumbnails = new ThumbnailApi(new Uri(_cloud.BaseUrl), new Uri(_cloud.BaseUrl), ann);
        }

        public void Dispose() => _cloud.Dispose();

        private static ThumbnailRequestInfo Info(string folder, string fileName) => new ThumbnailRequestInfo { Folder = folder, FileName = fileName };

        [Fact]
        public async Task ThumbnailsAreMadeBesideTheFileContent()
        {
            var file = await _storage.UploadAsync(new MemoryStream(new byte[] { 1, 2, 3 }), "talk.mp4");
            // The folder is ContentUrl up to and including its last slash, so ".../x/talk.mp4"
            // gives ".../x/" and every thumbnail URL starts with it.
            var folder = file.ContentUrl.Substring(0, file.ContentUrl.LastIndexOf('/') + 1);

            // The handle is fetched before the thumbnail exists; its readiness turns true once the
            // thumbnail is created, as the assertions below show.
            var before = await _thumbnails.GetThumbnailAsync(file.Id, "thumbs", "first.png");
            Assert.False(await before.IsReadyAsync());

            var first = await _thumbnails.CreateThumbnailAsync(file.Id, Info("thumbs", "first.png"));
            Assert.Equal(folder + "thumbs/first.png", first.Url);
            Assert.True(await first.IsReadyAsync());
            Assert.True(await before.IsReadyAsync());

            // A null Folder places the image directly in the content folder, and "big" adds a
            // subfolder.
            var more = (await _thumbnails.CreateThumbnailsAsync(file.Id, new[] { Info(null, "a.png"), Info("big", "b.png") })).ToList();
            Assert.Equal(new[] { folder + "a.png", folder + "big/b.png" }, more.Select(t => t.Url));
            // .Result is used because Assert.All takes a synchronous check.
            Assert.All(more, t => Assert.True(t.IsReadyAsync().Result));
        }

        [Theory]
        [InlineData(401, typeof(UnauthorizedException))]
        [InlineData(403, typeof(ForbiddenException))]
        [InlineData(404, typeof(IdNotFoundException))]
        [InlineData(422, typeof(RequestFormatException))]
        [InlineData(500, typeof(ThumbnailApiException))]
        public async Task ThumbnailServiceStatusesBecomeTheirExceptions(int status, Type expected)
        {
            var file = await _storage.UploadAsync(new MemoryStream(new byte[] { 1 }), "talk.mp4");
            using (var service = new TestHttpServer(status, "{}"))
            {
                // Only the thumbnail service is the failing TestHttpServer, while the file lives
                // on the CloudServer, so the status comes from the thumbnail call itself.
                var api = new ThumbnailApi(new Uri(service.BaseUrl), new Uri(_cloud.BaseUrl), Cloud.SignIn(_cloud, "ann"));
                await Assert.ThrowsAsync(expected, () => api.CreateThumbnailAsync(file.Id, Info("thumbs", "t.png")));
            }
        }

        [Fact]
        public async Task UnknownFileIsRefused()
        {
            // An unknown file id gives IdNotFoundException before any thumbnail is made.
            await Assert.ThrowsAsync<IdNotFoundException>(() => _thumbnails.CreateThumbnailAsync("no-such-file", Info("thumbs", "t.png")));
        }
    }
}
