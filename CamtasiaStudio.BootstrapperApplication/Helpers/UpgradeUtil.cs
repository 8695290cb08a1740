namespace CSBA.Helpers
{
    using System;

    /// <summary>
    /// Version rules for upgrading an existing installation
    /// </summary>
    public static class UpgradeUtil
    {
        /// <summary>
        /// Gives a version string as System.Version reads and writes it
        /// </summary>
        /// <param name="version">version string of numeric parts, e.g. "9.1.0.1234"</param>
        /// <returns>normalized version string</returns>
        public static string NormalizeVersion(string version)
        {
            // Version needs two to four numeric parts and throws on anything else. Leading zeros
            // are dropped: "9.01.0" gives "9.1.0", and "9.1" stays "9.1".
            return new Version(version).ToString();
        }

        /// <summary>
        /// A release of the same major version with a newer minor version does not
        /// upgrade the detected installation in place: it must be uninstalled first.
        /// Another major version installs side by side; the same major.minor upgrades.
        /// </summary>
        /// <param name="detectedVersion">version of the installed product</param>
        /// <param name="bundleVersion">version of this bundle</param>
        /// <returns>true if the detected version must be uninstalled first</returns>
        public static bool IsSilentReleaseUpgrade(Version detectedVersion, Version bundleVersion)
        {
            // Installed 9.1 with bundle 9.2 gives true. 9.2 over 9.2, an older minor such as 9.1
            // over 9.3, and 10.0 over 9.x all give false. Build and revision are never compared.
            return detectedVersion.Major == bundleVersion.Major && detectedVersion.Minor < bundleVersion.Minor;
        }

        /// <summary>
        /// Gets "major.minor" of a version
        /// </summary>
        /// <param name="version">the version</param>
        /// <returns>major.minor string</returns>
        public static string GetMajorMinorVersionString(Version version)
        {
            // ToString(2) always works because major and minor are always defined: "9.1.0.1234"
            // gives "9.1".
            return version.ToString(2);
        }
    }
}
