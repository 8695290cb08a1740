namespace CSBA.DataTypes
{
    /// <summary>
    /// The step the progress panel reports
    /// </summary>
    public enum ProgressState
    {
        /// <summary>
        /// Prepare is zero, so an unset progress reports preparation.
        /// </summary>
        Prepare,
        DownloadDotNet,
        InstallDotNet,
        InstallCamtasia,
        Modify,
        Repair,
        Uninstall,
        Cancel,
    }
}
