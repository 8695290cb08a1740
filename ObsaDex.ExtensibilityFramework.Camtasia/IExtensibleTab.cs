/*
 * Read-only tab description: header, content and header tooltip, all typed as object.
 */
namespace ObsaDex.ExtensibilityFramework.Camtasia
{
    public interface IExtensibleTab : IFeatureModule
    {
        object Header { get; }

        object Content { get; }

        object HeaderToolTip { get; }
    }
}
