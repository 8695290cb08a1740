/*
 * Keeps OAuth token fields for one registry key and moves them between memory and the registry.
 * Load reads the access token, issue time and refresh token, and Persist writes those same three.
 * Clear blanks every field and then persists, so the stored values become empty too; scope and
 * expiry live only in memory.
 */
using System;
using Microsoft.Win32;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using Google.Apis.Services;

namespace DrariZo
{
  class GoogleCredentials
  {
    private string _RegPath;
    public string _AccessToken;
    public DateTime? _AccessTokenExpirationUtc;
    public DateTime? _AccessTokenIssueDateUtc;
    public string _RefreshToken;
    public string _Scope;

    public GoogleCredentials(string strPath)
    {
      _RegPath = strPath;
    }

    public bool Load()
    {
      _AccessToken = BraneRenHelper.ReadRegistryStringValue(_RegPath, "AccessToken");
      string strAccessTokenIssue = BraneRenHelper.ReadRegistryStringValue(_RegPath, "AccessTokenIssue");
      // A missing or empty issue value leaves the date null rather than being parsed; otherwise
      // the text that Persist wrote with ToString is parsed back.
      _AccessTokenIssueDateUtc = string.IsNullOrEmpty(strAccessTokenIssue) ? null : (DateTime?)DateTime.Parse(strAccessTokenIssue);
      _RefreshToken = BraneRenHelper.ReadRegistryStringValue(_RegPath, "RefreshToken");

      // Only the access token decides success; a stored refresh token on its own still gives
      // false.
      return string.IsNullOrEmpty(_AccessToken) ? false : true;
    }

    public bool Persist()
    {
      Registry.SetValue(_RegPath, "AccessToken", _AccessToken);
			// A null issue date is written as an empty string, which Load maps back to null.
			Registry.SetValue(_RegPath, "AccessTokenIssue", _AccessTokenIssueDateUtc.HasValue ? _AccessTokenIssueDateUtc.ToString() : string.Empty);
			Registry.SetValue(_RegPath, "RefreshToken", _RefreshToken);

      return true;
    }

    public bool Clear()
    {
      _AccessToken = _RefreshToken = _Scope = string.Empty;
      _AccessTokenExpirationUtc = _AccessTokenIssueDateUtc = null;

      Persist();

      return true;
    }
  }
}
