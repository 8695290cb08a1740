namespace CSBA.DataTypes.Constants
{
    /// <summary>
    /// Whether uninstall keeps or deletes the library
    /// </summary>
    public enum AssetLibraryState
    {
        /// <summary>
        /// Keep is zero, so a default value keeps the library.
        /// </summary>
        Keep,
        Delete,
    }
}
