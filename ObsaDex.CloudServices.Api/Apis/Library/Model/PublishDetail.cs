namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// A publish as the library answers it, with where it can be seen.
    /// </summary>
    public class PublishDetail : Publish
    {
        /// <summary>
        /// Not created on construction; null unless the answer or a caller sets it.
        /// </summary>
        public PublishPreview Preview { get; set; }
    }

    public class PublishPreview
    {
        public string LocationPath { get; set; }
    }
}
