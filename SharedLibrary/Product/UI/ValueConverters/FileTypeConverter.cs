using System;
using System.Collections.Generic;
using System.Linq;

namespace SharedLibrary.Product.UI.ValueConverters {
    /// <summary>
    /// Knows which file types each destination accepts.
    /// </summary>
    public static class FileTypeConverter {
        /// <summary>
        /// Fallback list for a null or unknown destination name.
        /// </summary>
        static readonly string[] VideoExtensions = { ".mp4", ".m4v", ".mov", ".avi", ".wmv", ".webm" };

        /// <summary>
        /// Names match regardless of case, so "YouTube" finds the "youtube" entry.
        /// </summary>
        static readonly Dictionary<string, string[]> ExtensionsByDestination = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase) {
            { "youtube", new[] { ".mp4", ".m4v", ".mov", ".avi", ".wmv", ".webm", ".flv" } },
            { "vimeo", new[] { ".mp4", ".m4v", ".mov", ".avi", ".wmv" } },
            { "screencast", new[] { ".mp4", ".m4v", ".mov", ".avi", ".wmv", ".webm", ".gif", ".png", ".jpg", ".pdf" } },
        };

        /// <summary>
        /// True when the destination takes files of this extension; otherwise false and, when the extension could be read, a message why.
        /// </summary>
        public static bool FileTypeIsSupportedByDestination(string extension, string destinationShortName, out string errorMessage) {
            errorMessage = null;
            // A null or empty extension fails with no message, unlike an unlisted one.
            if(string.IsNullOrEmpty(extension))
                return false;

            string[] supported;
            // An unknown destination still gets the video list, so ".webm" passes and ".flv"
            // fails. Extensions need their dot, so "mp4" never matches.
            if(destinationShortName == null || !ExtensionsByDestination.TryGetValue(destinationShortName, out supported))
                supported = VideoExtensions;
            if(supported.Contains(extension, StringComparer.OrdinalIgnoreCase))
                return true;

            // A null destination name leaves a blank where the destination belongs in the message.
            errorMessage = String.Format("{0} files cannot be uploaded to {1}. Upload anyway?", extension, destinationShortName);
            return false;
        }
    }
}
