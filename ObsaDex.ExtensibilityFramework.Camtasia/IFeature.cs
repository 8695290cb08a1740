/*
 * Empty marker interface that features implement; Feature is its abstract base.
 */
namespace ObsaDex.ExtensibilityFramework
{
    public interface IFeature
    {
    }
}
