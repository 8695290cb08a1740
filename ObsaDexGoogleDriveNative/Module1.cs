/*
 * Exposes a Google Drive client library to native callers as flat functions that take raw pointers
 * and return int status codes. GoogleDriveCreate allocates a 4-byte block with malloc, stores a
 * random int in it, and uses that int as the key of GlobalObjs._GCLibMap. Every later call reads
 * the int through the pointer to find its GoogleDriveLib, and GoogleDriveFree removes the entry
 * and frees the block. Item iterators use the same handle scheme with a separate map,
 * _GCIteratorMap, and are built from a library object's drive list. String results go out through
 * GoogleDriveTwoStepRequiredStringSave, together with the caller's buffer and size pointer.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

using DrariZo;

internal unsafe partial class Module1
{
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity, DllImport("msvcrt", EntryPoint = "free")]
    internal extern static void delete(void* p0);

    /// <summary>
    /// Bound to malloc in msvcrt. Each handle is a 4-byte block from here, so native code holds a
    /// plain pointer while the managed object lives in a dictionary.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity, DllImport("msvcrt", EntryPoint = "malloc")]
    internal extern static void* @new(ulong p0);

    /// <summary>
    /// Builds a GoogleDriveLib from three null-terminated UTF-16 strings and returns a new handle
    /// through ppHandle. It returns 0 once the object is registered; if the constructor throws, no
    /// block is allocated and nothing is registered.
    /// </summary>
    internal static int GoogleDriveCreate(void** ppHandle, char* pstrRegistry, char* pstrClientId, char* pstrClientSecret)
    {
        // new string(char*) copies characters up to the first null, so the caller may release its
        // buffers as soon as this call returns.
        string strRegistry = new string(pstrRegistry);
        string strClientId = new string(pstrClientId);
        string strClientSecret = new string(pstrClientSecret);

        GoogleDriveLib tempGDObj = new GoogleDriveLib(strRegistry, strClientId, strClientSecret);

        // The block holds only the ID. The dictionary entry, not the native pointer, keeps the
        // managed object reachable.
        int* tempPtr = (int *)@new(4);
        Random tempRand = new Random();
        int tempID;

        // Find a random number not already in use
        do
        {
            // Random.Next returns a non-negative int. The loop redraws while the value is already
            // a key, so if 12345 is taken, another number is tried. Each draw is written into the
            // block, so the block ends up holding the accepted ID.
            tempID = tempRand.Next();
            *tempPtr = tempID;

        } while (GlobalObjs._GCLibMap.ContainsKey(tempID));

        *ppHandle = tempPtr;

        // The key is read back from the block, so the map entry and the handle the caller received
        // always carry the same ID.
        GlobalObjs._GCLibMap[*tempPtr] = tempGDObj;

        return 0;
    }

    /// <summary>
    /// Releases a handle from GoogleDriveCreate. The ID is read through the pointer and removed
    /// from the map before the block is freed, because the key lives inside the block. After this
    /// call the caller's pointer must not be passed to any other function.
    /// </summary>
    internal static int GoogleDriveFree(void** ppHandle)
    {
        int* tempPtr = (int *)*ppHandle;

        GlobalObjs._GCLibMap.Remove(*tempPtr);

        delete(tempPtr);

        return 0;
    }



    /// <summary>
    /// Each handle function starts the same way: ContainsKey and then the indexer resolve the ID,
    /// and an unknown ID yields -1. That is the same value a failed operation returns, so the
    /// result alone cannot tell the two cases apart. Here only the success flag reaches the caller;
    /// the URL filled by ref is not passed out.
    /// </summary>
    internal static int GoogleDriveRequestUserAuthorization(void * pHandle)
    {
        GoogleDriveLib tempGDObj;
        string tempURL = String.Empty;

        if(GlobalObjs._GCLibMap.ContainsKey(*(int *)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }


        // Status convention used throughout: nResult starts at 0 and becomes ~0 on failure. ~0
        // flips all 32 bits and gives -1, so success is 0 and failure is -1.
        int nResult = 0;

        if (!tempGDObj.RequestUserAuthorization(ref tempURL))
        {
            nResult = ~nResult;
        }

        return nResult;
    }


    /// <summary>
    /// Returns 0 when the library reports the user as authenticated, and -1 when it does not or
    /// when the handle is unknown.
    /// </summary>
    internal static int GoogleDriveIsAuthenticated(void * pHandle)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }


        int nResult = 0;

        if (!tempGDObj.IsAuthenticated())
        {
            nResult = ~nResult;
        }

        return nResult;
    }


    /// <summary>
    /// Passes out the Message of the library's last error, or an empty string when GetError returns
    /// null. It returns 0 whenever the handle resolves, whether or not an error is stored.
    /// </summary>
    internal static int GoogleDriveGetErrorMessage(void * pHandle, char * pstrMessage, int* nSizeOfMessage)
    {
        string tempError = String.Empty;

        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }


        // GetError is called twice; the first call guards the second against reading Message from
        // null.
        tempError = tempGDObj.GetError() == null ? String.Empty : tempGDObj.GetError().Message;

        GoogleDriveTwoStepRequiredStringSave(ref tempError, pstrMessage, nSizeOfMessage);

        return 0;
    }

    /// <summary>
    /// The URL goes to the save helper even when GetUserAuthorizationURL returns false, so the
    /// buffer is written in both cases. The status comes from the library's bool afterwards.
    /// </summary>
    internal static int GoogleDriveGetUserAuthorizationURL(void * pHandle, char * pstrURL, int* nSizeOfURL)
    {
        bool bResult = false;

        string tempUrl = String.Empty;

        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        bResult = tempGDObj.GetUserAuthorizationURL(ref tempUrl);

        GoogleDriveTwoStepRequiredStringSave(ref tempUrl, pstrURL, nSizeOfURL);

        int nResult = 0;

        if (!bResult)
        {
            nResult = ~nResult;
        }

        return nResult;

    }

    /// <summary>
    /// Same shape as the URL query: the name is saved to the caller's buffer first, then false from
    /// GetUserName maps to -1.
    /// </summary>
    internal static int GoogleDriveGetUserName(void * pHandle, char * pstrUserName, int* nSizeOfUserName)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        bool bResult = false;

        string tempName = String.Empty;

        bResult = tempGDObj.GetUserName(ref tempName);

        GoogleDriveTwoStepRequiredStringSave(ref tempName, pstrUserName, nSizeOfUserName);

        int nResult = 0;

        if (!bResult)
        {
            nResult = ~nResult;
        }

        return nResult;

    }

    /// <summary>
    /// The e-mail text is saved whether or not GetUserEMail succeeded, and its bool becomes 0 or
    /// -1.
    /// </summary>
    internal static int GoogleDriveGetUserEMail(void * pHandle, char * pstrUserEMail, int * nSizeOfUserEMail)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        bool bResult = false;

        string tempEMail = String.Empty;

        bResult = tempGDObj.GetUserEMail(ref tempEMail);

        GoogleDriveTwoStepRequiredStringSave(ref tempEMail, pstrUserEMail, nSizeOfUserEMail);

        int nResult = 0;

        if (!bResult)
        {
            nResult = ~nResult;
        }

        return nResult;

    }


    /// <summary>
    /// The value passed out comes from GetUploadURL; success gives 0 and failure gives -1.
    /// </summary>
    internal static int GoogleDriveGetURL(void * pHandle, char * pstrURL, int * nSizeOfURL)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        bool bResult = false;

        string tempUrl = String.Empty;

        bResult = tempGDObj.GetUploadURL(ref tempUrl);

        GoogleDriveTwoStepRequiredStringSave(ref tempUrl, pstrURL, nSizeOfURL);

        int nResult = 0;

        if (!bResult)
        {
            nResult = ~nResult;
        }

        return nResult;
    }


    /// <summary>
    /// Needs no handle: it checks the text against GoogleDriveLib.StartsWithCallbackURL and returns
    /// 0 on a match and -1 otherwise.
    /// </summary>
    internal static int GoogleDriveIsCallbackURL(char * pstrURL)
    {
        string strURL = new string(pstrURL);

        int nResult = 0;

        if (!GoogleDriveLib.StartsWithCallbackURL(strURL))
        {
            nResult = ~nResult;
        }

        return nResult;
    }


    /// <summary>
    /// Calls ClearAccessToken on the resolved object and maps its bool to 0 or -1.
    /// </summary>
    internal static int GoogleDriveClearAccessToken(void * pHandle)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        int nResult = 0;

        if (!tempGDObj.ClearAccessToken())
        {
            nResult = ~nResult;
        }

        return nResult;
    }


    /// <summary>
    /// Calls LoadAccessToken on the resolved object and maps its bool to 0 or -1.
    /// </summary>
    internal static int GoogleDriveLoadAccessToken(void * pHandle)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        int nResult = 0;

        if (!tempGDObj.LoadAccessToken())
        {
            nResult = ~nResult;
        }

        return nResult;
    }


    /// <summary>
    /// Takes a managed string so managed callers can skip the pointer conversion.
    /// GoogleDriveObtainAccessToken converts its char* and delegates here, so both entry points
    /// share one lookup and one status mapping.
    /// </summary>
    internal static int GoogleDriveCLIObtainAccessToken(void * pHandle, string strURL)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        int nResult = 0;

        if (!tempGDObj.ObtainAccessToken(strURL))
        {
            nResult = ~nResult;
        }

        return nResult;
    }


    internal static int GoogleDriveObtainAccessToken(void * pHandle, char * pstrURL)
    {
        string strURL = new string(pstrURL);
        return GoogleDriveCLIObtainAccessToken(pHandle, strURL);
    }


    /// <summary>
    /// Uploads the file at pstrPath with the given title into an optional folder, reporting
    /// progress through the native callback. Results: 0 for success, -1 when no space is available
    /// or on a general error, and -2 for an HTTP or null-reference error.
    /// </summary>
    internal static int GoogleDriveUploadFile(void * pHandle, char * pstrPath, char * pstrTitle, char * pstrFolderID, IGoogleDriveProgress * pProgress, int nPrivacy)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        int nResult;

        string tempPath = new string(pstrPath);
        string tempTitle = new string(pstrTitle);
        string tempFolder = String.Empty;
        // The folder ID is optional; a null pointer becomes an empty string before the upload.
        if(pstrFolderID != null)
            tempFolder = new string(pstrFolderID);
        bool bNoSpaceAvailable = false;

        // Wraps the native progress interface pointer so the library can report through its
        // managed IProgress type.
        IProgress tempProgress = new IGoogleDriveProgressAdapter(pProgress);

        // nPrivacy is cast directly to GoogleDrivePrivacySetting, so the native value must follow
        // that enum's numbering.
        tempGDObj.UploadFile(tempPath, tempTitle, tempFolder, tempProgress, (GoogleDrivePrivacySetting)nPrivacy, ref bNoSpaceAvailable);

        // The no-space flag sets the first result, but any stored error overrides it. For example,
        // a true flag with no error gives -1, while an HttpRequestException gives -2 whatever the
        // flag is.
        nResult = bNoSpaceAvailable ? -1 : 0;

        if (tempGDObj.GetError() != null)
        {
            if (tempGDObj.GetError() is HttpRequestException)
            {
                nResult = -2;
            }
            else if (tempGDObj.GetError() is NullReferenceException)
            {
                nResult = -2;
            }
            else
            {
                nResult = -1;
            }
        }

        return nResult;
    }

    /// <summary>
    /// Downloads from pstrURL to pstrPath and passes lFileSize through to the library. Results: 0
    /// for success, -1 when cancelled, -4 when disk space runs out, and -2 for any other failure.
    /// </summary>
    internal static int GoogleDriveDownloadFile(void * pHandle, char * pstrURL, int lFileSize, char * pstrPath, IGoogleDriveProgress * pProgress)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        string tempUrl = new string(pstrURL);
        string tempPath = new string(pstrPath);
        bool bCancelled = false;
        bool bOutOfDiskSpace = false;

        IProgress tempProgress = new IGoogleDriveProgressAdapter(pProgress);

        if (tempGDObj.DownloadFile(tempUrl, tempPath, lFileSize, tempProgress, ref bCancelled, ref bOutOfDiskSpace))
        {
            return 0;
        }
        else if (bCancelled)
        {
            return -1;
        }
        else if (bOutOfDiskSpace)
        {
            return -4;
        }

        return -2;
    }


    /// <summary>
    /// Downloads the thumbnail to pstrPath and maps the library's bool to 0 or -1.
    /// </summary>
    internal static int GoogleDriveDownloadThumb(void * pHandle, char * pstrPath)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        string tempPath = new string(pstrPath);

        int nResult = 0;

        if (!tempGDObj.DownloadThumb(tempPath))
        {
            nResult = ~nResult;
        }

        return nResult;
    }

    /// <summary>
    /// Runs GetItems with a fixed Drive query that matches only the folder MIME type, and passes
    /// false for the filter flag.
    /// </summary>
    internal static int GoogleDriveRetrieveAllFolders(void * pHandle)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        int nResult = 0;

        if (!tempGDObj.GetItems("mimeType = 'application/vnd.google-apps.folder'", false))
        {
            nResult = ~nResult;
        }

        return nResult;
    }


    /// <summary>
    /// Passes out the current folder's name and ID through two buffer and size pairs. It returns 0
    /// whenever the handle resolves, whatever GetCurrentFolder produced.
    /// </summary>
    internal static int GoogleDriveGetCurrentFolder(void * pHandle, char * pstrFolderName, int * nSizeOfFolderName, char * pstrFolderID, int * nSizeOfFolderID)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        string tempFolderName = String.Empty;

        string tempFolderID = String.Empty;

        tempGDObj.GetCurrentFolder(ref tempFolderName, ref tempFolderID);

        GoogleDriveTwoStepRequiredStringSave(ref tempFolderName, pstrFolderName, nSizeOfFolderName);
        GoogleDriveTwoStepRequiredStringSave(ref tempFolderID, pstrFolderID, nSizeOfFolderID);

        return 0;
    }



    /// <summary>
    /// Both pointers are converted before the call, so the native caller must supply a folder name
    /// and an ID string.
    /// </summary>
    internal static int GoogleDriveSetCurrentFolder(void * pHandle, char * pstrFolderName, char * pstrFolderID)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        string tempFolderName = new string(pstrFolderName);
        string tempFolderID = new string(pstrFolderID);

        int nResult = 0;

        if (!tempGDObj.SetCurrentFolder(tempFolderName, tempFolderID))
        {
            nResult = ~nResult;
        }

        return nResult;
    }


    /// <summary>
    /// Calls CreateSOLVOFENFolder and maps its bool to 0 or -1.
    /// </summary>
    internal static int GoogleDriveCreateSOLVOFENFolder(void * pHandle)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        int nResult = 0;

        if (!tempGDObj.CreateSOLVOFENFolder())
        {
            nResult = ~nResult;
        }

        return nResult;
    }

    /// <summary>
    /// The query text reaches GetItems unchanged. The MarshalAs U1 attribute makes the flag a
    /// one-byte boolean on the native side.
    /// </summary>
    internal static int GoogleDriveRetrieveItems(void * pHandle, char * pstrQuery, [MarshalAs(UnmanagedType.U1)] bool filterInvalidFiles)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }

        string tempQuery = new string(pstrQuery);

        int nResult = 0;

        if (!tempGDObj.GetItems(tempQuery, filterInvalidFiles))
        {
            nResult = ~nResult;
        }

        return nResult;
    }


    /// <summary>
    /// pHandle is a library handle, and ppHandle receives a new iterator handle built from the list
    /// that GetDriveList returns at this moment. Iterator IDs are drawn against _GCIteratorMap
    /// only, so one number may key both maps without conflict.
    /// </summary>
    internal static int GoogleDriveItemIteratorCreate(void * pHandle, void** ppHandle)
    {
        GoogleDriveLib tempGDObj;

        if (GlobalObjs._GCLibMap.ContainsKey(*(int*)pHandle))
        {
            tempGDObj = GlobalObjs._GCLibMap[*(int*)pHandle];
        }
        else
        {
            tempGDObj = null;
        }

        if (tempGDObj == null)
        {
            return -1;
        }


        // The list is passed by ref into DriveItemIterator.
        IList<DriveItem> tempDriveList = tempGDObj.GetDriveList();
        int tempID;
        int* tempPtr = (int *)@new(4);
        Random tempRand = new Random();

        DriveItemIterator tempDriveItem = new DriveItemIterator(ref tempDriveList);


        // Find a random number not already in use
        do
        {
            // Same redraw loop as GoogleDriveCreate, but collisions are checked only against
            // existing iterator IDs.
            tempID = tempRand.Next();
            *tempPtr = tempID;

        } while (GlobalObjs._GCIteratorMap.ContainsKey(tempID));

        *ppHandle = tempPtr;

        GlobalObjs._GCIteratorMap[*tempPtr] = tempDriveItem;

        return 0;
    }

    /// <summary>
    /// Mirrors GoogleDriveFree for iterators: the ID is removed from _GCIteratorMap while the block
    /// is still valid, then the block is freed.
    /// </summary>
    internal static int GoogleDriveItemIteratorFree(void** ppHandle)
    {
        int* tempPtr = (int *)*ppHandle;

        GlobalObjs._GCIteratorMap.Remove(*tempPtr);

        delete(tempPtr);

        return 0;
    }

    /// <summary>
    /// Returns 0 when Begin succeeds. It returns -1 when Begin returns false or when the handle is
    /// unknown.
    /// </summary>
    internal static int GoogleDriveItemIteratorBegin(void * pHandle)
    {
        DriveItemIterator tempDriveItem;

        if (GlobalObjs._GCIteratorMap.ContainsKey(*(int*)pHandle))
        {
            tempDriveItem = GlobalObjs._GCIteratorMap[*(int*)pHandle];
        }
        else
        {
            tempDriveItem = null;
        }

        if (tempDriveItem == null)
        {
            return -1;
        }


        int nResult = 0;

        if (!tempDriveItem.Begin())
        {
            nResult = ~nResult;
        }

        return nResult;
    }


    /// <summary>
    /// Returns 0 while MoveNext returns true, and -1 when it returns false or the handle is
    /// unknown, so a loop can stop on any nonzero value.
    /// </summary>
    internal static int GoogleDriveItemIteratorNext(void * pHandle)
    {
        DriveItemIterator tempDriveItem;

        if (GlobalObjs._GCIteratorMap.ContainsKey(*(int*)pHandle))
        {
            tempDriveItem = GlobalObjs._GCIteratorMap[*(int*)pHandle];
        }
        else
        {
            tempDriveItem = null;
        }

        if (tempDriveItem == null)
        {
            return -1;
        }

        int nResult = 0;

        if (!tempDriveItem.MoveNext())
        {
            nResult = ~nResult;
        }

        return nResult;
    }


    internal static int GoogleDriveItemIteratorName(void * pHandle, char * pstrName, int * nSizeOfName)
    {
        DriveItemIterator tempDriveItem;
        string tempValue = null;

        if (GlobalObjs._GCIteratorMap.ContainsKey(*(int*)pHandle))
        {
            tempDriveItem = GlobalObjs._GCIteratorMap[*(int*)pHandle];
        }
        else
        {
            tempDriveItem = null;
        }

        if (tempDriveItem == null)
        {
            return -1;
        }

        // Each accessor reads from GetCurrent, so the values come from whichever item the
        // iterator's Begin and MoveNext calls have selected.
        tempValue = tempDriveItem.GetCurrent().GetName();

        GoogleDriveTwoStepRequiredStringSave(ref tempValue, pstrName, nSizeOfName);

        return 0;
    }


    internal static int GoogleDriveItemIteratorID(void * pHandle, char * pstrID, int * nSizeOfID)
    {
        DriveItemIterator tempDriveItem;
        string tempValue = null;

        if (GlobalObjs._GCIteratorMap.ContainsKey(*(int*)pHandle))
        {
            tempDriveItem = GlobalObjs._GCIteratorMap[*(int*)pHandle];
        }
        else
        {
            tempDriveItem = null;
        }

        if (tempDriveItem == null)
        {
            return -1;
        }

        // The current item's ID goes out through the same save helper as the name.
        tempValue = tempDriveItem.GetCurrent().GetID();

        GoogleDriveTwoStepRequiredStringSave(ref tempValue, pstrID, nSizeOfID);

        return 0;
    }


    internal static int GoogleDriveItemIteratorExt(void * pHandle, char * pstrExt, int * nSizeOfExt)
    {
        DriveItemIterator tempDriveItem;
        string tempValue = null;

        if (GlobalObjs._GCIteratorMap.ContainsKey(*(int*)pHandle))
        {
            tempDriveItem = GlobalObjs._GCIteratorMap[*(int*)pHandle];
        }
        else
        {
            tempDriveItem = null;
        }

        if (tempDriveItem == null)
        {
            return -1;
        }

        // The extension string from GetExtension goes out through the caller's buffer and size
        // pointer.
        tempValue = tempDriveItem.GetCurrent().GetExtension();

        GoogleDriveTwoStepRequiredStringSave(ref tempValue, pstrExt, nSizeOfExt);

        return 0;
    }


    internal static int GoogleDriveItemIteratorURL(void * pHandle, char * pstrURL, int * nSizeOfURL)
    {
        DriveItemIterator tempDriveItem;
        string tempValue = null;

        if (GlobalObjs._GCIteratorMap.ContainsKey(*(int*)pHandle))
        {
            tempDriveItem = GlobalObjs._GCIteratorMap[*(int*)pHandle];
        }
        else
        {
            tempDriveItem = null;
        }

        if (tempDriveItem == null)
        {
            return -1;
        }

        // The current item's URL is saved to the caller's buffer; the function returns 0 once the
        // iterator resolves.
        tempValue = tempDriveItem.GetCurrent().GetURL();

        GoogleDriveTwoStepRequiredStringSave(ref tempValue, pstrURL, nSizeOfURL);

        return 0;
    }


    /// <summary>
    /// Writes 1 or 0 into each of the two caller ints, one for folder and one for shared-with-me,
    /// instead of returning them as status.
    /// </summary>
    internal static int GoogleDriveItemIteratorIsFolder(void * pHandle, int * nFolder, int * nSharedWithMe)
    {
        DriveItemIterator tempDriveItem;

        if (GlobalObjs._GCIteratorMap.ContainsKey(*(int*)pHandle))
        {
            tempDriveItem = GlobalObjs._GCIteratorMap[*(int*)pHandle];
        }
        else
        {
            tempDriveItem = null;
        }

        if (tempDriveItem == null)
        {
            return -1;
        }

        *nFolder = tempDriveItem.GetCurrent().GetIsFolder() ? 1 : 0;

        *nSharedWithMe = tempDriveItem.GetCurrent().GetIsSharedWithMe() ? 1 : 0;

        return 0;
    }


    internal static int GoogleDriveItemIteratorSize(void * pHandle, char * pstrSize, int * nSizeOfSize)
    {
        DriveItemIterator tempDriveItem;
        string tempValue = null;

        if (GlobalObjs._GCIteratorMap.ContainsKey(*(int*)pHandle))
        {
            tempDriveItem = GlobalObjs._GCIteratorMap[*(int*)pHandle];
        }
        else
        {
            tempDriveItem = null;
        }

        if (tempDriveItem == null)
        {
            return -1;
        }

        // The size is cast to int and then formatted as decimal text, so a size of 2048 is passed
        // out as "2048".
        tempValue = ((int)tempDriveItem.GetCurrent().GetSize()).ToString();

        GoogleDriveTwoStepRequiredStringSave(ref tempValue, pstrSize, nSizeOfSize);

        return 0;
    }
}
