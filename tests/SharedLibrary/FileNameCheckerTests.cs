/*
 * Tests FileNameChecker's rules for illegal characters, extensions and overwrites, and
 * FileTypeConverter's list of file types each destination accepts. The overwrite case runs against
 * a Library, which publishes a real upload to a CloudServer.
 */
using System.Threading;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Implementation;
using SharedLibrary.Product.UI.ValueConverters;
using Xunit;

namespace ObsaDex.Tests.SharedLibrary
{
    public class FileNameCheckerTests
    {
        [Theory]
        [InlineData("my video", false)]
        [InlineData("50% done", true)]
        public void IllegalCharactersAreFound(string name, bool illegal)
        {
            Assert.Equal(illegal, FileNameChecker.IsFilenameIllegal(name));
        }

        [Fact]
        public void TheDisplayListHasOneIndentedCharacterALine()
        {
            // Ten characters, each on its own line with a two-space indent, joined by \n and with
            // no trailing newline.
            Assert.Equal("  :\n  /\n  \\\n  *\n  ?\n  \"\n  <\n  >\n  |\n  %", FileNameChecker.GetIllegalCharactersStringToDisplay());
        }

        [Theory]
        [InlineData("talk.mov", @"C:\rec\talk.mp4", "talk.mp4")]
        [InlineData("talk.mp4", @"C:\rec\raw.mp4", "talk.mp4")]
        public void TheDestinationKeepsTheSourcesExtension(string destinationName, string source, string expected)
        {
            Assert.Equal(expected, FileNameChecker.EnsureDestinationFileExtensionMatchesSource(destinationName, source));
        }

        [Theory]
        [InlineData(".gif", "screencast", true, false)]
        [InlineData(".gif", "youtube", false, true)]
        [InlineData(".MP4", "elsewhere", true, false)]
        [InlineData("", "youtube", false, false)]
        public void DestinationsTakeTheirOwnFileTypes(string extension, string destination, bool supported, bool explained)
        {
            Assert.Equal(supported, FileTypeConverter.FileTypeIsSupportedByDestination(extension, destination, out var message));
            Assert.Equal(explained, message != null);
        }

        [Fact]
        public void ANameNotInThePublishNeedsNoOverwriteConfirmation()
        {
            using (var library = new Library())
            {
                var destination = library.AddDestination("Videos", "screencast");
                var source = Library.TempFile("intro.mp4", "frames");
                var first = new UploadLocation(destination, null);
                // Publishing once leaves a publish whose only file is intro.mp4.
                var detail = library.Client.PublishAsset(library.Client.UploadFileAsync(source, first, CancellationToken.None).Result, first, false);

                var other = new UploadLocation(destination, new Publish { Id = detail.Id, FileName = "outro.mp4" });
                // The publish holds no file named outro.mp4, so the check returns true without
                // asking.
                Assert.True(FileNameChecker.CheckForExistingFileAndConfirmOverwrite(library.Client, source, other));
            }
        }
    }
}
