/*
 * Deserialized body listing the upload chunks the service still lacks, bound to the JSON field
 * missingChunks.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ObsaDex.CloudServices.Api.Models;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    [DataContract]
    public class MissingChunksResponse
    {
        [DataMember(Name = "missingChunks")]
        public List<ChunkMetadata> MissingChunks { get; set; }
    }
}
