/*
 * Backs the modify panel, which either starts a modify run or goes back to the change panel.
 * FeaturesViewModel's setter has already written the feature choices to the bootstrapper as the
 * user toggled them, so Modify only has to start the run.
 */
namespace CSBA.ViewModel
{
    using System.Windows.Input;
    using CSBA.DataTypes;
    using CSBA.Interfaces;
    using WPFCommonViewModel.Command;

    /// <summary>
    /// View model of the modify panel: the features to keep, then modify
    /// </summary>
    public class ModifyViewModel : PanelViewModelBase
    {
        private ICommand _modifyCommand;
        private ICommand _navigateBackCommand;

        public ModifyViewModel(ICamtasiaBootstrapperApplication bootstrapper, IInstallStateSwitcher installStateSwitcher)
            : base(bootstrapper, installStateSwitcher)
        {
        }

        private void Modify()
        {
            // When CheckCamtasiaRunning returns true, no state is set and Modify() is not called.
            if (_bootstrapper.CheckCamtasiaRunning())
                return;

            // The internal state, the enum name "Modify", is set before the run starts.
            _bootstrapper.SetBootstrapperInternalState(InstallState.Modify.ToString());
            _bootstrapper.Modify();
        }

        public ICommand ModifyCommand
        {
            get { return _modifyCommand ?? (_modifyCommand = new RelayCommand(Modify, () => true)); }
        }

        private void NavigateBack()
        {
            _installStateSwitcher.SetInstallState(InstallState.Change);
        }

        public ICommand NavigateBackCommand
        {
            get { return _navigateBackCommand ?? (_navigateBackCommand = new RelayCommand(NavigateBack, () => true)); }
        }
    }
}
