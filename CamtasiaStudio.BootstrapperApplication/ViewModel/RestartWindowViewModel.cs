/*
 * Backs a restart prompt. DialogResult stays null until one of two commands runs, and then
 * restart-now sets true and restart-later sets false. A view learns the choice through the
 * notification raised by SetProperty.
 */
namespace CSBA.ViewModel
{
    using System.Windows;
    using System.Windows.Input;
    using CSBA.Properties;
    using WPFCommonViewModel.Command;
    using WPFCommonViewModel.ViewModel;

    public class RestartWindowViewModel : ViewModelBase
    {
        private bool? _dialogResult;
        private ICommand _restartNowCommand;

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set { SetProperty( ref _dialogResult, value, "DialogResult");}
        }

        private void RestartNow()
        {
            DialogResult = true;
        }

        public ICommand RestartNowCommand
        {
            // The command is created lazily on first access and cached. Its can-execute always
            // returns true.
            get { return _restartNowCommand ?? (_restartNowCommand = new RelayCommand(RestartNow, () => true)); }
        }

        private ICommand _restartLaterCommand;

        private void RestartLater()
        {
            DialogResult = false; 
        }

        public ICommand RestartLaterCommand
        {
            get { return _restartLaterCommand ?? (_restartLaterCommand = new RelayCommand(RestartLater, () => true)); }
        }
    }
}
