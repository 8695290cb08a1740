/*
 * Holds one Drive file or folder as read-only values fixed at construction and exposed through
 * getter methods, and hands out an iterator over a list of such items. GoogleDriveLib.GetItems
 * builds these from Drive list results and passes -1 as the size when Drive reports none.
 */
using Google.Apis.Drive.v2;
using System;
using System.Collections.Generic;

namespace DrariZo
{
  public class DriveItem
  {
    string _strName;
    string _ID;
    string _strExtension;
    string _strURL;
    bool _Folder;
    bool _IsSharedWithMe;
    long _FileSize;
    DateTime _LastModifiedDate;

    /// <summary>
    /// A null or empty extension or URL is stored as string.Empty, so those two getters never
    /// return null; name and ID are stored as given.
    /// </summary>
    public DriveItem(string strName, string strID, string strExt, string strURL, bool bFolder, bool bIsSharedWithMe, long lFileSize, DateTime dtLastModifiedDate)
		{
			_strName			    = strName;
			_ID				        = strID;
			_strExtension	   = string.IsNullOrEmpty(strExt) ? string.Empty : strExt;
			_strURL			     = string.IsNullOrEmpty(strURL) ? string.Empty : strURL;
			_Folder			     = bFolder;
			_IsSharedWithMe	= bIsSharedWithMe;
			_FileSize		     = lFileSize;
			_LastModifiedDate	= dtLastModifiedDate;
		}

    public string GetName()
    {
      return _strName;
    }

    public string GetID()
    {
      return _ID;
    }

    public string GetExtension()
    {
      return _strExtension;
    }

    public string GetURL()
    {
      return _strURL;
    }

    public bool GetIsFolder()
    {
      return _Folder;
    }

    public bool GetIsSharedWithMe()
    {
      return _IsSharedWithMe;
    }

    public long GetSize()
    {
      return _FileSize;
    }

    public DateTime GetLastModifiedDate()
    {
      return _LastModifiedDate;
    }

    public static DriveItemIterator GetIterator(ref IList<DriveItem> listItems)
    {
      return new DriveItemIterator(ref listItems);
    }
  }
}
