namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    /// <summary>
    /// One thumbnail to make: where it goes beside the file's content.
    /// </summary>
    public class ThumbnailRequestInfo
    {
        /// <summary>
        /// Empty or whitespace puts the thumbnail directly beside the file's content.
        /// </summary>
        public string Folder { get; set; }

        public string FileName { get; set; }
    }
}
