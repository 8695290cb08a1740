/*
 * A stored file's content URI and whether its upload is complete.
 */
using System;

namespace ObsaDex.CloudServices.Api.Models
{
    public class FileMetadata
    {
        public Uri ContentUri { get; set; }

        public bool IsComplete { get; set; }
    }
}
