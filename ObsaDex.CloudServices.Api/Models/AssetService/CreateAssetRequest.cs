/*
 * Request to create an asset: the target collection's name, the asset's name and its content.
 */
namespace ObsaDex.CloudServices.Api.Models.AssetService
{
    public class CreateAssetRequest
    {
        public string CollectionName { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }
    }
}
