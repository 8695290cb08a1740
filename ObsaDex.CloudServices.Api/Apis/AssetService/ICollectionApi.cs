/*
 * Lists, creates and deletes asset collections asynchronously; deletion names a collection by its
 * name, and creation takes a request holding name, title and description.
 */
namespace ObsaDex.CloudServices.Api.Apis.AssetService
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using ObsaDex.CloudServices.Api.Models.AssetService;

    public interface ICollectionApi
    {
        Task<List<AssetCollection>> GetAllCollectionsAsync();

        Task CreateCollectionAsync(CreateCollectionRequest createRequest);

        Task DeleteCollectionAsync(string name);
    }
}
