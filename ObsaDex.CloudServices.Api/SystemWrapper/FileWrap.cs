/*
 * Puts the static File calls behind IFile; the work runs synchronously and returns completed
 * tasks.
 */
using System.IO;
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.SystemWrapper
{
    /// <summary>
    /// <see cref="IFile"/> on the local file system.
    /// </summary>
    public class FileWrap : IFile
    {
        public Task<bool> ExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(path));
        }

        public Task<Stream> OpenReadAsync(string path)
        {
            // Open errors throw right away rather than through the task; the caller disposes the
            // stream.
            return Task.FromResult<Stream>(File.OpenRead(path));
        }
    }
}
