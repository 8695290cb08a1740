namespace CSBA.Helpers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// The bundle's data Burn writes to BootstrapperApplicationData.xml
    /// </summary>
    public class BootstrapperApplicationData
    {
        private readonly XNamespace _ns;
        private readonly List<XElement> _packages;
        private readonly string _prereqPackageId;

        public BootstrapperApplicationData(XElement root)
        {
            // Element names are looked up in the root's own namespace rather than a fixed one.
            _ns = root.Name.Namespace;
            // Only direct children of the root are read, once, and the list is reused by every
            // query.
            _packages = root.Elements(_ns + "WixPackageProperties").ToList();
            // Null when no prerequisite element or PackageId attribute exists; only the first
            // element counts.
            _prereqPackageId = root.Elements(_ns + "WixMbaPrereqInformation").Select(x => (string)x.Attribute("PackageId")).FirstOrDefault();
            LaunchConditions = root.Elements(_ns + "WixBalCondition")
                .Select(x => new BalCondition((string)x.Attribute("Condition"), (string)x.Attribute("Message")))
                .ToList();
        }

        /// <summary>
        /// Gets the launch conditions (WixBalCondition) in the bundle's order
        /// </summary>
        public IList<BalCondition> LaunchConditions { get; private set; }

        /// <summary>
        /// Gets the product code of the bundle's MSI package
        /// </summary>
        /// <returns>product code, or null when the bundle has no MSI package</returns>
        public string GetMSIProductCode()
        {
            // The first MSI package in file order supplies the code.
            return MsiPackages().Select(x => (string)x.Attribute("ProductCode")).FirstOrDefault();
        }

        /// <summary>
        /// Gets the display name of the .NET package, the prerequisite package of the managed bootstrapper
        /// </summary>
        /// <returns>display name, or null when the bundle names none</returns>
        public string GetDotNetPackageDisplayName()
        {
            // The first package whose Package attribute equals the prerequisite id wins.
            return _packages.Where(x => (string)x.Attribute("Package") == _prereqPackageId)
                .Select(x => (string)x.Attribute("DisplayName"))
                .FirstOrDefault();
        }

        /// <summary>
        /// Gets the size the MSI packages take once installed
        /// </summary>
        /// <returns>size in bytes</returns>
        public long GetInstallationSize()
        {
            // A missing InstalledSize counts as 0, so sizes 1000 and none sum to 1000; a
            // non-numeric value throws FormatException.
            return MsiPackages().Sum(x => (long?)x.Attribute("InstalledSize") ?? 0);
        }

        private IEnumerable<XElement> MsiPackages()
        {
            // The comparison is case-sensitive, so only the exact value Msi matches.
            return _packages.Where(x => (string)x.Attribute("PackageType") == "Msi");
        }
    }
}
