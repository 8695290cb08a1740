/*
 * Backs the uninstall panel. Initialize copies the bootstrapper's keep-library preference into
 * KeepAssetLibrary, where the user can change it. RemoveCommand writes the choice back and then
 * starts uninstalling unless Camtasia is running. NavigateBackCommand returns the installer to the
 * Change state. Initialize must run before the panel is shown, or KeepAssetLibrary keeps the
 * enum's default value.
 */
namespace CSBA.ViewModel
{
    using CSBA.DataTypes.Constants;
    using CSBA.Interfaces;
    using CSBA.Properties;
    using System.Windows;
    using System.Windows.Input;
    using WPFCommonViewModel.Command;

    public class UninstallViewModel : PanelViewModelBase
    {
        private AssetLibraryState _keepAssetLibrary;
        private ICommand _removeCommand;
        private ICommand _navigateBackCommand;

        public UninstallViewModel(ICamtasiaBootstrapperApplication bootstrapper, IInstallStateSwitcher installStateSwitcher) 
            : base(bootstrapper, installStateSwitcher)
        {
        }

        public override void Initialize()
        {
            KeepAssetLibrary = _bootstrapper.GetKeepLibrary() ? AssetLibraryState.Keep : AssetLibraryState.Delete;
        }

        public AssetLibraryState KeepAssetLibrary
        {
            get { return _keepAssetLibrary; }
            set { SetProperty(ref _keepAssetLibrary, value, "KeepAssetLibrary"); }
        }

        private void Remove()
        {
            // The preference is written before the running check, so it is stored even when the
            // uninstall does not start.
            _bootstrapper.SetKeepLibrary(KeepAssetLibrary == AssetLibraryState.Keep);

            // When CheckCamtasiaRunning returns true, Remove returns without uninstalling, and the
            // user can try again.
            if(_bootstrapper.CheckCamtasiaRunning())
                return;

            _bootstrapper.Uninstall();
        }

        public ICommand RemoveCommand
        {
            get
            {
                return _removeCommand ?? (_removeCommand = new RelayCommand(Remove, () => true));
            }
        }

        private void NavigateBack()
        {
            // Going back always lands on the Change state.
            _installStateSwitcher.SetInstallState( DataTypes.InstallState.Change);
        }

        public ICommand NavigateBackCommand
        {
            get { return _navigateBackCommand ?? (_navigateBackCommand = new RelayCommand(NavigateBack, () => true)); }
        }
    }
}
