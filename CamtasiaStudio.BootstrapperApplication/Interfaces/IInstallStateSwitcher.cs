namespace CSBA.Interfaces
{
    using CSBA.DataTypes;

    /// <summary>
    /// Switches the panel the installer window shows
    /// </summary>
    public interface IInstallStateSwitcher
    {
        /// <summary>
        /// Implemented by MainWindowViewModel; the window reacts to the resulting
        /// CurrentInstallState change.
        /// </summary>
        void SetInstallState(InstallState installState);
    }
}
