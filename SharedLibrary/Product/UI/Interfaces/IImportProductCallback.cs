namespace SharedLibrary.Product.UI.Interfaces
{
    /// <summary>
    /// Tells the host how an import goes (implemented by the host).
    /// </summary>
    public interface IImportProductCallback
    {
        /// <summary>
        /// Calls receive the original file name of the imported production.
        /// </summary>
        string ReferencingContext { get; }
        void NotifyImportStarted(string originalFileName);
        void NotifyImportCanceled(string originalFileName);
        void NotifyImportCompleted(string originalFileName);
    }
}
