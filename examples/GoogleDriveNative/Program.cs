// Does the native editor's part with the C API (Module1): create a handle, authorise, list the folders through
// the item iterator, free. Usage: GoogleDriveNativeExample.exe http://127.0.0.1:8089/
using System;
using System.Net.Http;
using Microsoft.Win32;

public static unsafe class Program
{
    public static int Main(string[] args)
    {
        // Needs the server URL as the first argument.
        GoogleEndpoints.PointAt(args[0]);
        // The stand-in keeps its drive in memory only: start each run with no tokens or folders remembered.
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\ObsaDexNativeExample", false);

        // The handles, kept where a native host keeps them.
        void** handles = stackalloc void*[2];
        // fixed pins the strings and yields null-terminated UTF-16 pointers that are valid only
        // inside this block.
        fixed (char* root = @"Software\ObsaDexNativeExample", id = "example-client", secret = "example-secret")
        {
            // Writes the new handle into handles[0].
            Module1.GoogleDriveCreate(handles, root, id, secret);
        }
        void* handle = handles[0];

        Module1.GoogleDriveRequestUserAuthorization(handle);
        string url = Get((b, s) => Module1.GoogleDriveGetUserAuthorizationURL(handle, b, s));
        Console.WriteLine("Sign-in page: " + url);
        string callback;
        using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
        {
            // Redirects are not followed, so the Location header, the callback URL, can be handed
            // to the module. .Result blocks until the response arrives.
            callback = browser.GetAsync(url).Result.Headers.Location.ToString();
        }
        int result;
        fixed (char* pCallback = callback)
        {
            // The token is requested only when the URL is recognised as a callback, which is
            // signalled by 0. Otherwise result is -1.
            result = Module1.GoogleDriveIsCallbackURL(pCallback) == 0 ? Module1.GoogleDriveObtainAccessToken(handle, pCallback) : -1;
        }
        if (result != 0)
        {
            Console.WriteLine("Sign-in failed: " + Get((b, s) => Module1.GoogleDriveGetErrorMessage(handle, b, s)));
            Module1.GoogleDriveFree(handles);
            return 1;
        }
        Console.WriteLine("Signed in as " + Get((b, s) => Module1.GoogleDriveGetUserName(handle, b, s)) + " <" + Get((b, s) => Module1.GoogleDriveGetUserEMail(handle, b, s)) + ">");

        Module1.GoogleDriveCreateSOLVOFENFolder(handle);
        Module1.GoogleDriveRetrieveAllFolders(handle);
        // Writes the iterator handle into handles[1].
        Module1.GoogleDriveItemIteratorCreate(handle, handles + 1);
        void* iterator = handles[1];
        // 0 means an item is current. Any other value ends the loop, including for an empty list.
        for (int more = Module1.GoogleDriveItemIteratorBegin(iterator); more == 0; more = Module1.GoogleDriveItemIteratorNext(iterator))
        {
            Console.WriteLine("Folder: " + Get((b, s) => Module1.GoogleDriveItemIteratorName(iterator, b, s)) + " (" + Get((b, s) => Module1.GoogleDriveItemIteratorID(iterator, b, s)) + ")");
        }
        // The iterator is freed before the drive handle it came from.
        Module1.GoogleDriveItemIteratorFree(handles + 1);
        Module1.GoogleDriveFree(handles);
        return 0;
    }

    /// <summary>
    /// Fills the buffer and sets *size. With a null buffer, only *size is set.
    /// </summary>
    private delegate int Call(char* buffer, int* size);

    // The native host's side of a string handed back in two steps: ask for the size, then hand a buffer that large.
    private static string Get(Call call)
    {
        int size = 0;
        call(null, &size);
        // size counts chars and must include the terminator, because new string(char*) reads up to
        // the first null char.
        char* buffer = stackalloc char[size];
        call(buffer, &size);
        return new string(buffer);
    }
}
