/*
 * Holds the add-in feature choice that the options and modify panels share. Initialize detects the
 * host application and reads the feature's current state; after that, each change the user makes
 * is written straight to the bootstrapper.
 */
namespace CSBA.ViewModel
{
    using CSBA.Interfaces;

    /// <summary>
    /// View model of the features shown on the options and modify panels
    /// </summary>
    public class FeaturesViewModel : PanelViewModelBase
    {
        private bool _powerPointAddInEnabled;
        private bool _isPowerPointInstalled;

        public FeaturesViewModel(ICamtasiaBootstrapperApplication bootstrapper, IInstallStateSwitcher installStateSwitcher)
            : base(bootstrapper, installStateSwitcher)
        {
        }

        public override void Initialize()
        {
            IsPowerPointInstalled = PowerPointUtil.IsPPTInstalled();
            // This is assigned through the property: if the bootstrapper reports true, the field
            // goes from false to true, SetProperty reports the change, and true is written back to
            // the bootstrapper.
            PowerPointAddInEnabled = _bootstrapper.IsPowerPointFeatureEnabled();
        }

        public bool PowerPointAddInEnabled
        {
            get { return _powerPointAddInEnabled; }
            set
            {
                if (SetProperty(ref _powerPointAddInEnabled, value, "PowerPointAddInEnabled"))
                    _bootstrapper.SetPowerPointFeatureEnabled(value);
            }
        }

        public bool IsPowerPointInstalled
        {
            get { return _isPowerPointInstalled; }
            private set
            {
                // IsPowerPointNotDetected is derived from this value, so its change notice is
                // raised along with this one.
                if (SetProperty(ref _isPowerPointInstalled, value, "IsPowerPointInstalled"))
                    OnPropertyChanged("IsPowerPointNotDetected");
            }
        }

        public bool IsPowerPointNotDetected
        {
            get { return !IsPowerPointInstalled; }
        }
    }
}
