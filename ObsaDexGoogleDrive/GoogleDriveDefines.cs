/*
 * Collects the fixed strings and sizes shared by the Drive code: the four scopes requested
 * together when the authorization flow is built, the Google OAuth endpoints, the Drive v2 base
 * URI, the user-info endpoint and the app folder name.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v2;

namespace DrariZo
{
  public class GoogleDriveDefines
  {
    public static string GOOGLEDRIVE_SCOPE = DriveService.Scope.Drive;
    public static string YOUTUBE_SCOPE = "https://www.googleapis.com/auth/youtube";
    public static string EMAIL_SCOPE = "https://www.googleapis.com/auth/userinfo.email";
    public static string YOUTUBE_PARTNER_SCOPE = "https://www.googleapis.com/auth/youtubepartner";
    /// <summary>
    /// Used both as the redirect target when building the consent URL and as the prefix that
    /// StartsWithCallbackURL matches.
    /// </summary>
    public static string REDIRECT_URI = "http://" + "localhost";
    public static string AUTHORIZATION_URL = GoogleAuthConsts.OidcAuthorizationUrl;
    public static string TOKEN_URL = GoogleAuthConsts.OidcTokenUrl;
    public static string REVOKE_URL = GoogleAuthConsts.RevokeTokenUrl;
    public static string DRIVE_API_URL = "https://www.googleapis.com/drive/v2/";
    public static string USERINFO_URL = "https://www.googleapis.com/oauth2/v3/userinfo";
    public static string SOLVOFEN_FOLDER_NAME = "ObsaDex";
    public static int DOWNLOAD_BUFFER_SIZE = 256 * 1024;

    public GoogleDriveDefines()
    {
    }


  }
}
