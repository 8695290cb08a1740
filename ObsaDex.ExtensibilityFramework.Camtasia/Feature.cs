/*
 * Empty abstract base giving derived feature classes the IFeature marker.
 */
namespace ObsaDex.ExtensibilityFramework
{
    public abstract class Feature : IFeature
    {
    }
}
