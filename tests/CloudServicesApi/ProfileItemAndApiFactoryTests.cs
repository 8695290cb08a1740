/*
 * Checks that ProfileItem.AsType returns strings raw and parses other types from JSON. Also checks
 * that ApiFactory hands out a working storage API unless one has been set in its place.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis.Profile;
using ObsaDex.CloudServices.Api.Apis.Upload;
using ObsaDex.Stubs;
using Xunit;

namespace ObsaDex.Tests.CloudServicesApi
{
    public class ProfileItemAndApiFactoryTests
    {
        [Fact]
        public void AsTypeGivesAStringAsItIsAndOtherTypesFromJson()
        {
            // A string is returned as stored even when it is not valid JSON, while List<int> is
            // parsed from JSON although the item type is String.
            Assert.Equal("[not json", new ProfileItem("[not json").AsType<string>());
            Assert.Equal(new List<int> { 1, 2 }, new ProfileItem("[1,2]", ProfileItemType.String).AsType<List<int>>());
        }

        [Fact]
        public async Task FactoryHandsOutAWorkingStorageApiOrTheOneSetForTesting()
        {
            using (var cloud = new CloudServer())
            {
                var api = ApiFactory.GetObsaDexStorageApiWithThreading(Cloud.SignIn(cloud, "ann"), cloud.BaseUrl);
                var created = await api.NewUploadAsync(new NewUploadDetails("a.txt"));
                Assert.Equal(new[] { created.FileId }, cloud.FileIds);

                // The set API is returned even for a null provider and an unreachable URL, and it
                // is reset to null in finally so later callers get a working API again.
                ApiFactory.SetObsaDexStorageApi(api);
                try
                {
                    Assert.Same(api, ApiFactory.GetObsaDexStorageApiWithoutThreading(null, "http://unused.invalid/"));
                }
                finally
                {
                    ApiFactory.SetObsaDexStorageApi(null);
                }
            }
        }
    }
}
