/*
 * Checks feature discovery through MEF. A catalog holding one class derived from CamtasiaFeature
 * and one derived from plain Feature yields exactly one IFeature export. That export is the
 * derived class, and it carries Version metadata.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using ObsaDex.ExtensibilityFramework;
using ObsaDex.ExtensibilityFramework.Camtasia;
using Xunit;

namespace ObsaDex.Tests.Extensibility
{
    public class FeatureDiscoveryTests
    {
        public class DerivedFeature : CamtasiaFeature { }

        public class PlainFeature : Feature { }

        [Fact]
        public void OnlyCamtasiaFeaturesAreExportedAsIFeatureWithTheCurrentVersion()
        {
            using (var container = new CompositionContainer(new TypeCatalog(typeof(DerivedFeature), typeof(PlainFeature))))
            {
                // Assert.Single fails if PlainFeature is exported too, so the IFeature export
                // comes through the CamtasiaFeature base and not through Feature.
                var feature = Assert.Single(container.GetExports<IFeature, IDictionary<string, object>>());
                Assert.IsType<DerivedFeature>(feature.Value);
                // The Version entry is read from the export's metadata dictionary, not from the
                // feature instance.
                Assert.Equal("3.1.0.0", feature.Metadata["Version"]);
            }
        }
    }
}
