using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.Services.Clients
{
    /// <summary>
    /// A destination and the publish an upload lands in (no publish yet: a new one is made on publishing).
    /// </summary>
    public class UploadLocation : ICloudPlace
    {
        public UploadLocation(Destination destination, Publish publish)
        {
            Destination = destination;
            Publish = publish;
        }

        public Destination Destination { get; private set; }

        public Publish Publish { get; private set; }

        /// <summary>
        /// Null until a publish is attached.
        /// </summary>
        public string PublishId
        {
            get { return Publish != null ? Publish.Id : null; }
        }

        /// <summary>
        /// The library path of the destination's folder the file is stored under.
        /// </summary>
        public string TargetPath
        {
            get
            {
                // For destination 42 with folder "clips", this gives "destinations/42/clips". A
                // Destination is required here, since Destination.Id is read unconditionally.
                var path = "destinations/" + Destination.Id;
                return Publish != null && !string.IsNullOrEmpty(Publish.PublishFolderId) ? path + "/" + Publish.PublishFolderId : path;
            }
        }

        public string Name
        {
            // Falls back to the destination's name when there is no publish or its file name is
            // empty.
            get { return Publish != null && !string.IsNullOrEmpty(Publish.FileName) ? Publish.FileName : Destination.Name; }
        }
    }
}
