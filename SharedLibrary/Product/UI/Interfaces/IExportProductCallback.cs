namespace SharedLibrary.Product.UI.Interfaces
{
    /// <summary>
    /// Tells the host how an export goes (implemented by the host).
    /// </summary>
    public interface IExportProductCallback
    {
        /// <summary>
        /// Each call receives the target file name of the export.
        /// </summary>
        void NotifyExportStarted(string targetFileName);
        void NotifyExportCanceled(string targetFileName);
        void NotifyExportCompleted(string targetFileName);
    }
}
