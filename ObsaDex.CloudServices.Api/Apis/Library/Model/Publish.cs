namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// One share of a production at a destination.
    /// </summary>
    public class Publish
    {
        public string Id { get; set; }

        /// <summary>
        /// A long, matching Destination.Id, while the publish's own Id is a string.
        /// </summary>
        public long DestinationId { get; set; }

        public string FileName { get; set; }

        public string PublishFolderId { get; set; }

        public bool IsPublished { get; set; }
    }
}
