/*
 * An asset: its key, the name of its collection, its own name and its content string.
 */
namespace ObsaDex.CloudServices.Api.Models.AssetService
{
    public class Asset
    {
        public string Key { get; set; }

        public string CollectionName { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }
    }
}
