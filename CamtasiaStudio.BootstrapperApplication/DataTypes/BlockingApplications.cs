namespace CSBA.DataTypes
{
    using System;

    /// <summary>
    /// Running applications that keep setup from going on
    /// </summary>
    [Flags]
    public enum BlockingApplications
    {
        None = 0,
        /// <summary>
        /// Each value is its own bit, so Camtasia | PowerPoint reports both, value 3.
        /// </summary>
        Camtasia = 1,
        PowerPoint = 2,
    }
}
