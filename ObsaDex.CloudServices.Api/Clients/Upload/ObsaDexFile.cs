namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    /// <summary>
    /// A file in the cloud: its id and the URL of its content.
    /// </summary>
    public partial class ObsaDexFile
    {
        public string Id { get; set; }

        /// <summary>
        /// Absolute URI string of the content as reported by storage.
        /// </summary>
        public string ContentUrl { get; set; }
    }
}
