namespace CSBA.ViewModel
{
    /// <summary>
    /// What to do with applications that hold files setup needs
    /// </summary>
    public enum FilesInUseOption
    {
        /// <summary>
        /// Close the applications and retry
        /// </summary>
        Retry,

        /// <summary>
        /// Leave them open; a restart may be needed
        /// </summary>
        Ignore,
    }
}
