/*
 * Event data for a finished upload, carrying only the uploaded file's name, which is fixed at
 * construction.
 */
using System;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    public class UploadCompletedEventArgs : EventArgs
    {
        public UploadCompletedEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
