/*
 * Input to IObsaDexStorageApi.CopyFileAsync: the source file's id and two options for the copy.
 */
namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public class CopyFileDetails
    {
        public string ExistingFileId { get; set; }

        public bool ShouldGenerateAssessment { get; set; }

        public string MultiplexingHint { get; set; }
    }
}
