/*
 * Asynchronous access to assets in named collections: fetch one by collection and key, list a
 * collection with an optional filter, create one from a request, or delete one by key.
 */
namespace ObsaDex.CloudServices.Api.Apis.AssetService
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using ObsaDex.CloudServices.Api.Models.AssetService;

    public interface IAssetApi
    {
        Task<Asset> GetAssetAsync(string collectionName, string assetKey);

        Task<List<Asset>> GetAssetsInCollectionAsync(string collectionName, string filter = null);

        Task<Asset> CreateAssetAsync(CreateAssetRequest createRequest);

        Task DeleteAssetAsync(string collectionName, string assetKey);
    }
}
