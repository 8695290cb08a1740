using SharedLibrary.Product.UI.Resources;

namespace SharedLibrary.Product.UI.Utilities
{
    /// <summary>
    /// What the local file system side of the product is known by.
    /// </summary>
    public static class FileSystemProvider
    {
        /// <summary>
        /// Same name as the product, read anew on each access.
        /// </summary>
        public static string ProductName => Program.ProductName;
    }
}
