/*
 * Describes a new upload. The file name and the parent and supporting-file link are fixed at
 * construction, while the multiplexing hint, shared storage id and assessment flag can be set
 * afterward.
 */
namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    using Sdk.Common;

    public class NewUploadDetails
    {
        /// <summary>
        /// This constructor leaves ParentId and SupportingFileType null.
        /// </summary>
        public NewUploadDetails(string fileName)
        {
            FileName = fileName;
        }

        public NewUploadDetails(string fileName, string parentId, string supportingFileType)
            : this(fileName)
        {
            ParentId = parentId;
            SupportingFileType = supportingFileType;
        }

        public string FileName { get; private set; }

        public IMultiplexingHint MultiplexingHint { get; set; }

        public string SharedStorageId { get; set; }

        public string ParentId { get; private set; }

        public string SupportingFileType { get; private set; }

        public bool ShouldGenerateAssessment { get; set; }
    }
}
