namespace SharedLibrary.Product.UI.Interfaces
{
    /// <summary>
    /// The look the host prefers for the dialogs.
    /// </summary>
    public enum UiStyle
    {
        /// <summary>
        /// Default comes first, so an unset UiStyle value means Default.
        /// </summary>
        Default,
        Compact
    }
}
