/*
 * Empty marker interface for a feature module, with no members.
 */
namespace ObsaDex.ExtensibilityFramework
{
    public interface IFeatureModule
    {
    }
}
