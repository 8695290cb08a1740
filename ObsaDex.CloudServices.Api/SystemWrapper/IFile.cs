/*
 * Asynchronous file-existence check and read, behind an interface callers can substitute.
 */
using System.IO;
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.SystemWrapper
{
    public interface IFile
    {
        Task<bool> ExistsAsync(string path);

        Task<Stream> OpenReadAsync(string path);
    }
}
