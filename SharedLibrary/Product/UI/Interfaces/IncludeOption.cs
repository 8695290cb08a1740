namespace SharedLibrary.Product.UI.Interfaces
{
    /// <summary>
    /// A production option the host lets the user include or leave out.
    /// </summary>
    public class IncludeOption
    {
        /// <summary>
        /// True when the user keeps this option in the production.
        /// </summary>
        public bool IncludeThis { get; set; }
    }
}
