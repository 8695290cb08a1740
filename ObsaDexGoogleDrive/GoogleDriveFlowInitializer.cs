using Google.Apis.Auth.OAuth2.Flows;

namespace DrariZo
{
  // The Google code flow's settings with the endpoints GoogleDriveDefines names (GoogleAuthorizationCodeFlow keeps access_type=offline).
  public class GoogleDriveFlowInitializer : GoogleAuthorizationCodeFlow.Initializer
  {
    /// <summary>
    /// The caller sets client secrets and scopes through the initializer's properties.
    /// </summary>
    public GoogleDriveFlowInitializer()
      : base(GoogleDriveDefines.AUTHORIZATION_URL, GoogleDriveDefines.TOKEN_URL, GoogleDriveDefines.REVOKE_URL)
    {
    }
  }
}
