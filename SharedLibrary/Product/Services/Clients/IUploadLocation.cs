using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.Services.Clients
{
    /// <summary>
    /// Where an upload goes: a destination and the publish it lands in.
    /// </summary>
    public interface IUploadLocation
    {
        Destination Destination { get; }
        Publish Publish { get; }
        string PublishId { get; }
        /// <summary>
        /// The file name is appended to this after a slash to form the stored path.
        /// </summary>
        string TargetPath { get; }
        string Name { get; }
    }
}
