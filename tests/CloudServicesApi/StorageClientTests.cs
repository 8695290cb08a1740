/*
 * Tests StorageClient's chunked uploads and file operations against a CloudServer, with the client
 * set to 1000-byte chunks sent three per request. Uploads are checked by downloading ContentUrl
 * and comparing bytes. Progress events, a lost chunk, revoked tokens and cancellation show how the
 * client reports progress, resends data and cleans up. Other tests check that refusal statuses map
 * to the client's exceptions and that bad arguments are refused before the server holds any file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Exceptions;
using ObsaDex.CloudServices.Api.Apis.Upload;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.CloudServices.Api.SystemWrapper;
using ObsaDex.Stubs;
using Xunit;

namespace ObsaDex.Tests.CloudServicesApi
{
    public sealed class StorageClientTests : IDisposable
    {
        private readonly CloudServer _cloud = new CloudServer();
        private readonly StorageClient _client;

        public StorageClientTests()
        {
            // Small settings make the counts easy to trace: 9500 bytes give ten chunks, sent in
            // batches of 3, 3, 3 and 1.
            _client = new StorageClient(Cloud.SignIn(_cloud, "ann"), _cloud.BaseUrl) { ChunkSize = 1000, ChunksPerRequest = 3 };
        }

        public void Dispose() => _cloud.Dispose();

        /// <summary>
        /// Deterministic, varying bytes, so the same count always yields the same array and a
        /// misplaced chunk changes the download.
        /// </summary>
        private static byte[] Bytes(int count) => Enumerable.Range(0, count).Select(i => (byte)(i * 7 % 251)).ToArray();

        private Task<ObsaDexFile> Upload(byte[] bytes, string name = "clip.mp4") => _client.UploadAsync(new MemoryStream(bytes), name);

        [Fact]
        public async Task FileOfSeveralChunksUploadsAndReadsBackWithProgressToTheTotal()
        {
            var bytes = Bytes(9500); // 10 chunks: batches of 3, 3, 3 and a single one
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            var progress = new List<UploadProgressEventArgs>();
            // The lock guards the shared list in case events are raised from more than one thread.
            _client.UploadProgressChanged += (s, e) => { lock (progress) progress.Add(e); };
            try
            {
                var file = await _client.UploadAsync(path, new FileWrap());

                Assert.Equal(bytes, Cloud.Download(file.ContentUrl));
                Assert.True(await _client.IsFileCompleteAsync(file.Id));
                // BytesSent is reported as 0 before any data and then after each batch: 3000,
                // 6000, 9000, and 9500 after the final 500-byte chunk.
                Assert.Equal(new long[] { 0, 3000, 6000, 9000, 9500 }, progress.Select(p => p.BytesSent));
                Assert.Equal(1.0, progress.Last().Progress);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task SupportingFileGoesUnderItsParent()
        {
            var parent = await Upload(Bytes(10));
            // A supporting file is attached to an existing parent id; an unknown parent gives
            // InvalidCloudFileException.
            var poster = await _client.UploadSupportingFileAsync(new MemoryStream(Bytes(1500)), "poster.png", parent.Id, SupportingFileType.Thumbnail);

            Assert.Equal(Bytes(1500), Cloud.Download(poster.ContentUrl));
            await Assert.ThrowsAsync<InvalidCloudFileException>(() =>
                _client.UploadSupportingFileAsync(new MemoryStream(Bytes(5)), "x.xmp", "no-such-parent", SupportingFileType.Xmp));
        }

        [Fact]
        public async Task FilesMadeFromUrlCopyAndPublishHoldTheSourceBytes()
        {
            using (var remote = new TestHttpServer(200, "remote bytes"))
            {
                // The server fetches the source URL itself, so the new file holds whatever the
                // TestHttpServer answers.
                var fromUrl = await _client.CreateFileFromUrlAsync(remote.BaseUrl + "talk.mp4");
                Assert.Equal("remote bytes", Encoding.UTF8.GetString(Cloud.Download(fromUrl.ContentUrl)));

                var copy = await _client.CopyFileAsync(fromUrl.Id);
                Assert.NotEqual(fromUrl.Id, copy.Id);
                Assert.Equal("remote bytes", Encoding.UTF8.GetString(Cloud.Download(copy.ContentUrl)));
            }

            // Seeds a published file under destination "dest" and publish id "pub", which the
            // client turns into a file of its own.
            _cloud.AddPublish("dest", "pub", "shared.mp4", Bytes(20));
            var published = await _client.CreateFileFromDestinationAndPublishIdAsync("dest", "pub");
            Assert.Equal(Bytes(20), Cloud.Download(published.ContentUrl));
        }

        [Fact]
        public async Task ChangedOwnerAndDeleteTakeTheFileAway()
        {
            var file = await Upload(Bytes(10));
            var other = new StorageClient(Cloud.SignIn(_cloud, "bob"), _cloud.BaseUrl);

            // After ownership moves to bob, ann's requests on the file get ForbiddenException
            // while bob's succeed; once bob deletes it, the id is unknown.
            await _client.ChangeFileOwnerAsync(file.Id, "bob");
            await Assert.ThrowsAsync<ForbiddenException>(() => _client.IsFileCompleteAsync(file.Id));
            Assert.True(await other.IsFileCompleteAsync(file.Id));

            await other.DeleteFileAsync(file.Id);
            await Assert.ThrowsAsync<InvalidCloudFileException>(() => other.IsFileCompleteAsync(file.Id));
            Assert.Empty(_cloud.FileIds);
        }

        [Fact]
        public async Task LostChunkIsSentAgainAndTheUploadCompletes()
        {
            // The server drops one chunk of this upload once; 6200 bytes make seven chunks, and
            // the download matches only if the dropped chunk was sent again.
            _cloud.LoseChunkOnce(4);
            var file = await Upload(Bytes(6200));

            Assert.Equal(Bytes(6200), Cloud.Download(file.ContentUrl));
        }

        [Fact]
        public async Task ChunkRequestsFailingMoreOftenThanTheConcurrencyLimitEndTheUploadWithTheirError()
        {
            _client.UploadProgressChanged += (s, e) => _cloud.RevokeTokens("ann"); // first raised once the file exists
            var upload = Upload(Bytes(15000)); // 5 batches against 4 concurrent requests, all refused

            // WhenAny with a 30-second delay keeps a hung upload from stalling the test: the
            // upload must finish first and then fault with the chunk request's error.
            Assert.Same(upload, await Task.WhenAny(upload, Task.Delay(TimeSpan.FromSeconds(30))));
            await Assert.ThrowsAsync<UnauthorizedException>(() => upload);
        }

        [Fact]
        public async Task CancelledUploadDeletesTheFileAndThrows()
        {
            // The token is already cancelled before the call, and afterwards no file is left on
            // the server.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() =>
                _client.UploadAsync(new MemoryStream(Bytes(3000)), "clip.mp4", new CancellationToken(true)));

            Assert.Empty(_cloud.FileIds);
        }

        [Fact]
        public async Task BadArgumentsAreRefusedBeforeAnyRequest()
        {
            await Assert.ThrowsAsync<FileNotFoundException>(() => _client.UploadAsync("/no/such/file.mp4", new FileWrap()));
            // ParamName names the argument that failed: publishId for the blank one, destinationId
            // for the empty one.
            Assert.Equal("publishId", (await Assert.ThrowsAsync<ArgumentException>(() => _client.CreateFileFromDestinationAndPublishIdAsync("dest", " "))).ParamName);
            Assert.Equal("destinationId", (await Assert.ThrowsAsync<ArgumentException>(() => _client.CreateFileFromDestinationAndPublishIdAsync("", "pub"))).ParamName);
            await Assert.ThrowsAsync<ArgumentException>(() => _client.DeleteFileAsync(""));
            await Assert.ThrowsAsync<ArgumentException>(() => _client.ChangeFileOwnerAsync("id", " "));
            await Assert.ThrowsAsync<ArgumentException>(() => _client.CreateFileFromUrlAsync("not a url"));
            // The ChunkSize setter throws as soon as a value above MaxChunkSize is assigned.
            Assert.Throws<ArgumentOutOfRangeException>(() => _client.ChunkSize = StorageClient.MaxChunkSize + 1);
            Assert.Empty(_cloud.FileIds);
        }

        [Fact]
        public async Task ErrorStatusesBecomeTheirExceptions()
        {
            var file = await Upload(Bytes(10));

            await Assert.ThrowsAsync<InvalidCloudFileException>(() => _client.IsFileCompleteAsync("no-such-file"));
            // A source URL that the server cannot fetch a file from maps to
            // RequestFormatException.
            await Assert.ThrowsAsync<RequestFormatException>(() => _client.CreateFileFromUrlAsync(_cloud.BaseUrl + "content/none/gone.mp4"));
            // eve does not own the file, so her delete is refused with ForbiddenException.
            await Assert.ThrowsAsync<ForbiddenException>(() => new StorageClient(Cloud.SignIn(_cloud, "eve"), _cloud.BaseUrl).DeleteFileAsync(file.Id));

            // Revoking ann's tokens turns the client's next request into a 401, which maps to
            // UnauthorizedException.
            _cloud.RevokeTokens("ann");
            await Assert.ThrowsAsync<UnauthorizedException>(() => _client.GetContentUriAsync(file.Id));
        }
    }
}
