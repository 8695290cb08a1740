/*
 * Drives GoogleDriveLib through Module1's exported functions the way a native host would. A handle
 * points to an int that keys GlobalObjs._GCLibMap. Input strings are zero-terminated UTF-16 kept
 * until Dispose, and output strings are fetched in two calls. Return codes seen here are 0 for
 * success, -1 for failure or an unknown handle, and -2 for an empty download URL. NativeProgress
 * builds an unmanaged progress object whose function table calls back into a ProgressLog. Each
 * test instance owns its own GoogleHost, which is disposed together with the strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using DrariZo;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObsaDex.Tests.GoogleDrive
{
    // The native host's side of Module1: handles, zero-terminated UTF-16 strings, a progress object whose first field points to its function table.
    internal sealed unsafe class NativeProgress : IDisposable
    {
        /// <summary>
        /// The delegates are held in fields so they outlive the function pointers handed to native
        /// code; if they were collected, a callback would call into freed memory.
        /// </summary>
        private readonly IGoogleDriveProgressSetProgress _set;
        private readonly IGoogleDriveProgressGetCanceled _get;
        public readonly ProgressLog Log = new ProgressLog();
        /// <summary>
        /// The object and its table live in unmanaged memory and are freed only in Dispose.
        /// </summary>
        public readonly IGoogleDriveProgress* Pointer = (IGoogleDriveProgress*)Marshal.AllocHGlobal(sizeof(IGoogleDriveProgress));

        public NativeProgress(double cancelAt = double.MaxValue)
        {
            Log.CancelAt = cancelAt;
            // The callback gets the object pointer back; if it is a different pointer, NaN is
            // logged and the progress checks fail.
            _set = (self, percent) => Log.SetProgress(self == Pointer ? percent : double.NaN);
            // Cancellation is reported as the byte 1 or 0.
            _get = self => (byte)(Log.GetCanceled() ? 1 : 0);
            // The table must be allocated before its two entries are written through
            // Pointer->lpVtbl.
            Pointer->lpVtbl = (IGoogleDriveProgressTable*)Marshal.AllocHGlobal(sizeof(IGoogleDriveProgressTable));
            Pointer->lpVtbl->SetProgress = Marshal.GetFunctionPointerForDelegate(_set);
            Pointer->lpVtbl->GetCanceled = Marshal.GetFunctionPointerForDelegate(_get);
        }

        public void Dispose()
        {
            // The table pointer is read from the object, so the table is freed before the object
            // itself.
            Marshal.FreeHGlobal((IntPtr)Pointer->lpVtbl);
            Marshal.FreeHGlobal((IntPtr)Pointer);
        }
    }

    [Collection("GoogleDrive")]
    public unsafe class NativeApiTests : IDisposable
    {
        private const string Ada = "ada@analytical.example";
        private readonly GoogleHost _host = new GoogleHost();
        private readonly List<IntPtr> _strings = new List<IntPtr>();

        /// <summary>
        /// Every string allocated here stays alive until Dispose, so its pointer is valid for the
        /// whole test.
        /// </summary>
        private char* S(string value)
        {
            _strings.Add(Marshal.StringToHGlobalUni(value));
            return (char*)_strings.Last();
        }

        private void* Create()
        {
            void* handle;
            // Create must return 0 and write the new handle into the local variable.
            Assert.Equal(0, Module1.GoogleDriveCreate(&handle, S(_host.Root), S("client-1"), S("secret-1")));
            return handle;
        }

        private void* SignIn()
        {
            _host.Server.UserName = "Ada Lovelace";
            _host.Server.UserEMail = Ada;
            void* handle = Create();
            Assert.Equal(0, Module1.GoogleDriveRequestUserAuthorization(handle));
            // The URL is read with the two-step Get.
            string url = Get((b, s) => Module1.GoogleDriveGetUserAuthorizationURL(handle, b, s));
            Assert.Equal(0, Module1.GoogleDriveObtainAccessToken(handle, S(_host.Consent(url))));
            return handle;
        }

        /// <summary>
        /// The address of the local copy is passed, and 0 is expected.
        /// </summary>
        private static void Free(void* handle) => Assert.Equal(0, Module1.GoogleDriveFree(&handle));

        private static void* Iterator(void* handle)
        {
            void* iterator;
            Assert.Equal(0, Module1.GoogleDriveItemIteratorCreate(handle, &iterator));
            return iterator;
        }

        private static void FreeIterator(void* iterator) => Assert.Equal(0, Module1.GoogleDriveItemIteratorFree(&iterator));

        private delegate int Call(char* buffer, int* size);

        // A string handed back in two steps: ask for the size, then hand a buffer that large.
        private static string Get(Call call)
        {
            // The first call, with a null buffer, writes the needed size in chars, terminator
            // included; a 40-char URL gives 41.
            int size = 0;
            call(null, &size);
            char* buffer = stackalloc char[size];
            // The second call fills the buffer, and new string(char*) reads up to the terminator.
            call(buffer, &size);
            return new string(buffer);
        }

        public void Dispose()
        {
            _strings.ForEach(Marshal.FreeHGlobal);
            _host.Dispose();
        }

        [Fact]
        public void HandleAuthorisesAndHandsStringsBackInTwoSteps()
        {
            void* handle = Create();
            // Before authorization, IsAuthenticated returns -1 and no URL is available.
            Assert.Equal(-1, Module1.GoogleDriveIsAuthenticated(handle));
            int none = 0;
            Assert.Equal(-1, Module1.GoogleDriveGetUserAuthorizationURL(handle, null, &none));
            Assert.Equal(0, Module1.GoogleDriveRequestUserAuthorization(handle));

            int size = 0;
            Assert.Equal(0, Module1.GoogleDriveGetUserAuthorizationURL(handle, null, &size));
            string expected = null;
            // The library is read straight from the map by the int the handle points to, to get
            // the expected URL.
            GlobalObjs._GCLibMap[*(int*)handle].GetUserAuthorizationURL(ref expected);
            Assert.Equal(expected.Length + 1, size);
            char* buffer = stackalloc char[size];
            // The buffer is filled with 'x' so that any write into it can be detected.
            for (int i = 0; i < size; i++) buffer[i] = 'x';
            // A buffer one char too small gets nothing written, and the size is raised to the
            // needed value.
            int small = size - 1;
            Module1.GoogleDriveGetUserAuthorizationURL(handle, buffer, &small);
            Assert.Equal(size, small);
            Assert.Equal('x', buffer[0]);
            Assert.Equal(0, Module1.GoogleDriveGetUserAuthorizationURL(handle, buffer, &size));
            Assert.Equal(expected, new string(buffer));
            // The terminator is written right after the text.
            Assert.Equal('\0', buffer[expected.Length]);

            string callback = _host.Consent(expected);
            Assert.Equal(0, Module1.GoogleDriveIsCallbackURL(S(callback)));
            Assert.Equal(-1, Module1.GoogleDriveIsCallbackURL(S("https://example.com/")));
            Assert.Equal(0, Module1.GoogleDriveObtainAccessToken(handle, S(callback)));
            Assert.Equal(0, Module1.GoogleDriveIsAuthenticated(handle));
            // This test sets no user on the server, so these are the values it reports by default.
            Assert.Equal("Test User", Get((b, s) => Module1.GoogleDriveGetUserName(handle, b, s)));
            Assert.Equal("test.user@example.com", Get((b, s) => Module1.GoogleDriveGetUserEMail(handle, b, s)));

            void* second = Create();
            // Each handle gets its own map key.
            Assert.NotEqual(*(int*)handle, *(int*)second);
            // The second handle loads the token the first one stored under the shared registry
            // root.
            Assert.Equal(0, Module1.GoogleDriveLoadAccessToken(second));
            Assert.Equal(0, Module1.GoogleDriveClearAccessToken(second));
            Assert.Equal(-1, Module1.GoogleDriveIsAuthenticated(second));
            Free(second);
            Free(handle);
            // Freeing both handles empties the map.
            Assert.Empty(GlobalObjs._GCLibMap);
        }

        [Fact]
        public void IteratorWalksTheRetrievedItems()
        {
            void* handle = SignIn();
            string clips = _host.Add(Ada, "Clips", "application/vnd.google-apps.folder");
            _host.Add(Ada, "intro.mp4", "video/mp4", clips, new byte[1234]);
            _host.Add(Ada, "notes.txt", "text/plain", clips);
            _host.Add(Ada, "Takes", "application/vnd.google-apps.folder", clips);

            // With filtering on, notes.txt is left out, so the iterator yields only the video and
            // the folder.
            Assert.Equal(0, Module1.GoogleDriveRetrieveItems(handle, S("'" + clips + "' in parents"), true));
            void* iterator = Iterator(handle);
            var seen = new List<string>();
            // Begin and Next return 0 while an item is current and -1 once the iterator is past
            // the end.
            for (int more = Module1.GoogleDriveItemIteratorBegin(iterator); more == 0; more = Module1.GoogleDriveItemIteratorNext(iterator))
            {
                int folder, shared;
                Assert.Equal(0, Module1.GoogleDriveItemIteratorIsFolder(iterator, &folder, &shared));
                seen.Add(string.Join("|", Get((b, s) => Module1.GoogleDriveItemIteratorName(iterator, b, s)),
                    Get((b, s) => Module1.GoogleDriveItemIteratorID(iterator, b, s)), Get((b, s) => Module1.GoogleDriveItemIteratorExt(iterator, b, s)),
                    Get((b, s) => Module1.GoogleDriveItemIteratorURL(iterator, b, s)), Get((b, s) => Module1.GoogleDriveItemIteratorSize(iterator, b, s)), folder, shared));
            }
            JObject intro = _host.Server.Files.Values.First(f => (string)f["title"] == "intro.mp4");
            string takes = _host.Server.Files.Values.First(f => (string)f["title"] == "Takes")["id"].ToString();
            // A folder row has an empty extension and URL, a size of "-1" and a folder flag of 1;
            // the file's size is the string "1234".
            Assert.Equal(new[] { "intro.mp4|" + intro["id"] + "|mp4|" + intro["downloadUrl"] + "|1234|0|0", "Takes|" + takes + "|||-1|1|0" }, seen);
            FreeIterator(iterator);

            // The drive holds the folders Clips and Takes, so Begin and one Next succeed and the
            // second Next returns -1.
            Assert.Equal(0, Module1.GoogleDriveRetrieveAllFolders(handle));
            iterator = Iterator(handle);
            Assert.Equal(0, Module1.GoogleDriveItemIteratorBegin(iterator));
            Assert.Equal("Clips", Get((b, s) => Module1.GoogleDriveItemIteratorName(iterator, b, s)));
            Assert.Equal(0, Module1.GoogleDriveItemIteratorNext(iterator));
            Assert.Equal(-1, Module1.GoogleDriveItemIteratorNext(iterator));
            FreeIterator(iterator);
            // Freeing the iterator empties the iterator map.
            Assert.Empty(GlobalObjs._GCIteratorMap);
            Free(handle);
        }

        [Fact]
        public void UploadAndDownloadReportProgressAndHonourACancel()
        {
            void* handle = SignIn();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp4");
            byte[] content = Enumerable.Range(0, 600 * 1024).Select(i => (byte)(i * 3)).ToArray();
            File.WriteAllBytes(path, content);
            try
            {
                using (var progress = new NativeProgress())
                {
                    // No folder is given, and the privacy setting is passed as an int.
                    Assert.Equal(0, Module1.GoogleDriveUploadFile(handle, S(path), S("take.mp4"), null, progress.Pointer, (int)GoogleDrivePrivacySetting.GOOGLEDRIVE_Private));
                    Assert.True(progress.Log.Values.Count > 1 && progress.Log.Values.Last() == 100);
                }
                // The quota equals one file's size, so with the first upload counted, a second of
                // the same size does not fit; Single then confirms that only the first is stored.
                _host.Server.QuotaBytesTotal = content.Length;
                Assert.Equal(-1, Module1.GoogleDriveUploadFile(handle, S(path), S("again.mp4"), null, null, (int)GoogleDrivePrivacySetting.GOOGLEDRIVE_Private));
                JObject file = _host.Server.Files.Values.Single();
                // GetURL returns the alternateLink of the upload that succeeded.
                Assert.Equal((string)file["alternateLink"], Get((b, s) => Module1.GoogleDriveGetURL(handle, b, s)));
                Assert.True(content.SequenceEqual(_host.Server.Contents[(string)file["id"]]));

                // The local copy is deleted so the download must write the file anew.
                File.Delete(path);
                using (var progress = new NativeProgress())
                {
                    Assert.Equal(0, Module1.GoogleDriveDownloadFile(handle, S((string)file["downloadUrl"]), content.Length, S(path), progress.Pointer));
                    Assert.True(content.SequenceEqual(File.ReadAllBytes(path)));
                    Assert.Equal(100, progress.Log.Values.Last());
                }
                string large = _host.Add(Ada, "long.mp4", "video/mp4", null, new byte[21 * 1024 * 1024]);
                // A cancel at 1 percent makes the download return -1, remove the file and stop
                // before 100.
                using (var progress = new NativeProgress(cancelAt: 1))
                {
                    Assert.Equal(-1, Module1.GoogleDriveDownloadFile(handle, S((string)_host.Server.Files[large]["downloadUrl"]), 21 * 1024 * 1024, S(path), progress.Pointer));
                    Assert.False(File.Exists(path));
                    Assert.True(progress.Log.Values.Last() < 100);
                }
                // An empty URL returns -2, which is distinct from the -1 of a failed download.
                Assert.Equal(-2, Module1.GoogleDriveDownloadFile(handle, S(string.Empty), 0, S(path), null));
            }
            finally
            {
                File.Delete(path);
            }
            Free(handle);
        }

        [Fact]
        public void FoldersAreKeptAndTheObsaDexFolderMadeOnce()
        {
            void* handle = SignIn();
            Assert.Equal(0, Module1.GoogleDriveCreateSOLVOFENFolder(handle));
            Assert.Equal(-1, Module1.GoogleDriveCreateSOLVOFENFolder(handle));
            string made = (string)_host.Server.Files.Values.Single()["id"];
            int nameSize = 0, idSize = 0;
            // Both sizes are fetched in one call by passing null buffers.
            Assert.Equal(0, Module1.GoogleDriveGetCurrentFolder(handle, null, &nameSize, null, &idSize));
            char* name = stackalloc char[nameSize];
            char* id = stackalloc char[idSize];
            Assert.Equal(0, Module1.GoogleDriveGetCurrentFolder(handle, name, &nameSize, id, &idSize));
            Assert.Equal(new[] { GoogleDriveDefines.SOLVOFEN_FOLDER_NAME, made }, new[] { new string(name), new string(id) });

            string clips = _host.Add(Ada, "Clips", "application/vnd.google-apps.folder");
            Assert.Equal(0, Module1.GoogleDriveSetCurrentFolder(handle, S("Clips"), S(clips)));
            // Passing null for one buffer lets Get fetch only the other string.
            Assert.Equal("Clips", Get((b, s) => { int other = 0; return Module1.GoogleDriveGetCurrentFolder(handle, b, s, null, &other); }));
            Assert.Equal(clips, Get((b, s) => { int other = 0; return Module1.GoogleDriveGetCurrentFolder(handle, null, &other, b, s); }));
            Free(handle);
        }

        [Fact]
        public void UnknownHandlesGiveMinusOneAndFailuresLeaveTheirMessage()
        {
            // The address of an int that is not a map key acts as an unknown handle, and every
            // call returns -1, including iterator calls given the same pointer.
            int unknown = 12345;
            void* handle = &unknown;
            int size = 0, folder;
            Assert.Equal(-1, Module1.GoogleDriveIsAuthenticated(handle));
            Assert.Equal(-1, Module1.GoogleDriveGetErrorMessage(handle, null, &size));
            Assert.Equal(-1, Module1.GoogleDriveRetrieveItems(handle, S(""), false));
            Assert.Equal(-1, Module1.GoogleDriveUploadFile(handle, S("a"), S("a"), null, null, 0));
            Assert.Equal(-1, Module1.GoogleDriveItemIteratorCreate(handle, &handle));
            Assert.Equal(-1, Module1.GoogleDriveItemIteratorBegin(handle));
            Assert.Equal(-1, Module1.GoogleDriveItemIteratorIsFolder(handle, &folder, &folder));

            void* known = Create();
            // A fresh handle has an empty error message.
            Assert.Equal(string.Empty, Get((b, s) => Module1.GoogleDriveGetErrorMessage(known, b, s)));
            Assert.Equal(-1, Module1.GoogleDriveObtainAccessToken(known, S(GoogleDriveDefines.REDIRECT_URI + "?code=never-issued")));
            // A failed token exchange leaves the server's "invalid_grant" text readable, and a
            // later sign-in on the same handle still succeeds.
            Assert.Contains("invalid_grant", Get((b, s) => Module1.GoogleDriveGetErrorMessage(known, b, s)));
            Assert.Equal(0, Module1.GoogleDriveRequestUserAuthorization(known));
            string url = Get((b, s) => Module1.GoogleDriveGetUserAuthorizationURL(known, b, s));
            Assert.Equal(0, Module1.GoogleDriveObtainAccessToken(known, S(_host.Consent(url))));
            Assert.Equal(0, Module1.GoogleDriveRetrieveAllFolders(known));
            Free(known);
        }
    }
}
