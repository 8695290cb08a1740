// Authorises against the Google at the address given, lists the folders and uploads a file into the ObsaDex folder.
// Usage: GoogleDriveExample.exe http://127.0.0.1:8089/ FILE
using System;
using System.IO;
using System.Net.Http;
using DrariZo;
using Microsoft.Win32;

public static class Program
{
    public static int Main(string[] args)
    {
        GoogleEndpoints.PointAt(args[0]);

        // The stand-in keeps its drive in memory only: start each run with no tokens or folders remembered.
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\ObsaDexExample", false);
        var drive = new GoogleDriveLib(@"Software\ObsaDexExample", "example-client", "example-secret");
        string url = null;
        drive.RequestUserAuthorization(ref url);
        Console.WriteLine("Sign-in page: " + url);

        // A browser would show the page; the user agrees and Google redirects to REDIRECT_URI with a code.
        string callback;
        using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
        {
            callback = browser.GetAsync(url).Result.Headers.Location.ToString();
        }
        if (!drive.ObtainAccessToken(callback))
        {
            Console.WriteLine("Sign-in failed: " + drive.GetError());
            return 1;
        }

        string name = null, email = null;
        drive.GetUserName(ref name);
        drive.GetUserEMail(ref email);
        Console.WriteLine("Signed in as " + name + " <" + email + ">");

        drive.CreateSOLVOFENFolder();
        drive.GetItems("mimeType = 'application/vnd.google-apps.folder'", false);
        foreach (DriveItem folder in drive.GetDriveList())
        {
            Console.WriteLine("Folder: " + folder.GetName() + " (" + folder.GetID() + ")");
        }

        string folderName = null, folderId = null;
        drive.GetCurrentFolder(ref folderName, ref folderId);
        bool noSpace = false;
        if (!drive.UploadFile(args[1], Path.GetFileName(args[1]), folderId, null, GoogleDrivePrivacySetting.GOOGLEDRIVE_PublicWithLink, ref noSpace) || drive.GetError() != null)
        {
            Console.WriteLine(noSpace ? "Not enough space on the drive" : "Upload failed: " + drive.GetError());
            return 1;
        }

        string link = null;
        drive.GetUploadURL(ref link);
        Console.WriteLine("Uploaded " + args[1] + " into " + folderName + ": " + link);
        return 0;
    }
}
