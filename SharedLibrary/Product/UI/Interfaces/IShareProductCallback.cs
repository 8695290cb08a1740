namespace SharedLibrary.Product.UI.Interfaces
{
    /// <summary>
    /// Tells the host how a share goes (implemented by the host).
    /// </summary>
    public interface IShareProductCallback
    {
        /// <summary>
        /// Calls receive the target file name; completion also passes the share URL.
        /// </summary>
        string ReferencingContext { get; }
        void NotifyShareStarted(string targetFileName);
        void NotifyShareCanceled(string targetFileName);
        void NotifyShareCompleted(string targetFileName, string shareUrl);
    }
}
