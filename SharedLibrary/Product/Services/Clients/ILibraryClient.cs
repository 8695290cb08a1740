/*
 * Declares the library client: signing destinations in and reading their account names, listing
 * and changing destinations, reading publishes and their files, and the upload that
 * BeginPublishingVideo, UploadFileAsync and PublishAsset carry out in that order.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.Clients.Upload;

namespace SharedLibrary.Product.Services.Clients
{
    /// <summary>
    /// The cloud library: its destinations, publishes and stored files.
    /// </summary>
    public interface ILibraryClient
    {
        string ProductName { get; }

        /// <summary>
        /// Takes the token's UTF-8 bytes; LibraryClient returns null for null, and the raw text
        /// when it is not three dot-separated parts.
        /// </summary>
        string AccountNameFromAccessToken(byte[] accessToken);
        /// <summary>
        /// The returned bytes are the access token's UTF-8 text; accessCredentials also carries any
        /// refresh token.
        /// </summary>
        byte[] GetUserAccessToken(string redirectUrl, out AccessCredentialsFull_v1_5 accessCredentials);

        List<Destination> GetAllDestinations(CloudDestinationType destinationType);
        IEnumerable<Destination> GetDestinations();
        Destination GetDestination(string destinationId);
        void RemoveDestination(long destinationId);
        IEnumerable<Destination> LoadExportDestinations(string productName);
        IEnumerable<Destination> LoadExportAccountDestinations(string productName);
        void UpdateDestination(Destination destination);

        IEnumerable<PublishSummary> GetPublishSummariesForDestination(long destinationId, bool isForEdit);
        Task<IList<PublishSummary>> LoadFilesAsync(string destinationShortName);
        Task<IList<PublishSummary>> LoadFoldersAsync(string destinationShortName);
        IList<string> GetFilesInPublish(string publishId);
        PublishDetail GetPublishDetail(string publishId);
        void UpdateOrAddPublishSummaryWithFile(long destinationId, Publish publish, string fileToShare);

        IUploadLocation BeginPublishingVideo(string fileToExport, string accessToken, string destinationShortName, string fileName, bool share, bool isPublished, bool includeBranding, bool includeGreenScreen, int categoryId);
        /// <summary>
        /// The returned file's Path is the location's TargetPath, a slash and the file name, ready
        /// for PublishAsset.
        /// </summary>
        Task<ObsaDexFile> UploadFileAsync(string fileToUpload, IUploadLocation uploadLocation, CancellationToken cancellationToken);
        PublishDetail PublishAsset(ObsaDexFile file, IUploadLocation uploadLocation, bool isPublished);
        BlobInfo GetBlobInfo(string path);
    }
}
