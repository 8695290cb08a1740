/*
 * Serves the change panel's three choices. Modify only switches to the modify panel, where the run
 * is started; repair starts at once; remove records the Uninstall state and switches to the
 * uninstall panel without starting anything. Each command is created on its first read and reused
 * after that.
 */
namespace CSBA.ViewModel
{
    using System.Windows.Input;
    using CSBA.DataTypes;
    using CSBA.Interfaces;
    using WPFCommonViewModel.Command;

    /// <summary>
    /// View model of the change panel: modify, repair or remove
    /// </summary>
    public class ChangeViewModel : PanelViewModelBase
    {
        private ICommand _modifyCommand;
        private ICommand _repairCommand;
        private ICommand _removeCommand;

        public ChangeViewModel(ICamtasiaBootstrapperApplication bootstrapper, IInstallStateSwitcher installStateSwitcher)
            : base(bootstrapper, installStateSwitcher)
        {
        }

        private void ShowModify()
        {
            _installStateSwitcher.SetInstallState(InstallState.Modify);
        }

        public ICommand ModifyCommand
        {
            get { return _modifyCommand ?? (_modifyCommand = new RelayCommand(ShowModify, () => true)); }
        }

        private void Repair()
        {
            // When CheckCamtasiaRunning returns true, no state is set and repair is not started,
            // so the user has to choose again.
            if (_bootstrapper.CheckCamtasiaRunning())
                return;

            // The internal state, the enum name "Repair", is set before Repair() is called, so it
            // is already in place when the run begins.
            _bootstrapper.SetBootstrapperInternalState(InstallState.Repair.ToString());
            _bootstrapper.Repair();
        }

        public ICommand RepairCommand
        {
            get { return _repairCommand ?? (_repairCommand = new RelayCommand(Repair, () => true)); }
        }

        private void ShowRemove()
        {
            _bootstrapper.SetBootstrapperInternalState(InstallState.Uninstall.ToString());
            _installStateSwitcher.SetInstallState(InstallState.Uninstall);
        }

        public ICommand RemoveCommand
        {
            get { return _removeCommand ?? (_removeCommand = new RelayCommand(ShowRemove, () => true)); }
        }
    }
}
