/*
 * Owns the installer window's state: which panel shows, and one view model per panel. The
 * constructor builds all eleven panel view models with the same bootstrapper and with itself as
 * their IInstallStateSwitcher, so a panel that calls SetInstallState changes CurrentInstallState
 * here, and the window switches panels on its change notice. Initialize must run after detection,
 * because the panels it calls read their starting values from the bootstrapper.
 */
namespace CSBA.ViewModel
{
    using CSBA.DataTypes;
    using CSBA.Interfaces;
    using WPFCommonViewModel.ViewModel;

    /// <summary>
    /// View model of the installer window: the panel shown and the panels' view models
    /// </summary>
    public class MainWindowViewModel : ViewModelBase, IInstallStateSwitcher
    {
        private InstallState _currentInstallState;

        /// <summary>
        /// The properties have private setters, so these instances are not replaced from outside
        /// once the constructor has built them.
        /// </summary>
        public MainWindowViewModel(ICamtasiaBootstrapperApplication bootstrapper)
        {
            InstallVM = new InstallViewModel(bootstrapper, this);
            OptionsVM = new OptionsViewModel(bootstrapper, this);
            FeaturesVM = new FeaturesViewModel(bootstrapper, this);
            ChangeVM = new ChangeViewModel(bootstrapper, this);
            ModifyVM = new ModifyViewModel(bootstrapper, this);
            UninstallVM = new UninstallViewModel(bootstrapper, this);
            ProgressVM = new ProgressViewModel(bootstrapper, this);
            ErrorMessageVM = new ErrorMessageViewModel(bootstrapper, this);
            FinishedVM = new FinishedViewModel(bootstrapper, this);
            CSIsRunningVM = new CSIsRunningViewModel(bootstrapper, this);
            MarketingAnimationVM = new MarketingAnimationViewModel(bootstrapper, this);
        }

        public InstallState CurrentInstallState
        {
            get { return _currentInstallState; }
            set
            {
                // raised even when unchanged: the first state after detection may equal the default
                _currentInstallState = value;
                OnPropertyChanged("CurrentInstallState");
            }
        }

        public InstallViewModel InstallVM { get; private set; }

        public OptionsViewModel OptionsVM { get; private set; }

        public FeaturesViewModel FeaturesVM { get; private set; }

        public ChangeViewModel ChangeVM { get; private set; }

        public ModifyViewModel ModifyVM { get; private set; }

        public UninstallViewModel UninstallVM { get; private set; }

        public ProgressViewModel ProgressVM { get; private set; }

        public ErrorMessageViewModel ErrorMessageVM { get; private set; }

        public FinishedViewModel FinishedVM { get; private set; }

        public CSIsRunningViewModel CSIsRunningVM { get; private set; }

        public MarketingAnimationViewModel MarketingAnimationVM { get; private set; }

        /// <summary>
        /// This is the IInstallStateSwitcher entry point; it goes through the property setter, so
        /// the change notice is raised even for the panel that is already shown.
        /// </summary>
        public void SetInstallState(InstallState installState)
        {
            CurrentInstallState = installState;
        }

        /// <summary>
        /// Reads each panel's values from the bootstrapper once detection is complete
        /// </summary>
        public void Initialize()
        {
            // OptionsVM and FeaturesVM pull their values through property setters, so each value
            // that differs from the field default is also written back to the bootstrapper.
            OptionsVM.Initialize();
            FeaturesVM.Initialize();
            UninstallVM.Initialize();
            ErrorMessageVM.Initialize();
        }
    }
}
