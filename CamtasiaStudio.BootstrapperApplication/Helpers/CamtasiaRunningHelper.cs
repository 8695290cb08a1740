namespace CSBA.Helpers
{
    using System;
    using System.Diagnostics;
    using CSBA.DataTypes;

    /// <summary>
    /// Finds running applications that keep setup from going on
    /// </summary>
    public static class CamtasiaRunningHelper
    {
        /// <summary>
        /// Process names of Camtasia Studio and its recorder
        /// </summary>
        private static readonly string[] CamtasiaProcessNames = { "CamtasiaStudio", "CamtasiaRecorder" };

        /// <summary>
        /// Process name of PowerPoint, which holds the add-in
        /// </summary>
        private static readonly string PowerPointProcessName = "POWERPNT";

        /// <summary>
        /// Looks through the running processes for Camtasia and PowerPoint
        /// </summary>
        /// <returns>the applications found running</returns>
        public static BlockingApplications DetectCamtasia()
        {
            // Starts empty so the result is None when nothing blocking is running.
            BlockingApplications blocking = BlockingApplications.None;

            foreach (Process process in Process.GetProcesses())
            {
                // Disposes every process, skipped ones included, so handles are released while the
                // list is walked.
                using (process)
                {
                    string name;
                    // Only this read is guarded; other exceptions from GetProcesses or elsewhere
                    // reach the caller.
                    try
                    {
                        name = process.ProcessName;
                    }
                    catch (InvalidOperationException)
                    {
                        // the process has exited meanwhile
                        continue;
                    }

                    // ProcessName has no .exe suffix, and matching ignores case, so camtasiastudio
                    // also counts.
                    if (Array.Exists(CamtasiaProcessNames, x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase)))
                    {
                        blocking |= BlockingApplications.Camtasia;
                    }
                    else if (string.Equals(PowerPointProcessName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        // Several PowerPoint processes set this bit once; the result holds no
                        // counts.
                        blocking |= BlockingApplications.PowerPoint;
                    }
                }
            }

            return blocking;
        }
    }
}
