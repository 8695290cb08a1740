/*
 * Exercises the collection and asset APIs against a fresh CloudServer, through clients built by
 * one AssetApiFactory. Clients made with ann's token provider write, and clients made with no
 * provider read anonymously. The anonymous clients show that reads need no sign-in while writes
 * without one are refused. Each test starts from an empty server, so counts such as two assets or
 * one listed collection depend on nothing left by another test. Dispose shuts the server down.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis.AssetService;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Exceptions;
using ObsaDex.CloudServices.Api.Models.AssetService;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.Stubs;
using Xunit;

namespace ObsaDex.Tests.CloudServicesApi
{
    public sealed class AssetServiceTests : IDisposable
    {
        /// <summary>
        /// Created per test instance, since xUnit builds a new instance of the class for each test,
        /// so every test gets its own server.
        /// </summary>
        private readonly CloudServer _cloud = new CloudServer();
        private readonly IAssetApiFactory _factory;
        private readonly ICollectionApi _collections;
        private readonly IAssetApi _assets;

        public AssetServiceTests()
        {
            // Both write clients share ann's provider, so they act as the same user; bob, signed
            // in later in one test, is a second user who owns nothing.
            _factory = new AssetApiFactory(new ApiConfig(_cloud.BaseUrl));
            var ann = Cloud.SignIn(_cloud, "ann");
            _collections = _factory.CreateCollectionApi(ann);
            _assets = _factory.CreateAssetApi(ann);
        }

        public void Dispose() => _cloud.Dispose();

        /// <summary>
        /// Title and Description are always filled, because the argument test shows a request
        /// missing either one is refused.
        /// </summary>
        private static CreateCollectionRequest Collection(string name) => new CreateCollectionRequest { Name = name, Title = "Clips", Description = "Intro clips" };

        /// <summary>
        /// Content is derived from the name, so asset "intro" reads back as "content of intro"; the
        /// collection defaults to "clips", which each test creates first.
        /// </summary>
        private static CreateAssetRequest Asset(string name, string collection = "clips") => new CreateAssetRequest { CollectionName = collection, Name = name, Content = "content of " + name };

        [Fact]
        public async Task CollectionsAreListedCreatedAndDeleted()
        {
            await _collections.CreateCollectionAsync(Collection("clips"));

            // Listed through a client with no provider, which shows collections can be read
            // without signing in.
            var listed = (await _factory.CreateCollectionApi().GetAllCollectionsAsync()).Single();
            Assert.Equal(new[] { "clips", "Clips", "Intro clips" }, new[] { listed.Name, listed.Title, listed.Description });

            await _collections.DeleteCollectionAsync("clips");
            Assert.Empty(await _collections.GetAllCollectionsAsync());
        }

        [Fact]
        public async Task AssetsAreCreatedReadFilteredAndDeleted()
        {
            await _collections.CreateCollectionAsync(Collection("clips"));
            var intro = await _assets.CreateAssetAsync(Asset("intro"));
            await _assets.CreateAssetAsync(Asset("outro"));

            // Created without a provider: every read below goes out with no authorization.
            var anonymous = _factory.CreateAssetApi();
            Assert.Equal("content of intro", (await anonymous.GetAssetAsync("clips", intro.Key)).Content);
            Assert.Equal(2, (await anonymous.GetAssetsInCollectionAsync("clips")).Count);
            // The second argument filters by name, so of "intro" and "outro" only intro's key
            // comes back.
            Assert.Equal(intro.Key, (await anonymous.GetAssetsInCollectionAsync("clips", "intro")).Single().Key);

            await _assets.DeleteAssetAsync("clips", intro.Key);
            // Once deleted, the asset's key no longer resolves and the read maps to
            // ResourceDoesNotExistException.
            await Assert.ThrowsAsync<ResourceDoesNotExistException>(() => anonymous.GetAssetAsync("clips", intro.Key));
        }

        [Fact]
        public async Task ArgumentsAreCheckedBeforeAnyRequest()
        {
            // " " and "Clips" are refused while "clips" is accepted elsewhere, so blank and
            // capitalised names fail on the client, like requests missing Title or Description.
            await Assert.ThrowsAsync<ArgumentException>(() => _collections.CreateCollectionAsync(Collection(" ")));
            await Assert.ThrowsAsync<ArgumentException>(() => _collections.CreateCollectionAsync(Collection("Clips")));
            await Assert.ThrowsAsync<ArgumentException>(() => _collections.CreateCollectionAsync(new CreateCollectionRequest { Name = "clips", Description = "d" }));
            await Assert.ThrowsAsync<ArgumentException>(() => _collections.CreateCollectionAsync(new CreateCollectionRequest { Name = "clips", Title = "t" }));
            await Assert.ThrowsAsync<ArgumentException>(() => _collections.DeleteCollectionAsync(""));
            await Assert.ThrowsAsync<ArgumentException>(() => _assets.CreateAssetAsync(Asset("a", "")));
            await Assert.ThrowsAsync<ArgumentException>(() => _assets.CreateAssetAsync(Asset("a", "Clips")));
            await Assert.ThrowsAsync<ArgumentException>(() => _assets.CreateAssetAsync(Asset(" ")));
            await Assert.ThrowsAsync<ArgumentException>(() => _assets.CreateAssetAsync(new CreateAssetRequest { CollectionName = "clips", Name = "a" }));
            await Assert.ThrowsAsync<ArgumentException>(() => _assets.GetAssetAsync("clips", ""));
            await Assert.ThrowsAsync<ArgumentException>(() => _assets.GetAssetsInCollectionAsync(""));
            await Assert.ThrowsAsync<ArgumentException>(() => _assets.DeleteAssetAsync("", "key"));
            // The empty listing proves none of the refused calls created anything on the server.
            Assert.Empty(await _collections.GetAllCollectionsAsync());
        }

        [Fact]
        public async Task StatusesBecomeTheirExceptions()
        {
            // Order matters here: "clips" does not exist yet, so deleting it, creating an asset in
            // it and listing it all give 404 before the collection is made.
            await Assert.ThrowsAsync<UnauthorizedException>(() => _factory.CreateCollectionApi().CreateCollectionAsync(Collection("clips"))); // 401
            await Assert.ThrowsAsync<UnauthorizedException>(() => _factory.CreateAssetApi().CreateAssetAsync(Asset("a")));
            await Assert.ThrowsAsync<ResourceDoesNotExistException>(() => _collections.DeleteCollectionAsync("clips")); // 404
            await Assert.ThrowsAsync<ResourceDoesNotExistException>(() => _assets.CreateAssetAsync(Asset("a")));
            await Assert.ThrowsAsync<ResourceDoesNotExistException>(() => _assets.GetAssetsInCollectionAsync("clips"));

            await _collections.CreateCollectionAsync(Collection("clips"));
            await _assets.CreateAssetAsync(Asset("a"));
            // Only after "clips" and asset "a" exist do repeated creates conflict, while deleting
            // an unknown key still gives 404.
            await Assert.ThrowsAsync<ResourceAlreadyExistsException>(() => _collections.CreateCollectionAsync(Collection("clips"))); // 409
            await Assert.ThrowsAsync<ResourceAlreadyExistsException>(() => _assets.CreateAssetAsync(Asset("a")));
            await Assert.ThrowsAsync<ResourceDoesNotExistException>(() => _assets.DeleteAssetAsync("clips", "no-such-key"));

            // bob is signed in but does not own "clips"; his 403 has no dedicated exception and
            // surfaces as UnexpectedServerResponseException.
            var bob = Cloud.SignIn(_cloud, "bob");
            await Assert.ThrowsAsync<UnexpectedServerResponseException>(() => _factory.CreateCollectionApi(bob).DeleteCollectionAsync("clips")); // 403
            await Assert.ThrowsAsync<UnexpectedServerResponseException>(() => _factory.CreateAssetApi(bob).CreateAssetAsync(Asset("b")));
        }
    }
}
