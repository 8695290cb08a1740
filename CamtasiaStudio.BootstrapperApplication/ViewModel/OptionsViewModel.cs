/*
 * Backs the advanced options panel: the install folder, starting the product after setup, the
 * desktop shortcut and the library install. Initialize pulls each value from the bootstrapper, and
 * each property setter writes back to the bootstrapper only when SetProperty reports a change.
 * ExitAdvanced returns to the install panel.
 */
namespace CSBA.ViewModel
{
    using System.Windows.Forms;
    using System.Windows.Input;
    using CSBA.DataTypes;
    using CSBA.Interfaces;
    using WPFCommonViewModel.Command;

    public class OptionsViewModel : PanelViewModelBase
    {
        private string _installLocation;
        private bool _startCamtasia;
        private bool _createDesktopShortcut;
        private bool _installLibrary;
        private ICommand _browseCommand;
        private ICommand _exitAdvancedCommand;

        public OptionsViewModel(ICamtasiaBootstrapperApplication bootstrapper, IInstallStateSwitcher installStateSwitcher)
            : base(bootstrapper, installStateSwitcher)
        {
        }

        public override void Initialize()
        {
            // These go through the setters, so a value that differs from the field default is
            // written straight back: a folder read from GetInstallDir replaces null and is passed
            // unchanged to SetInstallDir, while a false from GetStartCamtasia matches the default
            // and is not passed on.
            InstallLocation = _bootstrapper.GetInstallDir();
            StartCamtasia = _bootstrapper.GetStartCamtasia();
            CreateDesktopShortcut = _bootstrapper.GetCreateDesktopShortcut();
            InstallLibrary = _bootstrapper.GetInstallLibrary();
        }

        public string InstallLocation
        {
            get { return _installLocation; }
            set
            {
                if (SetProperty(ref _installLocation, value, "InstallLocation"))
                    _bootstrapper.SetInstallDir(value);
            }
        }

        public bool StartCamtasia
        {
            get { return _startCamtasia; }
            set
            {
                if (SetProperty(ref _startCamtasia, value, "StartCamtasia"))
                    _bootstrapper.SetStartCamtasia(value);
            }
        }

        public bool CreateDesktopShortcut
        {
            get { return _createDesktopShortcut; }
            set
            {
                if (SetProperty(ref _createDesktopShortcut, value, "CreateDesktopShortcut"))
                    _bootstrapper.SetCreateDesktopShortcut(value);
            }
        }

        public bool InstallLibrary
        {
            get { return _installLibrary; }
            set
            {
                if (SetProperty(ref _installLibrary, value, "InstallLibrary"))
                    _bootstrapper.SetInstallLibrary(value);
            }
        }

        private void Browse()
        {
            // The dialog opens on the current folder and is disposed when the using block ends.
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = InstallLocation })
            {
                // DialogResult here is the Windows Forms enum. On cancel InstallLocation stays as
                // it was, and SetInstallDir is called only when SetProperty reports a new folder.
                if (dialog.ShowDialog() == DialogResult.OK)
                    InstallLocation = dialog.SelectedPath;
            }
        }

        public ICommand BrowseCommand
        {
            get { return _browseCommand ?? (_browseCommand = new RelayCommand(Browse, () => true)); }
        }

        private void ExitAdvanced()
        {
            _installStateSwitcher.SetInstallState(InstallState.Install);
        }

        public ICommand ExitAdvancedCommand
        {
            get { return _exitAdvancedCommand ?? (_exitAdvancedCommand = new RelayCommand(ExitAdvanced, () => true)); }
        }
    }
}
