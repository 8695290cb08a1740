/*
 * Outcome of one item in a batch: success, not found or error.
 */
namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public enum BatchItemResultStatusEnum
    {
        Success,
        NotFound,
        Error
    }
}
