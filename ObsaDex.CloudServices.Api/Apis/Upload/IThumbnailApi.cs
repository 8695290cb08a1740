/*
 * Creates thumbnails for a file, either one at a time, from a list or from a ThumbnailRequest that
 * bundles the file id with the list, and looks one up by file id, folder and file name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public interface IThumbnailApi
    {
        Task<IThumbnail> CreateThumbnailAsync(string fileId, ThumbnailRequestInfo thumbnailRequestInfo);

        Task<IEnumerable<IThumbnail>> CreateThumbnailsAsync(string fileId, IEnumerable<ThumbnailRequestInfo> thumbnailRequests);

        Task<IEnumerable<IThumbnail>> CreateThumbnailsAsync(ThumbnailRequest thumbnailRequest);

        Task<IThumbnail> GetThumbnailAsync(string fileId, string folder, string fileName);
    }
}
