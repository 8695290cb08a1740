/*
 * Settable parameters for creating an upload from an existing destination and publish id, with an
 * optional multiplexing hint, content type and assessment flag.
 */
namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    using Sdk.Common;

    public class NewUploadFromDestinationAndPublishDetails
    {
        public string DestinationId { get; set; }

        public string PublishId { get; set; }

        public IMultiplexingHint MultiplexingHint { get; set; }

        public bool ShouldGenerateAssessment { get; set; }

        public string ContentType { get; set; }
    }
}
