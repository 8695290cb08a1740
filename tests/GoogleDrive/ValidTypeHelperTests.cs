/*
 * Checks ValidTypeHelper's static rules: whether a mime type and extension pair is accepted under
 * a set of ValidFileFlags, which extensions count as valid, and which mime type a file path maps
 * to. It also checks how an export link is chosen and how a missing extension is filled in.
 */
using System.Collections.Generic;
using DrariZo;
using Xunit;
using Flags = DrariZo.ValidTypeHelper.ValidFileFlags;

namespace ObsaDex.Tests.GoogleDrive
{
    public class ValidTypeHelperTests
    {
        /// <summary>
        /// The camrec extension is accepted as a video despite its msword mime type, while doc is
        /// refused even under ACCEPTALL; an empty mime type is always refused.
        /// </summary>
        [Theory]
        [InlineData("image/png", "png", Flags.ACCEPTIMAGES, true)]
        [InlineData("image/png", "png", Flags.ACCEPTVIDEOS | Flags.ACCEPTAUDIO, false)]
        [InlineData("video/mp4", "mp4", Flags.ACCEPTVIDEOS, true)]
        [InlineData("application/x-shockwave-flash", "swf", Flags.ACCEPTVIDEOS, true)]
        [InlineData("application/msword", "camrec", Flags.ACCEPTVIDEOS, true)]
        [InlineData("application/msword", "doc", Flags.ACCEPTALL, false)]
        [InlineData("audio/mpeg", "mp3", Flags.ACCEPTAUDIO, true)]
        [InlineData("application/vnd.google-apps.folder", "", Flags.ACCEPTFOLDERS, true)]
        [InlineData("application/vnd.google-apps.folder", "", Flags.ACCEPTIMAGES, false)]
        [InlineData("", "mp4", Flags.ACCEPTALL, false)]
        public void MimeTypeIsValidOnlyForTheAcceptedKinds(string mimeType, string extension, Flags flags, bool valid)
        {
            // The flags passed in decide whether a pair is valid; the same png image is refused
            // when only videos and audio are accepted.
            Assert.Equal(valid, ValidTypeHelper.IsValidMimeType(mimeType, extension, flags));
        }

        [Fact]
        public void ExtensionsAndMimeTypesMapBothWaysAndExportPrefersImages()
        {
            // Extensions match regardless of case, and null is refused.
            Assert.True(ValidTypeHelper.IsValidExtension("MP4"));
            Assert.False(ValidTypeHelper.IsValidExtension("txt"));
            Assert.False(ValidTypeHelper.IsValidExtension(null));
            // A full path with an upper-case extension still maps to a mime type.
            Assert.Equal("image/jpeg", ValidTypeHelper.GetValidMimeType(@"C:\clips\Shot.JPG"));
            Assert.Equal("video/mp4", ValidTypeHelper.GetValidMimeType("take.trec"));
            // camrec passes the mime type check but has no mime type to map to.
            Assert.Equal(string.Empty, ValidTypeHelper.GetValidMimeType("recording.camrec"));
            Assert.Equal(string.Empty, ValidTypeHelper.GetValidMimeType("notes.txt"));

            string url = "none", extension = "none";
            // An image/jpeg export is chosen over pdf, giving the URL "j" and the extension "jpg".
            ValidTypeHelper.GetValidExportInfo(new Dictionary<string, string> { ["application/pdf"] = "p", ["image/jpeg"] = "j" }, ref url, ref extension);
            Assert.Equal(new[] { "j", "jpg" }, new[] { url, extension });
            // With no image export, the URL and extension keep their earlier values.
            ValidTypeHelper.GetValidExportInfo(new Dictionary<string, string> { ["application/pdf"] = "p" }, ref url, ref extension);
            Assert.Equal(new[] { "j", "jpg" }, new[] { url, extension });
            // A null dictionary is accepted and leaves the extension unchanged.
            ValidTypeHelper.GetValidExportInfo(null, ref url, ref extension);
            Assert.Equal("jpg", extension);

            // A missing extension is filled in from the mime type, an existing one is kept, and an
            // unknown mime type leaves null.
            string missing = null, kept = "mov", unknown = null;
            ValidTypeHelper.GetValidExtension(ref missing, "image/jpeg");
            ValidTypeHelper.GetValidExtension(ref kept, "video/mp4");
            ValidTypeHelper.GetValidExtension(ref unknown, "application/pdf");
            Assert.Equal(new[] { "jpg", "mov", null }, new[] { missing, kept, unknown });
        }
    }
}
