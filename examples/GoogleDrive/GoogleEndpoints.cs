using DrariZo;

// Points part 004 at the Google (or the stand-in in stubs/GoogleServer) at the given address.
public static class GoogleEndpoints
{
    public static void PointAt(string google)
    {
        google = google.TrimEnd('/') + "/";
        GoogleDriveDefines.AUTHORIZATION_URL = google + "o/oauth2/v2/auth";
        GoogleDriveDefines.TOKEN_URL = google + "token";
        GoogleDriveDefines.DRIVE_API_URL = google + "drive/v2/";
        GoogleDriveDefines.USERINFO_URL = google + "oauth2/v3/userinfo";
    }
}
