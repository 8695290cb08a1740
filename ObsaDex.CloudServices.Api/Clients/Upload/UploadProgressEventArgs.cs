using System;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    /// <summary>
    /// Progress report for one file: BytesSent out of TotalBytes. For example, 512 of 2048 bytes
    /// gives a Progress of 0.25.
    /// </summary>
    public class UploadProgressEventArgs : EventArgs
    {
        public UploadProgressEventArgs(string fileName, long totalBytes, long bytesSent)
        {
            FileName = fileName;
            TotalBytes = totalBytes;
            BytesSent = bytesSent;
        }

        public string FileName { get; private set; }

        public long TotalBytes { get; private set; }

        public long BytesSent { get; private set; }

        /// <summary>
        /// The share of the file sent so far, from 0 to 1 (1 for an empty file).
        /// </summary>
        public double Progress
        {
            get { return TotalBytes == 0 ? 1.0 : (double)BytesSent / TotalBytes; }
        }
    }
}
