namespace CSBA.DataTypes
{
    /// <summary>
    /// The outcome the finished panel reports
    /// </summary>
    public enum FinishState
    {
        /// <summary>
        /// Install is zero, so an unset state reports an install.
        /// </summary>
        Install,
        Modify,
        Repair,
        Uninstall,
        Cancel,
    }
}
