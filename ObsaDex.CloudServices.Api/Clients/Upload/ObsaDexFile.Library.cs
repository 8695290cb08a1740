using System;
using System.IO;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.SystemWrapper;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    /// <summary>
    /// What a file uploaded from this machine into the cloud library also knows: where it came from, the library
    /// path it is stored under and the storage it went to, so that an upload can be resumed.
    /// </summary>
    public partial class ObsaDexFile
    {
        public string LocalFilePath { get; set; }

        public string Path { get; set; }

        public StorageClient Storage { get; set; }

        public event EventHandler<UploadProgressEventArgs> UploadProgressChanged;

        /// <summary>
        /// Sends the local file again when storage does not hold it complete, reporting progress; a complete file is reported as fully sent.
        /// </summary>
        public async Task UploadResumableAsync()
        {
            if (await Storage.IsFileCompleteAsync(Id).ConfigureAwait(false))
            {
                // Reads the size from the local file, which must still exist, and reports it as
                // both sent and total.
                var size = new FileInfo(LocalFilePath).Length;
                UploadProgressChanged?.Invoke(this, new UploadProgressEventArgs(System.IO.Path.GetFileName(LocalFilePath), size, size));
                return;
            }

            // Re-raises storage progress with this file as sender. It is removed in finally, so
            // the StorageClient stops calling this file once the upload ends or fails.
            EventHandler<UploadProgressEventArgs> forward = (sender, e) => UploadProgressChanged?.Invoke(this, e);
            Storage.UploadProgressChanged += forward;
            try
            {
                var file = await Storage.UploadAsync(LocalFilePath, new FileWrap()).ConfigureAwait(false);
                // The upload creates a new file, so Id and ContentUrl now point to it instead of
                // the incomplete one.
                Id = file.Id;
                ContentUrl = file.ContentUrl;
            }
            finally
            {
                Storage.UploadProgressChanged -= forward;
            }
        }
    }
}
