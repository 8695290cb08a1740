/*
 * Empty marker interface for the application context; it declares no members.
 */
namespace ObsaDex.ExtensibilityFramework
{
    public interface IAppContext
    {
    }
}
