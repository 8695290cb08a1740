// Stand-in for Google.Apis.Drive.v2.Data (not served by any registry here): the resources part 004 (DrariZo) reads,
// with only the fields it reads or sends, named as Drive v2 names them in JSON.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Drive.v2.Data
{
    public class About
    {
        [JsonProperty("name")] public virtual string Name { get; set; }
        [JsonProperty("quotaBytesTotal")] public virtual long? QuotaBytesTotal { get; set; }
        [JsonProperty("quotaBytesUsed")] public virtual long? QuotaBytesUsed { get; set; }
    }

    /// <summary>
    /// Unlike the Drive v2 library's File, which also has fields such as description, createdDate
    /// and md5Checksum, and an ETag, this one keeps only these properties; Newtonsoft.Json ignores
    /// any other field of a response when reading it.
    /// </summary>
    public class File
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("mimeType")] public virtual string MimeType { get; set; }
        [JsonProperty("parents")] public virtual IList<ParentReference> Parents { get; set; }
        [JsonProperty("labels")] public virtual LabelsData Labels { get; set; }
        [JsonProperty("modifiedDate")] public virtual DateTime? ModifiedDate { get; set; }
        [JsonProperty("sharedWithMeDate")] public virtual DateTime? SharedWithMeDate { get; set; }
        [JsonProperty("userPermission")] public virtual Permission UserPermission { get; set; }
        [JsonProperty("fileExtension")] public virtual string FileExtension { get; set; }
        [JsonProperty("fileSize")] public virtual long? FileSize { get; set; }
        [JsonProperty("downloadUrl")] public virtual string DownloadUrl { get; set; }
        [JsonProperty("alternateLink")] public virtual string AlternateLink { get; set; }
        [JsonProperty("exportLinks")] public virtual IDictionary<string, string> ExportLinks { get; set; }

        public class LabelsData
        {
            [JsonProperty("trashed")] public virtual bool? Trashed { get; set; }
        }
    }

    public class FileList
    {
        [JsonProperty("items")] public virtual IList<File> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
    }

    public class ParentReference
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
    }

    public class Permission
    {
        [JsonProperty("name")] public virtual string Name { get; set; }
        [JsonProperty("type")] public virtual string Type { get; set; }
        [JsonProperty("role")] public virtual string Role { get; set; }
        [JsonProperty("value")] public virtual string Value { get; set; }
        [JsonProperty("withLink")] public virtual bool? WithLink { get; set; }
    }

    public class PermissionList
    {
        [JsonProperty("items")] public virtual IList<Permission> Items { get; set; }
    }
}
