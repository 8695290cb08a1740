/*
 * Decides which Drive items count as images, video, audio or folders, and maps between file
 * extensions and MIME types. One extension-to-MIME table feeds the extension check, the MIME
 * lookup for local paths and the extension lookup for a MIME type, while item filtering tests MIME
 * substrings against the caller's ValidFileFlags bits. A separate helper picks a JPEG or PNG
 * export link from a Drive link map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Drive.v2.Data;

namespace DrariZo
{
    public class ValidTypeHelper
    {
        public struct GoogleDriveExtensionMimeType
        {
            public string strExtension;
            public string strMimetype;
        }

        /// <summary>
        /// Table order matters because lookups take the first match, so image/jpeg maps back to
        /// "jpg" and video/mp4 to "mp4". The camrec entry has an empty MIME type, so it passes
        /// IsValidExtension but is skipped by GetValidMimeTypeForExtension.
        /// </summary>
        public static GoogleDriveExtensionMimeType[] ExtensionMimeTypeFields = {
            // Images
            new GoogleDriveExtensionMimeType { strExtension = "png", strMimetype = "image/png" },
            new GoogleDriveExtensionMimeType { strExtension = "jpg", strMimetype = "image/jpeg" },
            new GoogleDriveExtensionMimeType { strExtension = "jpeg", strMimetype = "image/jpeg" },
            new GoogleDriveExtensionMimeType { strExtension = "bmp", strMimetype = "image/bmp" },
            new GoogleDriveExtensionMimeType { strExtension = "gif", strMimetype = "image/gif" },

            // Videos
            new GoogleDriveExtensionMimeType { strExtension = "avi", strMimetype = "video/x-msvideo" },
            new GoogleDriveExtensionMimeType { strExtension = "camrec", strMimetype = "" },
            new GoogleDriveExtensionMimeType { strExtension = "mpg", strMimetype = "video/mpeg" },
            new GoogleDriveExtensionMimeType { strExtension = "mp4", strMimetype = "video/mp4" },
            new GoogleDriveExtensionMimeType { strExtension = "trec", strMimetype = "video/mp4" },
            new GoogleDriveExtensionMimeType { strExtension = "mov", strMimetype = "video/quicktime" },
            new GoogleDriveExtensionMimeType { strExtension = "mpeg", strMimetype = "video/mpeg" },
            new GoogleDriveExtensionMimeType { strExtension = "wmv", strMimetype = "video/x-ms-wmv" },
            new GoogleDriveExtensionMimeType { strExtension = "swf", strMimetype = "application/x-shockwave-flash" },

            // Audio
            new GoogleDriveExtensionMimeType { strExtension = "wav", strMimetype = "audio/x-wav" },
            new GoogleDriveExtensionMimeType { strExtension = "mp3", strMimetype = "audio/mpeg" },
            new GoogleDriveExtensionMimeType { strExtension = "wma", strMimetype = "audio/x-ms-wma" }
        };

        // Valid GoogleDrive mime type flags
        public enum ValidFileFlags
        {
            /// <summary>
            /// Bit values meant to be combined; ACCEPTALL is 1|2|4|8 = 15.
            /// </summary>
            ACCEPTIMAGES    = 1,
            ACCEPTVIDEOS    = 2,
            ACCEPTAUDIO     = 4,
            ACCEPTFOLDERS   = 8,
            ACCEPTALL       = 15
        };

        public static bool IsValidItem( File file, ValidFileFlags flags)
        {
            // A missing extension is passed as an empty string, so the camrec test can call
            // Contains on it.
            return IsValidMimeType(file.MimeType, 
                string.IsNullOrEmpty(file.FileExtension) ? 
                string.Empty : file.FileExtension, flags);
        }
        
        public static bool IsValidMimeType(string mimeType, string extension, ValidFileFlags flags)
        {
            // Every test matches a substring of mimeType, so "image/png" passes with ACCEPTIMAGES;
            // a null or empty MIME type is rejected whatever the flags.
            if (string.IsNullOrEmpty(mimeType))
                return false;

            if ((flags & ValidFileFlags.ACCEPTFOLDERS) == ValidFileFlags.ACCEPTFOLDERS && mimeType.Contains("application/vnd.google-apps.folder"))
            {
                    return true;
            }
                
            if ((flags & ValidFileFlags.ACCEPTIMAGES) == ValidFileFlags.ACCEPTIMAGES && mimeType.Contains("image/"))
            { 
                return true;
            }
                
            if ((flags & ValidFileFlags.ACCEPTVIDEOS) == ValidFileFlags.ACCEPTVIDEOS) // Also docs
            { 
                // Besides video/ types, the video flag also takes Flash and an application/msword
                // item whose extension contains "camrec".
                if (mimeType.Contains("video/") || mimeType.Contains("application/x-shockwave-flash")
                    || (mimeType.Contains("application/msword") && extension.Contains("camrec")))
                    return true;
            }

            if ((flags & ValidFileFlags.ACCEPTAUDIO) == ValidFileFlags.ACCEPTAUDIO && mimeType.Contains("audio/"))
            { 
                return true;
            }
            return false;
        }
        

        public static bool IsValidExtension(string strExtension)
        {
            if (string.IsNullOrEmpty(strExtension))
                return false;

            for (int extensionIndex = 0; extensionIndex < ExtensionMimeTypeFields.Length; ++extensionIndex)
            {
                // Case-insensitive equality, so "PNG" and "png" both match.
                if (string.Compare(strExtension, ExtensionMimeTypeFields[extensionIndex].strExtension, true) == 0)
                {
                    return true;
                }
            }
            
            return false;
        }

        public static void GetValidExportInfo(IDictionary<string, string> exportLinksData, ref string exportLink, ref string extension)
        {
            if(exportLinksData == null)
                return;

            // Each matching entry overwrites the outputs, so when both a JPEG and a PNG link
            // exist, the one enumerated last wins; with neither, the ref values stay as passed in.
            foreach (var entry in exportLinksData)
            {
                if (entry.Key.Contains("image/jpeg"))
                {
                    exportLink = entry.Value;
                    extension = "jpg";
                }
                if(entry.Key.Contains("image/png"))
                {
                    exportLink = entry.Value;
                    extension = "png";
                }
            }
        }
        
        public static void GetValidExtension(ref string strExtension, string strMimeType)
        {
            if (string.IsNullOrEmpty(strExtension) && !string.IsNullOrEmpty(strMimeType))
            {
                // When nothing matches, FirstOrDefault yields a default struct, so an unknown MIME
                // type sets strExtension to null; a non-empty extension is never replaced.
                strExtension = ExtensionMimeTypeFields.FirstOrDefault(field => field.strMimetype == strMimeType).strExtension;
            }
        }
        public static string GetValidMimeTypeForExtension(string strExtension)
        {
            for (int extensionIndex = 0; extensionIndex < ExtensionMimeTypeFields.Length; ++extensionIndex)
            {
                // Suffix match in table order, skipping entries without a MIME type: "clip.MOV"
                // lowercases to "clip.mov", which ends with "mov", giving video/quicktime; with no
                // match the result is empty.
                if(!string.IsNullOrEmpty(ExtensionMimeTypeFields[extensionIndex].strMimetype) && 
                    strExtension.ToLower().EndsWith(ExtensionMimeTypeFields[extensionIndex].strExtension.ToLower()))
                {
                    return ExtensionMimeTypeFields[extensionIndex].strMimetype;
                }
            }

            return string.Empty;
        }
        public static string GetValidMimeType(string strFullPath)
        {
            // Takes the text after the last dot; without a dot LastIndexOf gives -1, so the whole
            // path is tested as the extension.
            return GetValidMimeTypeForExtension(strFullPath.Substring(strFullPath.LastIndexOf('.') + 1));
        }
    }
}
