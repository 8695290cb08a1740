/*
 * Tests GoogleDriveLib's drive operations against the local server: account details, filtered and
 * paged listing, uploads with privacy permissions and a quota check, downloads with progress and
 * cancel, and the app folder together with the per-user current folder. Each test signs in through
 * GoogleHost.SignIn and seeds files with host.Add. It then compares what the library reports with
 * the server's own Files, Contents and Permissions dictionaries.
 */
using System;
using System.IO;
using System.Linq;
using DrariZo;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObsaDex.Tests.GoogleDrive
{
    [Collection("GoogleDrive")]
    public class DriveTests
    {
        private const string Folder = "application/vnd.google-apps.folder";
        private const string Ada = "ada@analytical.example";

        [Fact]
        public void UserNameAndEMailComeFromTheAccount()
        {
            using (var host = new GoogleHost())
            {
                host.SignIn("Ada Lovelace", Ada);
                GoogleDriveLib lib = host.NewLib();
                Assert.True(lib.LoadAccessToken());
                string name = null, email = null;
                Assert.True(lib.GetUserName(ref name));
                Assert.True(lib.GetUserEMail(ref email));
                Assert.Equal("Ada Lovelace", name);
                Assert.Equal(Ada, email);
            }
        }

        [Fact]
        public void ListingKeepsMediaUsesExportLinksReadsEveryPageAndMarksSharedFolders()
        {
            using (var host = new GoogleHost())
            {
                host.SignIn("Bob", "bob@example.com");
                // SignIn sets the server's current user before the token exchange, so the first
                // sign-in only creates the second account, and lib holds the token of the first
                // account.
                GoogleDriveLib lib = host.SignIn("Ada Lovelace", Ada);
                string clips = host.Add(Ada, "Clips", Folder);
                host.Add(Ada, "intro.mp4", "video/mp4", clips, new byte[] { 1, 2, 3 });
                host.Add(Ada, "notes.txt", "text/plain", clips, new byte[] { 4 });
                string drawing = host.Add(Ada, "Diagram", "application/vnd.google-apps.drawing", clips);
                host.Add(Ada, "Takes", Folder, clips);
                string shared = host.Add("bob@example.com", "From Bob", Folder);
                // This reader permission is what makes the second account's folder shared with the
                // signed-in user; "Bob only" has no such entry, so it must not show up in the
                // folder listing.
                host.Server.Permissions[shared].Add(new JObject { ["type"] = "user", ["role"] = "reader", ["value"] = Ada, ["name"] = "Ada Lovelace", ["sharedDate"] = DateTime.UtcNow });
                host.Add("bob@example.com", "Bob only", Folder);
                // With one item per page, the expected lists come out right only if the library
                // reads every page.
                host.Server.PageSize = 1;

                // With filtering on, notes.txt (text/plain) is dropped, while the video, the
                // exportable drawing and the subfolder are kept.
                Assert.True(lib.GetItems("'" + clips + "' in parents", true), "" + lib.GetError());
                var items = lib.GetDriveList().ToDictionary(i => i.GetName());
                Assert.Equal(new[] { "intro.mp4", "Diagram", "Takes" }, items.Keys);
                Assert.Equal("mp4", items["intro.mp4"].GetExtension());
                // An ordinary file's URL is the server's downloadUrl, and its size is the 3 bytes
                // of content.
                Assert.Equal(host.Server.Files.Values.First(f => (string)f["title"] == "intro.mp4")["downloadUrl"], items["intro.mp4"].GetURL());
                Assert.Equal(3, items["intro.mp4"].GetSize());
                // A drawing has no downloadable content, so the library reports its image/png
                // export link with a "png" extension.
                Assert.Equal("png", items["Diagram"].GetExtension());
                Assert.Equal(host.Server.Files[drawing]["exportLinks"]["image/png"], items["Diagram"].GetURL());
                Assert.True(items["Takes"].GetIsFolder() && !items["intro.mp4"].GetIsFolder());

                // With filtering off, all four children of Clips are listed, notes.txt included.
                Assert.True(lib.GetItems("'" + clips + "' in parents", false));
                Assert.Equal(4, lib.GetDriveList().Count);

                // A drive-wide folder query returns the user's own two folders and the shared one,
                // in server order.
                Assert.True(lib.GetItems("mimeType = '" + Folder + "'", false));
                var folders = lib.GetDriveList().ToDictionary(i => i.GetName());
                Assert.Equal(new[] { "Clips", "Takes", "From Bob" }, folders.Keys);
                Assert.True(folders["From Bob"].GetIsSharedWithMe());
                Assert.False(folders["Clips"].GetIsSharedWithMe());
            }
        }

        [Fact]
        public void UploadGoesIntoTheFolderWithThePermissionOfEachPrivacySetting()
        {
            using (var host = new GoogleHost())
            {
                GoogleDriveLib lib = host.SignIn("Ada Lovelace", Ada);
                string folder = host.Add(Ada, "Uploads", Folder);
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp4");
                // 300 KiB of cycling byte values, so the content comparison checks real data.
                File.WriteAllBytes(path, Enumerable.Range(0, 300 * 1024).Select(i => (byte)i).ToArray());
                try
                {
                    // One upload is made for each privacy value, all into the same folder.
                    foreach (GoogleDrivePrivacySetting privacy in Enum.GetValues(typeof(GoogleDrivePrivacySetting)))
                    {
                        var progress = new ProgressLog();
                        bool noSpace = false;
                        Assert.True(lib.UploadFile(path, "clip " + privacy, folder, progress, privacy, ref noSpace), "" + lib.GetError());
                        Assert.Null(lib.GetError());
                        // The uploaded file is taken to be the last one in the server's Files
                        // dictionary.
                        JObject file = host.Server.Files.Values.Last();
                        Assert.Equal("clip " + privacy, (string)file["title"]);
                        Assert.Equal("video/mp4", (string)file["mimeType"]);
                        Assert.Equal(folder, (string)file["parents"][0]["id"]);
                        Assert.Equal(File.ReadAllBytes(path), host.Server.Contents[(string)file["id"]]);
                        Assert.Equal(100, progress.Values.Last());
                        string url = null;
                        lib.GetUploadURL(ref url);
                        Assert.Equal((string)file["alternateLink"], url);

                        // The first permission entry is skipped; only the entries added after it
                        // are compared.
                        var added = host.Server.Permissions[(string)file["id"]].Skip(1).Select(p => p["type"] + " " + p["role"] + " " + p["value"] + " " + p["withLink"]);
                        // For example, Domain privacy expects a domain reader entry for the domain
                        // part of the address, "analytical.example"; values up to PublicWithLink
                        // expect an anyone reader with a link; all other values expect no added
                        // entry.
                        string expected = privacy == GoogleDrivePrivacySetting.GOOGLEDRIVE_Domain ? "domain reader analytical.example True"
                            : privacy <= GoogleDrivePrivacySetting.GOOGLEDRIVE_PublicWithLink ? "anyone reader me True" : null;
                        Assert.Equal(expected == null ? new string[0] : new[] { expected }, added);
                    }

                    int count = host.Server.Files.Count;
                    // 5 × 307,200 + 100 = 1,536,100 bytes, which leaves 100 bytes free when five
                    // 300 KiB files are stored, too little for another one.
                    host.Server.QuotaBytesTotal = 5 * 300 * 1024 + 100;
                    bool full = false;
                    // A refused upload must set the out flag and add no file; a null progress is
                    // accepted.
                    Assert.False(lib.UploadFile(path, "one too many", folder, null, GoogleDrivePrivacySetting.GOOGLEDRIVE_Private, ref full));
                    Assert.True(full);
                    Assert.Equal(count, host.Server.Files.Count);
                }
                finally
                {
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void UploadTheServerRefusesIsReportedAsFailed()
        {
            using (var host = new GoogleHost())
            {
                GoogleDriveLib lib = host.SignIn("Ada Lovelace", Ada);
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp4");
                File.WriteAllBytes(path, new byte[1000]);
                try
                {
                    // The drive fills up from elsewhere once the space was checked: the server refuses the upload.
                    var progress = new ProgressLog { OnProgress = p => host.Server.QuotaBytesTotal = 0 };
                    bool noSpace = false;
                    Assert.False(lib.UploadFile(path, "late.mp4", null, progress, GoogleDrivePrivacySetting.GOOGLEDRIVE_Private, ref noSpace));
                    // The server's quota error text must reach GetError, and no file may remain.
                    Assert.Contains("storage quota", lib.GetError().Message);
                    Assert.Empty(host.Server.Files);
                }
                finally
                {
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void DownloadReportsProgressAndStopsWhenTheProgressCancels()
        {
            using (var host = new GoogleHost())
            {
                GoogleDriveLib lib = host.SignIn("Ada Lovelace", Ada);
                // At 21 MiB, the download is large enough that the test expects more than one
                // progress report.
                byte[] content = Enumerable.Range(0, 21 * 1024 * 1024).Select(i => (byte)(i * 7)).ToArray();
                string id = host.Add(Ada, "long.mp4", "video/mp4", null, content);
                string url = (string)host.Server.Files[id]["downloadUrl"];
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp4");

                var progress = new ProgressLog();
                // canceled starts out true, so the later assertion shows that a finished download
                // resets it.
                bool canceled = true, outOfSpace = false;
                Assert.True(lib.DownloadFile(url, path, content.Length, progress, ref canceled, ref outOfSpace), "" + lib.GetError());
                Assert.False(canceled);
                Assert.True(content.SequenceEqual(File.ReadAllBytes(path)));
                Assert.True(progress.Values.Count > 1 && progress.Values.Last() == 100, string.Join(",", progress.Values));

                // CancelAt 1 makes GetCanceled true once any report reaches 1 percent, so the
                // download stops early, returns false, sets canceled and removes the partly
                // written file.
                var stopper = new ProgressLog { CancelAt = 1 };
                Assert.False(lib.DownloadFile(url, path, content.Length, stopper, ref canceled, ref outOfSpace));
                Assert.True(canceled);
                Assert.False(File.Exists(path));
                Assert.True(stopper.Values.Last() < 100);

                // The file listed was deleted from the drive since: the server answers the download with an error.
                host.Server.Files.Remove(id);
                Assert.False(lib.DownloadFile(url, path, content.Length, new ProgressLog(), ref canceled, ref outOfSpace));
                Assert.False(canceled);
                Assert.Contains("File not found", "" + lib.GetError());
                Assert.False(File.Exists(path));
                // An empty URL fails as well.
                Assert.False(lib.DownloadFile(string.Empty, path, 0, null, ref canceled, ref outOfSpace));
            }
        }

        [Fact]
        public void ObsaDexFolderIsMadeOnceAndTheCurrentFolderIsKeptPerUser()
        {
            using (var host = new GoogleHost())
            {
                GoogleDriveLib ada = host.SignIn("Ada Lovelace", Ada);
                // The second call finds the folder already present and returns false, so exactly
                // one folder is made.
                Assert.True(ada.CreateSOLVOFENFolder(), "" + ada.GetError());
                Assert.False(ada.CreateSOLVOFENFolder());
                JObject made = host.Server.Files.Values.Single(f => (string)f["title"] == GoogleDriveDefines.SOLVOFEN_FOLDER_NAME);
                Assert.Equal(Folder, (string)made["mimeType"]);
                // The app folder gets no "anyone" permission.
                Assert.DoesNotContain(host.Server.Permissions[(string)made["id"]], p => (string)p["type"] == "anyone");
                string name = null, id = null;
                // After creation, the new folder becomes the current folder.
                ada.GetCurrentFolder(ref name, ref id);
                Assert.Equal(new[] { GoogleDriveDefines.SOLVOFEN_FOLDER_NAME, (string)made["id"] }, new[] { name, id });

                string clips = host.Add(Ada, "Clips", Folder);
                Assert.True(ada.SetCurrentFolder("Clips", clips));

                // The second account already has an app folder, so creating one fails and two
                // exist in total. Its current folder defaults to "My Drive" with an empty id, not
                // the other account's Clips.
                host.Add("bob@example.com", GoogleDriveDefines.SOLVOFEN_FOLDER_NAME, Folder);
                GoogleDriveLib bob = host.SignIn("Bob", "bob@example.com");
                bob.GetCurrentFolder(ref name, ref id);
                Assert.Equal(new[] { "My Drive", string.Empty }, new[] { name, id });
                Assert.False(bob.CreateSOLVOFENFolder());
                Assert.Equal(2, host.Server.Files.Values.Count(f => (string)f["title"] == GoogleDriveDefines.SOLVOFEN_FOLDER_NAME));

                // A new instance for the first account gets Clips back as its current folder.
                GoogleDriveLib adaLater = host.SignIn("Ada Lovelace", Ada);
                adaLater.GetCurrentFolder(ref name, ref id);
                Assert.Equal(new[] { "Clips", clips }, new[] { name, id });
                // Once the folder is trashed, the current folder falls back to "My Drive".
                host.Server.Files[clips]["labels"]["trashed"] = true;
                adaLater.GetCurrentFolder(ref name, ref id);
                Assert.Equal(new[] { "My Drive", string.Empty }, new[] { name, id });
            }
        }
    }
}
