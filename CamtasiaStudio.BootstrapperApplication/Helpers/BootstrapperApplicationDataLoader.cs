namespace CSBA.Helpers
{
    using System.IO;
    using System.Reflection;
    using System.Xml.Linq;

    /// <summary>
    /// Loads the BootstrapperApplicationData.xml Burn writes beside the bootstrapper application
    /// </summary>
    public static class BootstrapperApplicationDataLoader
    {
        public const string FileName = "BootstrapperApplicationData.xml";

        /// <summary>
        /// Loads the data beside this assembly
        /// </summary>
        /// <returns>the bundle's data</returns>
        public static BootstrapperApplicationData Load()
        {
            // Resolves against this assembly's folder, not the current working directory.
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Load(Path.Combine(folder, FileName));
        }

        /// <summary>
        /// Loads the data from a file
        /// </summary>
        /// <param name="filePath">path of BootstrapperApplicationData.xml</param>
        /// <returns>the bundle's data</returns>
        public static BootstrapperApplicationData Load(string filePath)
        {
            // A missing or malformed file throws from XDocument.Load; nothing here catches it.
            return new BootstrapperApplicationData(XDocument.Load(filePath).Root);
        }
    }
}
