/*
 * Holds which blocking applications are running, as BlockingApplications flags, and exposes one
 * bool per flag for the view to bind.
 */
namespace CSBA.ViewModel
{
    using CSBA.DataTypes;
    using CSBA.Interfaces;

    /// <summary>
    /// View model of the panel shown while Camtasia or PowerPoint keeps setup from going on
    /// </summary>
    public class CSIsRunningViewModel : PanelViewModelBase
    {
        private BlockingApplications _blockingApplications;

        public CSIsRunningViewModel(ICamtasiaBootstrapperApplication bootstrapper, IInstallStateSwitcher installStateSwitcher)
            : base(bootstrapper, installStateSwitcher)
        {
        }

        public BlockingApplications BlockingApplications
        {
            get { return _blockingApplications; }
            set
            {
                // The two bool properties are derived from this value and hold no field, so their
                // change notices are raised here, and only when SetProperty reports a change.
                if (SetProperty(ref _blockingApplications, value, "BlockingApplications"))
                {
                    OnPropertyChanged("IsCamtasiaRunning");
                    OnPropertyChanged("IsPowerPointRunning");
                }
            }
        }

        public bool IsCamtasiaRunning
        {
            // Tests one bit: for Camtasia | PowerPoint (value 3), 3 & 1 is 1, so this is true;
            // IsPowerPointRunning is true as well, since 3 & 2 is 2.
            get { return (BlockingApplications & BlockingApplications.Camtasia) != 0; }
        }

        public bool IsPowerPointRunning
        {
            get { return (BlockingApplications & BlockingApplications.PowerPoint) != 0; }
        }
    }
}
