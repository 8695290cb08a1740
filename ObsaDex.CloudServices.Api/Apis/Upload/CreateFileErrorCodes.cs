/*
 * Holds the string error codes that a file-creation request can report, as readonly static fields
 * for comparison.
 */
namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public static class CreateFileErrorCodes
    {
        public static readonly string CreateFileUnauthorized = "unauthorized";
        public static readonly string SharedStorageIdNotFound = "shared_storage_id_not_found";
        public static readonly string StorageLimitExceeded = "storage_limit_exceeded";
    }
}
