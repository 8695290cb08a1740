/*
 * Settable parameters for an upload fetched from a URL, with an optional name, content type,
 * multiplexing hint and assessment flag.
 */
namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    using Sdk.Common;

    public class NewUploadFromUrlDetails
    {
        public string FileUrl { get; set; }

        public IMultiplexingHint MultiplexingHint { get; set; }

        public bool ShouldGenerateAssessment { get; set; }

        public string ContentType { get; set; }

        public string FileName { get; set; }
    }
}
