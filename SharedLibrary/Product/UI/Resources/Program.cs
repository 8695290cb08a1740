/*
 * Supplies the product's name and its status and error messages as fixed English strings.
 */
namespace SharedLibrary.Product.UI.Resources
{
    /// <summary>
    /// The product's strings.
    /// </summary>
    public static class Program
    {
        public static string ProductName { get { return "ScreenCapture"; } }
        /// <summary>
        /// Adds the trademark sign to the name; MessageUtility uses this form as the caption of
        /// every message box it shows.
        /// </summary>
        public static string ProductNameWithTrademark { get { return "ScreenCapture\u2122"; } }
        public static string UploadingMessage { get { return "Uploading..."; } }
        public static string PublishingMessage { get { return "Publishing..."; } }
        public static string DownloadingMessage { get { return "Downloading..."; } }
        public static string ReportABugWithAsset { get { return "Something went wrong. Please report this problem with the file you used."; } }
    }
}
