/*
 * Wraps Google Drive v2 requests in a retry loop with growing, randomized waits, and builds folder
 * checks and query searches on top of it. EnsureFolderExistsOnDrive and GetFileIfItExistsByQuery
 * both send their requests through ExecuteRequestWithExponentialBackoff, so a request that keeps
 * failing reaches them as null rather than as a thrown API error.
 */
using System;
using Google.Apis.Drive.v2;
using Google.Apis.Requests;
using System.Net.Http;
using Google.Apis.Drive.v2.Data;
using Microsoft.Win32;
using System.Threading;

namespace DrariZo
{
    // Interface for user controlled cancelation
    public interface IProgress
    {
        void SetProgress(double dPercent);
        bool GetCanceled();
    }

    public class BraneRenHelper
    {
        // Delay execution and retry a few times for transient failures!
        public static T ExecuteRequestWithExponentialBackoff<T>(DriveBaseServiceRequest<T> genericReq)
        {
            // Five attempts in all; only GoogleApiException leads to a retry, and any other
            // exception leaves the method at once.
            const Int32 iMaximumRetries = 5;
            Random rnd = new Random();

            // Retry the request a variable amount of times.
            for (Int32 iRetryCounter = 0; iRetryCounter < iMaximumRetries; iRetryCounter++)
            {
                try
                {
                    return genericReq.Execute();
                }
                catch (Google.GoogleApiException)
                {
                    // Waits 2^n seconds plus up to one second of jitter: attempts 0 to 4 sleep
                    // 1000–2000, 2000–3000, 4000–5000, 8000–9000 and 16000–17000 ms.
                    Thread.Sleep(((1 << iRetryCounter) * 1000) + rnd.Next(1001));
                }
            }

            // Failed after the tries!
            return default(T);
        }

        // If valid Id and folder does not exists change to default root name and Id is null
        public static void EnsureFolderExistsOnDrive(ref string Id, ref string Name, DriveService service)
        {
            File currDestinationFolder = null;
            
            // Check if destination folder exists
            if(!string.IsNullOrEmpty(Id))
                currDestinationFolder = ExecuteRequestWithExponentialBackoff(
                        service.Files.Get(Id));

            // A skipped or failed lookup, a trashed item or a non-folder item all fall back to the
            // Drive root, with an empty Id and the name "My Drive".
            if (currDestinationFolder == null || (currDestinationFolder.Labels.Trashed.HasValue && currDestinationFolder.Labels.Trashed.Value)
                                            || IsFolder(currDestinationFolder.MimeType) == false)
            {
                Id = string.Empty;
                Name = "My Drive";
            }
            else
            {
                // A valid folder keeps its Id and takes its Name from the Drive title.
                Name = currDestinationFolder.Title;
            }

            return;
        }

        public static File GetFileIfItExistsByQuery(string[] criteria, DriveService service)
        {
            // Create the query
            string strQuery = string.Empty;
            // Joins the criteria with " and ", so {"a", "b"} gives "a and b"; an empty array gives
            // an empty query.
            for (int criteriaIndex = 0; criteriaIndex < criteria.Length; ++criteriaIndex)
            {
                strQuery += criteria[criteriaIndex];
                if ((criteriaIndex + 1) < criteria.Length)
                    strQuery += " and ";
            }
            Google.Apis.Drive.v2.FilesResource.ListRequest listRequest = service.Files.List();
            listRequest.Q = strQuery;
            Google.Apis.Drive.v2.Data.FileList files = null;

            // A thrown exception and a request that ran out of retries both leave files null, so
            // the caller only sees null.
            try
            {
                files = ExecuteRequestWithExponentialBackoff(listRequest);
            }
            catch
            {
                files = null;
            }

            // Check if it exists
            if (files != null && files.Items.Count > 0)
                return files.Items[0];
            // else
            return null;
        }

        public static bool IsFolder(string strGoogleMimeType)
        {
            // CompareTo returns 0 only when the MIME type equals the Drive folder type.
            return strGoogleMimeType.CompareTo("application/vnd.google-apps.folder") == 0;
        }

        public static string ReadRegistryStringValue(string strPath, string strKeyname)
        {
            // GetValue returns null when the key path is missing and the empty-string default when
            // only the value name is missing, so both end as an empty string.
            object oRet = Registry.GetValue(strPath , strKeyname, string.Empty);
            if (oRet == null)
                return string.Empty;
            // else
            return oRet.ToString();
        }
    }
}

public enum GoogleDrivePrivacySetting
{
    GOOGLEDRIVE_Public = 0,
    GOOGLEDRIVE_PublicWithLink = 1,
    GOOGLEDRIVE_Domain = 2,
    GOOGLEDRIVE_DomainWithLink = 3,
    GOOGLEDRIVE_Private = 4
}
