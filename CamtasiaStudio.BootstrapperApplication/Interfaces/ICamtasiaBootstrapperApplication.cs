/*
 * Declares what the panel view models may ask of the bootstrapper application: reading strings,
 * starting install, modify, repair or uninstall, exiting, and getting or setting the user's
 * choices in get/set pairs. The view models read the choices in their Initialize methods and write
 * each change back at once through the setters.
 */
namespace CSBA.Interfaces
{
    /// <summary>
    /// The calls the view models make on the bootstrapper application
    /// </summary>
    public interface ICamtasiaBootstrapperApplication
    {
        string GetString(string stringName);

        void Install();

        void Modify();

        void Repair();

        void Uninstall();

        void Exit(int exitCode);

        bool CheckCamtasiaRunning();

        string GetInstallDir();

        void SetInstallDir(string installLocation);

        bool GetCreateDesktopShortcut();

        void SetCreateDesktopShortcut(bool createDesktopShortcut);

        bool GetStartCamtasia();

        void SetStartCamtasia(bool startCamtasia);

        bool GetInstallLibrary();

        void SetInstallLibrary(bool installLibrary);

        bool GetKeepLibrary();

        void SetKeepLibrary(bool keepLibrary);

        bool IsPowerPointFeatureEnabled();

        void SetPowerPointFeatureEnabled(bool enabled);

        /// <summary>
        /// Callers pass InstallState names made by ToString, such as "Repair" or "Modify".
        /// </summary>
        void SetBootstrapperInternalState(string state);

        bool RequiresRestart();

        void SetShouldRestartOnExit(bool shouldRestart);

        string GetDotNetDisplayName();
    }
}
