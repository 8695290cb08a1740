/*
 * Backs the error panel. Initialize reads the log path once; ErrorCode and ErrorMessage are filled
 * from outside, since nothing here sets them, and the view picks up each change through
 * SetProperty's notice.
 */
namespace CSBA.ViewModel
{
    using System.Diagnostics;
    using System.Windows.Input;
    using CSBA.Interfaces;
    using WPFCommonViewModel.Command;

    /// <summary>
    /// View model of the error panel: the error, its message and the link to the log
    /// </summary>
    public class ErrorMessageViewModel : PanelViewModelBase
    {
        private string _errorCode;
        private string _errorMessage;
        private string _logFile;
        private ICommand _openLogCommand;

        public ErrorMessageViewModel(ICamtasiaBootstrapperApplication bootstrapper, IInstallStateSwitcher installStateSwitcher)
            : base(bootstrapper, installStateSwitcher)
        {
        }

        public override void Initialize()
        {
            // WixBundleLog is the Burn variable that holds the path of the bundle log.
            LogFile = _bootstrapper.GetString("WixBundleLog");
        }

        public string ErrorCode
        {
            get { return _errorCode; }
            set { SetProperty(ref _errorCode, value, "ErrorCode"); }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value, "ErrorMessage"); }
        }

        public string LogFile
        {
            get { return _logFile; }
            set { SetProperty(ref _logFile, value, "LogFile"); }
        }

        private void OpenLog()
        {
            // Process.Start with a file path opens the log in the program associated with its
            // extension.
            Process.Start(LogFile);
        }

        public ICommand OpenLogCommand
        {
            // The command is offered only while LogFile is neither null nor empty, which is the
            // case before Initialize has run.
            get { return _openLogCommand ?? (_openLogCommand = new RelayCommand(OpenLog, () => !string.IsNullOrEmpty(LogFile))); }
        }
    }
}
