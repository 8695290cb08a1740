/*
 * Backs the first panel. The license must be accepted before install can start, and the advanced
 * button opens the options panel, whose ExitAdvanced command comes back here.
 */
namespace CSBA.ViewModel
{
    using System.Windows.Input;
    using CSBA.DataTypes;
    using CSBA.Interfaces;
    using WPFCommonViewModel.Command;

    public class InstallViewModel : PanelViewModelBase
    {
        private bool _licenseAccepted;
        private ICommand _installCommand;
        private ICommand _advancedCommand;

        public InstallViewModel(ICamtasiaBootstrapperApplication bootstrapper, IInstallStateSwitcher installStateSwitcher)
            : base(bootstrapper, installStateSwitcher)
        {
        }

        public bool LicenseAccepted
        {
            get { return _licenseAccepted; }
            set { SetProperty(ref _licenseAccepted, value, "LicenseAccepted"); }
        }

        private void Install()
        {
            // When CheckCamtasiaRunning returns true, Install() is not called.
            if (_bootstrapper.CheckCamtasiaRunning())
                return;

            _bootstrapper.Install();
        }

        public ICommand InstallCommand
        {
            // LicenseAccepted is the can-execute check, so the install button follows the license
            // checkbox.
            get { return _installCommand ?? (_installCommand = new RelayCommand(Install, () => LicenseAccepted)); }
        }

        private void ShowAdvanced()
        {
            _installStateSwitcher.SetInstallState(InstallState.Options);
        }

        public ICommand AdvancedCommand
        {
            get { return _advancedCommand ?? (_advancedCommand = new RelayCommand(ShowAdvanced, () => true)); }
        }
    }
}
