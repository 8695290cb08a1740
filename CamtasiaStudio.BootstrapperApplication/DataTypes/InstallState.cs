namespace CSBA.DataTypes
{
    /// <summary>
    /// The panel the installer window shows; Install, Uninstall and Cancel also name
    /// the bootstrapper's internal state.
    /// </summary>
    public enum InstallState
    {
        /// <summary>
        /// Install is zero, so a default value shows the install panel.
        /// </summary>
        Install,
        Options,
        Uninstall,
        Modify,
        Change,
        Repair,
        Progress,
        CSIsRunning,
        ErrorMessage,
        Finished,
        Cancel,
    }
}
