/*
 * A thumbnail named by file id, folder and file name, with its URL and an async readiness check.
 */
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    public interface IThumbnail
    {
        string FileId { get; }

        string FileName { get; }

        string Folder { get; }

        string Url { get; }

        Task<bool> IsReadyAsync();
    }
}
