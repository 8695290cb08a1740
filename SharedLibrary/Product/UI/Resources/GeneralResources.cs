/*
 * Holds fixed English strings the dialogs share; each is a getter returning a literal, so every
 * read yields the same text.
 */
namespace SharedLibrary.Product.UI.Resources
{
    /// <summary>
    /// Strings the dialogs share.
    /// </summary>
    public static class GeneralResources
    {
        public static string FileAlreadyExists { get { return "A file with this name already exists there. Replace it?"; } }
        public static string HaveTheBestDayPossible { get { return "Done. Have the best day possible!"; } }
        public static string ExportError { get { return "Export error"; } }
    }
}
