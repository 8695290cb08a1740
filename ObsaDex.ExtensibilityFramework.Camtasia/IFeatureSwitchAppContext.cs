/*
 * Adds named feature switches to the app context: register each with an enabled flag, then query
 * it.
 */
namespace ObsaDex.ExtensibilityFramework.Camtasia
{
    public interface IFeatureSwitchAppContext : IAppContext
    {
        bool IsFeatureEnabled(string featureName);

        void RegisterFeature(string featureName, bool enabled);
    }
}
