/*
 * Drives the finished panel. FinishState picks the header and message strings from the resources,
 * and Finish ends setup. The text properties are computed on each read, so the FinishState setter
 * raises their change notices along with its own. Finish asks about a restart through
 * RestartWindow only when the bootstrapper reports that one is needed, passes the answer on, and
 * then exits.
 */
namespace CSBA.ViewModel
{
    using System.Windows.Input;
    using CSBA.DataTypes;
    using CSBA.Interfaces;
    using CSBA.Properties;
    using WPFCommonViewModel.Command;

    /// <summary>
    /// View model of the finished panel: what setup did, the restart prompt and exit
    /// </summary>
    public class FinishedViewModel : PanelViewModelBase
    {
        private FinishState _finishState;
        private ICommand _finishCommand;

        public FinishedViewModel(ICamtasiaBootstrapperApplication bootstrapper, IInstallStateSwitcher installStateSwitcher)
            : base(bootstrapper, installStateSwitcher)
        {
        }

        public FinishState FinishState
        {
            get { return _finishState; }
            set
            {
                // HeaderText and MessageText are computed from FinishState and hold no field, so
                // these notices are the only way the view learns their new values.
                if (SetProperty(ref _finishState, value, "FinishState"))
                {
                    OnPropertyChanged("HeaderText");
                    OnPropertyChanged("MessageText");
                }
            }
        }

        public string HeaderText
        {
            get
            {
                // Install is the default value of FinishState and has no case of its own, so it
                // reaches the default branch, as does any value outside the enum.
                switch (FinishState)
                {
                    case FinishState.Modify: return Resources.FinishedDialog_HeaderTextBlock_ModifySuccess;
                    case FinishState.Repair: return Resources.FinishedDialog_HeaderTextBlock_RepairSuccess;
                    case FinishState.Uninstall: return Resources.FinishedDialog_HeaderTextBlock_UninstallSuccess;
                    case FinishState.Cancel: return Resources.FinishedDialog_HeaderTextBlock_SetupCanceled;
                    default: return Resources.FinishedDialog_HeaderTextBlock_InstallSuccess;
                }
            }
        }

        public string MessageText
        {
            get
            {
                switch (FinishState)
                {
                    case FinishState.Modify: return Resources.FinishedDialog_MessageTextBlock_ModifySuccess;
                    case FinishState.Repair: return Resources.FinishedDialog_MessageTextBlock_RepairSuccess;
                    case FinishState.Uninstall: return Resources.FinishedDialog_MessageTextBlock_UninstallSuccess;
                    case FinishState.Cancel: return Resources.FinishedDialog_MessageTextBlock_SetupCancelled;
                    default: return Resources.FinishedDialog_MessageTextBlock_InstallSuccess;
                }
            }
        }

        /// <summary>
        /// Asks for a restart if setup needs one, then exits setup
        /// </summary>
        public void Finish()
        {
            if (_bootstrapper.RequiresRestart())
            {
                RestartWindow restartWindow = new RestartWindow();
                // ShowDialog returns bool?; only an explicit true requests a restart, so a window
                // closed without an answer (null) or a choice of later (false) passes false.
                _bootstrapper.SetShouldRestartOnExit(restartWindow.ShowDialog() == true);
            }

            // Exit code 0 is passed whatever FinishState holds, Cancel included.
            _bootstrapper.Exit(0);
        }

        public ICommand FinishCommand
        {
            get { return _finishCommand ?? (_finishCommand = new RelayCommand(Finish, () => true)); }
        }
    }
}
