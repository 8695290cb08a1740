/*
 * A single string key with its string value.
 */
namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public class MetadataEntry
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
