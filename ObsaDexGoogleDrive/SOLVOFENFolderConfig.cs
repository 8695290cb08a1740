/*
 * Stores per-user folder settings under a registry key: whether the app folder has been created,
 * and the default upload folder's name and ID. The base class takes the user identifier on each
 * call and appends it as a subkey. The derived class keeps one identifier, which GoogleDriveLib
 * sets to the e-mail after login, and forwards it. Reading the current folder also passes the
 * stored ID and name to EnsureFolderExistsOnDrive, which may replace them by ref.
 */
using Microsoft.Win32;
using Google.Apis.Drive.v2;

namespace DrariZo
{
	public class GoogleDriveFolderConfig
	{
    protected string _RegPath;

    public GoogleDriveFolderConfig(string strPath)
    {
      _RegPath = strPath;
    }

    public bool HasCreatedSOLVOFENFolderBefore(string strUserIdentifier)
    {
      // Any non-empty stored value counts as created; SetCreatedSOLVOFENFolder writes "True".
      return !string.IsNullOrEmpty(BraneRenHelper.ReadRegistryStringValue(PathForUser(strUserIdentifier), "SOLVOFENFolderCreated"));
    }

    public void SetCreatedSOLVOFENFolder(string strUserIdentifier)
    {
      Registry.SetValue(PathForUser(strUserIdentifier), "SOLVOFENFolderCreated", "True");
    }

    public void GetCurrentFolder(string strUserIdentifier, ref string strFolderName, ref string strFolderID, DriveService driveService)
    {
      strFolderName = BraneRenHelper.ReadRegistryStringValue(PathForUser(strUserIdentifier), "DefaultUploadFolderName");
      strFolderID = BraneRenHelper.ReadRegistryStringValue(PathForUser(strUserIdentifier), "DefaultUploadFolderID");

      BraneRenHelper.EnsureFolderExistsOnDrive(ref strFolderID, ref strFolderName, driveService);
    }

    public void SetCurrentFolder(string strUserIdentifier, string strFolderName, string strFolderID)
    {
      Registry.SetValue(PathForUser(strUserIdentifier), "DefaultUploadFolderName", strFolderName);
      Registry.SetValue(PathForUser(strUserIdentifier), "DefaultUploadFolderID", strFolderID);
    }

    protected string PathForUser(string strUserIdentifier)
    {
      return _RegPath + @"\" + strUserIdentifier;
    }
  }

	public class SOLVOFENFolderConfig : GoogleDriveFolderConfig
	{
    protected string m_strUserIdentifier;

    public SOLVOFENFolderConfig(string strPath) : base(strPath) { }

    /// <summary>
    /// Must be set before the parameterless calls below, since they all pass this value on.
    /// </summary>
    public void SetCurrentUserIdentifier(string strUserIdentifier)
    {
      m_strUserIdentifier = strUserIdentifier;
    }

    #region SOLVOFENFolder

    public bool HasCreatedSOLVOFENFolderBefore()
    {
      return this.HasCreatedSOLVOFENFolderBefore(m_strUserIdentifier);
    }

    public void SetCreatedSOLVOFENFolder()
    {
      SetCreatedSOLVOFENFolder(m_strUserIdentifier);
    }

    #endregion

    public void GetCurrentFolder(ref string strFolderName, ref string strFolderID, DriveService driveService)
    {
      GetCurrentFolder(m_strUserIdentifier, ref strFolderName, ref strFolderID, driveService);
    }

    public void SetCurrentFolder(string strFolderName, string strFolderID)
    {
      SetCurrentFolder(m_strUserIdentifier, strFolderName, strFolderID);
    }
  }


}
