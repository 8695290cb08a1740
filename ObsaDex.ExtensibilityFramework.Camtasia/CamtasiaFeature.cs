using System.ComponentModel.Composition;

namespace ObsaDex.ExtensibilityFramework.Camtasia
{
    [InheritedExport(typeof (IFeature))] // need to explicitly state so ObsaDex.ExtensibilityFramework can locate CamtasiaFeature's that "inherit" from this.
    [FeatureMetadata(VersionConstants.CurrVersion)]
    public abstract class CamtasiaFeature : Feature
    {
    }
}
