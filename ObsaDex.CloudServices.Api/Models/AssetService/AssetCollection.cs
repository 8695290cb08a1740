/*
 * A collection of assets, with a name, a title and a description.
 */
namespace ObsaDex.CloudServices.Api.Models.AssetService
{
    public class AssetCollection
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
    }
}
