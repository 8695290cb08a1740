/*
 * Bundles a file id with the thumbnails to make for it; both are fixed at construction, and the
 * list is stored as given.
 */
using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public class ThumbnailRequest
    {
        public ThumbnailRequest(string fileId, List<ThumbnailRequestInfo> thumbnails)
        {
            FileId = fileId;
            Thumbnails = thumbnails;
        }

        public string FileId { get; private set; }

        public List<ThumbnailRequestInfo> Thumbnails { get; private set; }
    }
}
