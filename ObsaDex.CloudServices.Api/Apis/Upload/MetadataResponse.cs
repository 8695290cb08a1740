/*
 * Carries a file's metadata as returned by the storage service. The constructor starts both lists
 * empty, so a fresh instance never holds null lists.
 */
namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    using System;
    using System.Collections.Generic;

    public class MetadataResponse
    {
        public MetadataResponse()
        {
            Metadata = new List<MetadataEntry>();
            Thumbnails = new List<Thumbnail>();
        }

        public List<MetadataEntry> Metadata { get; set; }

        public List<Thumbnail> Thumbnails { get; set; }

        public string Id { get; set; }

        public bool IsReady { get; set; }

        public DateTime UploadDateTime { get; set; }

        public long ViewCount { get; set; }

        /// <summary>
        /// ThumbnailApi derives thumbnail locations from this URL.
        /// </summary>
        public Uri ContentUrl { get; set; }
    }
}
