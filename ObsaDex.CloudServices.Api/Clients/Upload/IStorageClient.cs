/*
 * Uploads a local file by its path through a file-system wrapper and returns the stored
 * ObsaDexFile.
 */
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.SystemWrapper;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    public interface IStorageClient
    {
        Task<ObsaDexFile> UploadAsync(string filePath, IFile file);
    }
}
