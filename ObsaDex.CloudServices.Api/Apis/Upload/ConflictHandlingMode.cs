/*
 * How CompleteAsync treats a conflict; ForceReUpload is the only mode.
 */
namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public enum ConflictHandlingMode
    {
        ForceReUpload
    }
}
