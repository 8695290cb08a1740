namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// A file stored in the library under a path.
    /// </summary>
    public class BlobInfo
    {
        public string Path { get; set; }

        public string FileId { get; set; }

        public string ContentUrl { get; set; }

        /// <summary>
        /// A long, so sizes past the int range of about 2 GiB still fit.
        /// </summary>
        public long Size { get; set; }
    }
}
