/*
 * Wraps a Drive v2 client: it builds a Google authorization-code flow, restores saved tokens from
 * the registry, and creates the DriveService used by the Drive calls only after a token refresh in
 * LoadAccessToken, so _Service is null until then. Most public methods run their work through
 * VerifyAction, which turns an exception into a false return and keeps it for GetError. Uploads
 * and downloads share m_pProgress, m_cancel and m_lFileBytesTotal, and the progress handlers read
 * those fields, so they always describe the most recently started transfer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Requests;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using Google.Apis.Http;
using Google.Apis.Services;
using System.IO;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Google.Apis.Upload;
using Google.Apis.Download;

namespace DrariZo
{
  public class GoogleDriveLib
  {
    private DriveService _Service = null;

    private UserCredential _UserCredential = null;
    private IAuthorizationCodeFlow _AuthCodeFlow;
    private GoogleCredentials _Credentials;
    private TokenResponse _Token;
    private SOLVOFENFolderConfig _FolderConfig;

    private IProgress m_pProgress = null;
    private CancellationTokenSource m_cancel = null;
    private FileStream m_FileStream = null;
    private GoogleDrivePrivacySetting m_eFilePermission;
    /// <summary>
    /// Byte count of the current transfer: the file length for uploads and the caller's size for
    /// downloads. The space check and the progress percentage both use it.
    /// </summary>
    private long m_lFileBytesTotal;

    /// <summary>
    /// Holds the last caught exception. VerifyAction sets it but never clears it, so UploadFile and
    /// GetItems reset it first and then compare it with null to report failure.
    /// </summary>
    private Exception m_Error = null;
    private IList<DriveItem> m_ListOfItems = null;
    private string m_AuthUri = string.Empty;
    private string m_strUserName = string.Empty;
    private string m_strEMail = string.Empty;
    private string m_strUploadURL = string.Empty;

    /// <summary>
    /// Runs call and reports whether it finished without throwing; any exception is stored in
    /// m_Error and not rethrown.
    /// </summary>
    bool VerifyAction(Action call)
    {
      try
      {
        call();
      }
      catch (Exception exc)
      {
        m_Error = exc;

        return false;
      }

      return true;
    }

    public GoogleDriveLib(string strRegRoot, string strClientId, string strClientSecret)
    {
      Initialize(strRegRoot, strClientId, strClientSecret);
    }

    /// <summary>
    /// Builds the flow from the client ID, the secret and all four scopes, then points the folder
    /// settings and the saved tokens at HKEY_CURRENT_USER\&lt;strReg&gt;\Google. A TokenResponse is
    /// rebuilt only when Load finds an access token; otherwise _Token stays null until
    /// ObtainAccessToken fills it.
    /// </summary>
    private bool Initialize(string strReg, string strClientId, string strClientSecret)
    {
      _AuthCodeFlow = new GoogleAuthorizationCodeFlow(new GoogleDriveFlowInitializer
      {
        ClientSecrets = new ClientSecrets
        {
          ClientId = strClientId,
          ClientSecret = strClientSecret
        },
        Scopes = new[]
        {
          GoogleDriveDefines.GOOGLEDRIVE_SCOPE,
          GoogleDriveDefines.YOUTUBE_SCOPE,
          GoogleDriveDefines.EMAIL_SCOPE,
          GoogleDriveDefines.YOUTUBE_PARTNER_SCOPE
        }
      });

      string regPath = @"HKEY_CURRENT_USER\" + strReg + @"\" + "Google";

      _FolderConfig = new SOLVOFENFolderConfig(regPath);

      _Credentials = new GoogleCredentials(regPath);

      if (_Credentials.Load())
      {
        _Token = new TokenResponse();
        _Token.AccessToken = _Credentials._AccessToken;
        _Token.Issued = _Credentials._AccessTokenIssueDateUtc.Value;
        _Token.RefreshToken = _Credentials._RefreshToken;
        _Token.Scope = _Credentials._Scope;
      }

      return true;
    }

    #region Authentication

    /// <summary>
    /// Builds the consent URL with the localhost redirect and caches it so that
    /// GetUserAuthorizationURL can return it later.
    /// </summary>
    public bool RequestUserAuthorization(ref string strURL)
    {
      AuthorizationCodeRequestUrl authorizationUrl = _AuthCodeFlow.CreateAuthorizationCodeRequest(GoogleDriveDefines.REDIRECT_URI);
      strURL = m_AuthUri = authorizationUrl.Build().ToString();

      return true;
    }

    public bool IsAuthenticated()
    {
      // Checks only that both tokens are present in memory, not that Google still accepts them.
      return (_Credentials != null && !string.IsNullOrEmpty(_Credentials._AccessToken) && !string.IsNullOrEmpty(_Credentials._RefreshToken));
    }

    public bool GetUserAuthorizationURL(ref string strURL)
    {
      strURL = m_AuthUri;
      return string.IsNullOrEmpty(m_AuthUri) ? false : true;
    }

    public bool GetUserName(ref string strUserName)
    {
      Google.Apis.Drive.v2.Data.About aboutInfo = null;

      bool bOk = VerifyAction(() =>
      {
        AboutResource.GetRequest aboutRequest = _Service.About.Get();
        aboutInfo = BraneRenHelper.ExecuteRequestWithExponentialBackoff(aboutRequest);
      });

      if (bOk)
      {
        // If the About call returns null, the caller's string is left unchanged while the method
        // still reports success.
        if (aboutInfo != null)
        {
          strUserName = aboutInfo.Name;
        }
      }

      return bOk;
    }

    public bool GetUserEMail(ref string strUserEMail)
    {
      strUserEMail = m_strEMail;
      return true;
    }

    public bool GetUploadURL(ref string strURL)
    {
      strURL = m_strUploadURL;
      return true;
    }

    /// <summary>
    /// This is a prefix test, so a URL that starts with the redirect text and goes on with a path
    /// or a query counts as the callback.
    /// </summary>
    public static bool StartsWithCallbackURL(string strURL)
    {
      return strURL.StartsWith(GoogleDriveDefines.REDIRECT_URI);
    }

    public bool ClearAccessToken()
    {
      if (_Credentials != null)
      {
        _Credentials.Clear();
      }

      return true;
    }

    /// <summary>
    /// Turns the current _Token into a live session. It refreshes the token, builds the
    /// DriveService on the refreshed credential, saves the new token fields to the registry, and
    /// then loads the user name and e-mail. The e-mail becomes the folder-settings identifier, so
    /// per-user folder settings are keyed by e-mail only once this succeeds.
    /// </summary>
    public bool LoadAccessToken()
    {
      _UserCredential = new UserCredential(_AuthCodeFlow, "me", _Token);

      bool bOk = false;

      VerifyAction(() =>
      {
        // A refresh that returns false and one that throws both leave bOk false, so the result of
        // VerifyAction itself is not needed here.
        bOk = _UserCredential.RefreshTokenAsync(CancellationToken.None).Result;
      });

      if (!bOk)
      {
        return false;
      }

      Google.Apis.Services.BaseClientService.Initializer init = new Google.Apis.Services.BaseClientService.Initializer();
      init.HttpClientInitializer = _UserCredential;
      init.BaseUri = GoogleDriveDefines.DRIVE_API_URL;
      _Service = new DriveService(init);

      // The refresh can replace the access token and issue time, so the credential's token is
      // copied back before persisting.
      _Token = _UserCredential.Token;
      _Credentials._AccessToken = _Token.AccessToken;
      _Credentials._AccessTokenIssueDateUtc = _Token.Issued;
      _Credentials._RefreshToken = _Token.RefreshToken;
      _Credentials._Scope = _Token.Scope;
      _Credentials.Persist();

      Google.Apis.Drive.v2.Data.About aboutInfo = null;

      bool bOkUserName = VerifyAction(() =>
      {
        AboutResource.GetRequest aboutRequest = _Service.About.Get();
        aboutInfo = BraneRenHelper.ExecuteRequestWithExponentialBackoff(aboutRequest);
      });

      if (!bOkUserName) { return false; }

      m_strUserName = aboutInfo.Name;

      if (!ObtainUserEMail())
      {
        return false;
      }

      _FolderConfig.SetCurrentUserIdentifier(m_strEMail);

      return true;
    }

    /// <summary>
    /// Accepts the browser's redirect URL and rejects it unless it starts with the redirect prefix
    /// and contains no 'error' text. It then exchanges the code for a token and finishes through
    /// LoadAccessToken.
    /// </summary>
    public bool ObtainAccessToken(string strURL)
    {
      if (!StartsWithCallbackURL(strURL))
      {
        return false;
      }

      if (strURL.Contains("error"))
      {
        return false;
      }

      string strAccessCode = Uri.UnescapeDataString(strURL.Substring(strURL.IndexOf("?") + 6).Split('&')[0]);

      bool bGotAccessToken = VerifyAction(() =>
      {
        // The exchanged token lives only in _Token until LoadAccessToken refreshes and persists
        // it.
        _Token = _AuthCodeFlow.ExchangeCodeForTokenAsync("",
                                                          strAccessCode,
                                                          GoogleDriveDefines.REDIRECT_URI,
                                                          CancellationToken.None).Result;
      });

      if (!bGotAccessToken)
      {
        return false;
      }

      if (!LoadAccessToken())
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Shape of the user-info JSON reply; only email is read.
    /// </summary>
    private class UserEMailJSonResponse
    {
      public string id;
      public string email;
      public bool verified_email;
    }

    /// <summary>
    /// Calls the user-info endpoint through the Drive service's HttpClient, which carries the user
    /// credential, so _Service must already exist from LoadAccessToken.
    /// </summary>
    public bool ObtainUserEMail()
    {
      HttpResponseMessage response = null;
      bool bOk = VerifyAction(() =>
      {
        response = _Service.HttpClient.GetAsync(GoogleDriveDefines.USERINFO_URL).Result;
        UserEMailJSonResponse userEmailJsonResponse = JsonConvert.DeserializeObject<UserEMailJSonResponse>(response.Content.ReadAsStringAsync().Result);
        m_strEMail = userEmailJsonResponse.email;
      });

      return bOk;
    }
    #endregion

    #region Upload Section
    /// <summary>
    /// Compares m_lFileBytesTotal with the quota total minus the quota used, both taken from About.
    /// If either quota field is null, the difference is null, the comparison is false and the final
    /// HasValue returns false, so an unknown quota blocks the upload. Example: a total of 15 GB, 14
    /// GB used and a 2 GB file gives 2 GB &gt; 1 GB, so the result is false.
    /// </summary>
    public bool SpaceAvailableForUpload()
    {
      Google.Apis.Drive.v2.Data.About aboutInfo = null;

      bool bDone = VerifyAction(() =>
      {
        AboutResource.GetRequest aboutRequest = _Service.About.Get();
        aboutInfo = BraneRenHelper.ExecuteRequestWithExponentialBackoff(aboutRequest);
      });

      if (!bDone) { return false; }

      if (aboutInfo == null) { return false; }

      long lFileSize = m_lFileBytesTotal;

      Int64? lAvailableOnDrive = aboutInfo.QuotaBytesTotal - aboutInfo.QuotaBytesUsed;

      if (lFileSize > lAvailableOnDrive)
      {
        return false;
      }

      return lAvailableOnDrive.HasValue;
    }

    /// <summary>
    /// The order of steps matters. The target folder is resolved first, because
    /// EnsureFolderExistsOnDrive may change strFolderID by ref. Next the file length is stored, so
    /// that the space check and the progress handler can use it. Only then is the stream opened and
    /// uploaded in 256 KiB chunks. bNoSpaceAvailable is set only on the quota path; other failures
    /// leave it as it was passed in and put the cause in GetError.
    /// </summary>
    public bool UploadFile(string strPath, string strTitle, string strFolderID, IProgress pProgress, GoogleDrivePrivacySetting eFilePermission,
                            ref bool bNoSpaceAvailable)
    {
      m_pProgress = pProgress;

      m_eFilePermission = eFilePermission;

      m_Error = null;

      Google.Apis.Drive.v2.Data.File body = new Google.Apis.Drive.v2.Data.File();
      body.Title = strTitle;
      body.MimeType = ValidTypeHelper.GetValidMimeType(strPath);

      string tempName = string.Empty;

      bool bOk = VerifyAction(() =>
      {
        BraneRenHelper.EnsureFolderExistsOnDrive(ref strFolderID, ref tempName, _Service);
      });

      if (!bOk)
      {
        return false;
      }

      if (!string.IsNullOrEmpty(strFolderID))
      {
        ParentReference parentReference = new ParentReference();
        parentReference.Id = strFolderID;
        IList<ParentReference> parents = new List<ParentReference>();
        parents.Add(parentReference);
        body.Parents = parents;
      }

      FileInfo fi = new FileInfo(strPath);

      m_lFileBytesTotal = fi.Length;

      if (!SpaceAvailableForUpload())
      {
        bNoSpaceAvailable = true;
        bOk = false;
      }
      else
      {
        m_FileStream = new FileStream(strPath, FileMode.Open, FileAccess.Read);

        bOk = VerifyAction(() =>
        {
          FilesResource.InsertMediaUpload insertUpload = _Service.Files.Insert(body, m_FileStream, ValidTypeHelper.GetValidMimeType(strPath));
          insertUpload.ChunkSize = 256 * 1024;
          insertUpload.ProgressChanged += Upload_ProgressChanged;
          insertUpload.ResponseReceived += Upload_Response_Received;

          // Created before UploadAsync, so that CheckCancel, called from the progress handler, has
          // a source to cancel.
          m_cancel = new CancellationTokenSource();

          Task<IUploadProgress> t = insertUpload.UploadAsync(m_cancel.Token);

          t.Wait();

          // A failed upload returns normally with its exception in the result; copying that
          // exception to m_Error is what makes the trailing m_Error == null test report failure.
          if (t.Result != null)
          {
            m_Error = t.Result.Exception;
          }
        }) && m_Error == null;
      }

      fi = null;

      // Closes the stream on every path that opened it; when the space check fails the stream was
      // never opened and the field is still null.
      if (m_FileStream != null) { m_FileStream.Close(); }
      m_FileStream = null;

      return bOk;
    }

    /// <summary>
    /// The registry flag, once set, skips the Drive query. Otherwise the query looks for a
    /// non-trashed folder with the app folder name directly under root; if one is found, the flag
    /// is recorded and that folder becomes the current upload folder.
    /// </summary>
    public bool CheckIfSOLVOFENFolderExists()
    {
      if (_FolderConfig.HasCreatedSOLVOFENFolderBefore())
      {
        return true;
      }

      string[] criteria = { "title = '" + GoogleDriveDefines.SOLVOFEN_FOLDER_NAME + "'",
                                     "'root'" + " in parents",
                                     "mimeType = 'application/vnd.google-apps.folder'",
                                     "trashed = false" };

      Google.Apis.Drive.v2.Data.File solvofenFolder = null;

      bool bOk = VerifyAction(() =>
      {
        solvofenFolder = BraneRenHelper.GetFileIfItExistsByQuery(criteria, _Service);
      });

      if (bOk && solvofenFolder != null)
      {
        _FolderConfig.SetCreatedSOLVOFENFolder();
        _FolderConfig.SetCurrentFolder(solvofenFolder.Title, solvofenFolder.Id);

        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns false both when the folder already exists and when creating it fails, so false alone
    /// does not mean an error. The new folder is inserted with no parent set.
    /// </summary>
    public bool CreateSOLVOFENFolder()
    {
      if (CheckIfSOLVOFENFolderExists())
      {
        return false;
      }

      Google.Apis.Drive.v2.Data.File body = new Google.Apis.Drive.v2.Data.File();

      body.Title = GoogleDriveDefines.SOLVOFEN_FOLDER_NAME;
      body.MimeType = "application/vnd.google-apps.folder";

      Google.Apis.Drive.v2.Data.File solvofenFolder = null;

      bool bOk = VerifyAction(() =>
      {
        FilesResource.InsertRequest request = _Service.Files.Insert(body);
        solvofenFolder = BraneRenHelper.ExecuteRequestWithExponentialBackoff(request);
      });

      if (!bOk || solvofenFolder == null || string.IsNullOrEmpty(solvofenFolder.Id))
      {
        return false;
      }

      // For the private setting GetPermissions returns null, so this call adds no permission.
      SetPermission(solvofenFolder.Id, GoogleDrivePrivacySetting.GOOGLEDRIVE_Private);

      _FolderConfig.SetCreatedSOLVOFENFolder();
      _FolderConfig.SetCurrentFolder(solvofenFolder.Title, solvofenFolder.Id);

      return true;
    }
    #endregion

    #region Current Folder
    /// <summary>
    /// Ref parameters cannot be captured by a lambda, so the values pass through locals and are
    /// copied back; if the call throws, the caller gets whatever the locals held at that point.
    /// </summary>
    public void GetCurrentFolder(ref string strFolderName, ref string strFolderID)
    {
      string strFolderNameTemp = strFolderName;
      string strFolderIDTemp = strFolderID;

      VerifyAction(() => _FolderConfig.GetCurrentFolder(ref strFolderNameTemp, ref strFolderIDTemp, _Service));

      strFolderName = strFolderNameTemp;
      strFolderID = strFolderIDTemp;
    }

    public bool SetCurrentFolder(string strFolderName, string strFolderID)
    {
      _FolderConfig.SetCurrentFolder(strFolderName, strFolderID);
      return true;
    }

    #endregion

    #region Item List
    /// <summary>
    /// Treats an item as shared when Drive marks it as shared with the user, or when the user's own
    /// permission is not a plain user entry. Otherwise, if the user name is known, it lists the
    /// permission names and returns true at the first name that differs from the user's. An unknown
    /// name or a failed listing gives false.
    /// </summary>
    public bool GetIsShared(Google.Apis.Drive.v2.Data.File file)
    {
      if ((file.SharedWithMeDate != null) || (file.UserPermission.Type != "user"))
      {
        return true;
      }

      if (string.IsNullOrEmpty(m_strUserName))
      {
        return false;
      }

      Google.Apis.Drive.v2.Data.PermissionList permissions = null;

      bool bOk = VerifyAction(() =>
      {
        PermissionsResource.ListRequest request = _Service.Permissions.List(file.Id);
        request.Fields = "items(name)";
        permissions = BraneRenHelper.ExecuteRequestWithExponentialBackoff(request);
      });

      if (!bOk)
      {
        return false;
      }

      foreach (Google.Apis.Drive.v2.Data.Permission permission in permissions.Items)
      {
        if (permission.Name != m_strUserName)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Lists every page that matches strQuery, with trashed items excluded, and converts each file
    /// to a DriveItem. With filterInvalidFiles set, a file is kept only if ValidTypeHelper accepts
    /// it or the helper picked an export URL for it. A failed page returns false at once, and the
    /// items from earlier pages stay in m_ListOfItems.
    /// </summary>
    public bool GetItems(string strQuery, bool filterInvalidFiles)
    {
      m_Error = null;

      FilesResource.ListRequest listRequest = null;

      VerifyAction(() =>
      {
        listRequest = _Service.Files.List();
        // Example: "'abc' in parents" becomes "'abc' in parents and trashed = false", and an empty
        // query becomes just "trashed = false".
        strQuery += string.IsNullOrEmpty(strQuery) ? "trashed = false" : " and trashed = false";
        listRequest.Q = strQuery;
        // The field mask must name every File property read below; a property left out of the mask
        // comes back null.
        listRequest.Fields = "nextPageToken,items(id,title,mimeType,modifiedDate,downloadUrl,userPermission,fileExtension,fileSize,sharedWithMeDate,exportLinks)";
      });

      m_ListOfItems = new List<DriveItem>();

      do
      {
        Google.Apis.Drive.v2.Data.FileList list = null;

        bool bOk = VerifyAction(() =>
        {
          list = BraneRenHelper.ExecuteRequestWithExponentialBackoff(listRequest);
        });

        if (!bOk || (list == null)) { return false; }

        foreach (Google.Apis.Drive.v2.Data.File file in list.Items)
        {
          string strBestExportURL = string.Empty;
          string strBestExportExtension = string.Empty;
          ValidTypeHelper.GetValidExportInfo(file.ExportLinks, ref strBestExportURL, ref strBestExportExtension);

          if (!filterInvalidFiles || ValidTypeHelper.IsValidItem(file, ValidTypeHelper.ValidFileFlags.ACCEPTALL) || !string.IsNullOrEmpty(strBestExportURL))
          {
            // Sharing is checked only for folders, and each check can cost one permissions
            // request; files get false.
            bool bFolder = BraneRenHelper.IsFolder(file.MimeType);

            string strExtension = file.FileExtension;

            ValidTypeHelper.GetValidExtension(ref strExtension, file.MimeType);

            // Fallbacks: a missing extension takes the export extension and a missing download URL
            // takes the export URL. An unknown size becomes -1, and an unknown modified date
            // becomes the local current time.
            DriveItem item = new DriveItem(file.Title, file.Id, string.IsNullOrEmpty(strExtension) ? strBestExportExtension : strExtension,
                                            string.IsNullOrEmpty(file.DownloadUrl) ? strBestExportURL : file.DownloadUrl,
                                            bFolder, bFolder ? GetIsShared(file) : false, file.FileSize == null ? -1 : (long)file.FileSize, 
                                            file.ModifiedDate == null ? DateTime.Now : (DateTime)file.ModifiedDate);

            m_ListOfItems.Add(item);
          }
        }

        // The same request is reused with the new token, and the loop ends when Drive returns no
        // next-page token.
        listRequest.PageToken = list.NextPageToken;
      } while (!string.IsNullOrEmpty(listRequest.PageToken));

      return m_Error == null;
    }

    public IList<DriveItem> GetDriveList()
    {
      return m_ListOfItems;
    }

    #endregion

    #region Download
    /// <summary>
    /// Streams strURL into strFileLocation in 10 MiB chunks, creating the file or truncating an
    /// existing one. A cancel from the progress handler makes Wait throw
    /// OperationCanceledException, which sets bCanceled. Any failure, cancelled or not, deletes the
    /// partial file. lFileSize is used only to compute the percentage.
    /// </summary>
    public bool DownloadFile(string strURL, string strFileLocation, long lFileSize, IProgress pProgress, ref bool bCanceled, ref bool bOutOfDiskSpace)
    {
      if (string.IsNullOrEmpty(strURL)) { return false; }

      m_pProgress = pProgress;
      m_lFileBytesTotal = lFileSize;

      FileStream fs = new FileStream(strFileLocation, FileMode.Create, FileAccess.Write);

      MediaDownloader downloader = new MediaDownloader(_Service);
      downloader.ChunkSize = 10 * 1024 * 1024;
      downloader.ProgressChanged += downloader_ProgressChanged;

      m_cancel = new CancellationTokenSource();

      bool bResult = true;
      bCanceled = false;

      try
      {
        Task<IDownloadProgress> t = downloader.DownloadAsync(strURL, fs, m_cancel.Token);
        // Waiting with the token lets a cancel end the wait right away instead of after the task
        // finishes.
        t.Wait(m_cancel.Token);

        if (t.Result.Status == DownloadStatus.Failed)
        {
          //  The download failed without throwing.
          m_Error = t.Result.Exception;
          bResult = false;
        }
      }
      catch (OperationCanceledException)
      {
        //  We cancelled the download.
        bResult = false;
        bCanceled = true;
      }
      catch (Exception e)
      {
        //  Could not complete the download.
        m_Error = e;
        bResult = false;
      }

      if ((fs != null) && fs.CanWrite) { fs.Close(); }

      if (!bResult)
      {
        System.IO.File.Delete(strFileLocation);
      }

      return bResult;
    }

    void downloader_ProgressChanged(IDownloadProgress obj)
    {
      if (m_pProgress != null)
      {
        // Gives the percentage of bytes received so far: 5 MiB of 20 MiB gives 25. A total of 0
        // reports 100 instead of dividing by zero.
        m_pProgress.SetProgress(m_lFileBytesTotal == 0 ? 100 : (obj.BytesDownloaded * 100) / m_lFileBytesTotal);
      }

      CheckCancel();
    }

    public bool DownloadThumb(string strFileLocation)
    {
      return true;
    }

    #endregion

    public Exception GetError()
    {
      return m_Error;
    }

    #region Delegates
    protected void Upload_ProgressChanged(IUploadProgress obj)
    {
      if (m_pProgress != null)
      {
        // Uses the same percentage as the download handler: 512 KiB sent of 2 MiB gives 25.
        m_pProgress.SetProgress(m_lFileBytesTotal == 0 ? 100 : (obj.BytesSent * 100) / m_lFileBytesTotal);
      }

      CheckCancel();
    }

    /// <summary>
    /// Runs when Drive returns the inserted file. It records the file's browser link for
    /// GetUploadURL and applies the sharing setting chosen for this upload.
    /// </summary>
    protected void Upload_Response_Received(Google.Apis.Drive.v2.Data.File obj)
    {
      m_strUploadURL = obj.AlternateLink;

      SetPermission(obj.Id, m_eFilePermission);
    }

    /// <summary>
    /// Builds the permission for the setting and inserts it on the item; the private setting
    /// inserts nothing and still returns true. For the domain setting, the domain is the text after
    /// '@' in the signed-in e-mail.
    /// </summary>
    private bool SetPermission(string strID, GoogleDrivePrivacySetting eFilePermission)
    {
      bool bOk = VerifyAction(() =>
      {
        Google.Apis.Drive.v2.Data.Permission permission = GetPermissions(eFilePermission);

        if (permission == null)
        {
          return;
        }

        if (permission.Type == "domain")
        {
          permission.Value = m_strEMail.Substring(m_strEMail.IndexOf('@') + 1);
        }

        PermissionsResource.InsertRequest request = _Service.Permissions.Insert(permission, strID);
        BraneRenHelper.ExecuteRequestWithExponentialBackoff(request);
      });

      return bOk;
    }

    /// <summary>
    /// Maps a privacy setting to a reader permission. Public and PublicWithLink both give
    /// anyone-with-link, Domain gives domain-with-link, and Private or any other value gives null.
    /// </summary>
    protected static Google.Apis.Drive.v2.Data.Permission GetPermissions(GoogleDrivePrivacySetting eFilePermission)
    {
      Google.Apis.Drive.v2.Data.Permission permission = new Google.Apis.Drive.v2.Data.Permission();

      switch (eFilePermission)
      {
        case GoogleDrivePrivacySetting.GOOGLEDRIVE_Public:
        case GoogleDrivePrivacySetting.GOOGLEDRIVE_PublicWithLink:
          permission.Value = "me";
          permission.Type = "anyone";
          permission.Role = "reader";
          permission.WithLink = true;
          break;

        case GoogleDrivePrivacySetting.GOOGLEDRIVE_Domain:
          permission.Type = "domain";
          permission.Role = "reader";
          permission.WithLink = true;
          break;

        case GoogleDrivePrivacySetting.GOOGLEDRIVE_Private:
        default:
          return null;
      }

      return permission;
    }

    /// <summary>
    /// Polls the caller's cancel flag on each progress event and cancels the current token source
    /// only once.
    /// </summary>
    protected void CheckCancel()
    {
      if (m_pProgress != null)
      {
        if (m_pProgress.GetCanceled() && !m_cancel.IsCancellationRequested)
        {
          m_cancel.Cancel();
        }
      }
    }
    #endregion
  }
}
