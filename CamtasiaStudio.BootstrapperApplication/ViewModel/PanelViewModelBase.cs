namespace CSBA.ViewModel
{
    using CSBA.Interfaces;
    using WPFCommonViewModel.ViewModel;

    /// <summary>
    /// Base of the view models of the installer window's panels
    /// </summary>
    public abstract class PanelViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Every panel shares these. They are stored as passed, without a null check, and the
        /// panels' commands and Initialize call through them.
        /// </summary>
        protected readonly ICamtasiaBootstrapperApplication _bootstrapper;
        protected readonly IInstallStateSwitcher _installStateSwitcher;

        protected PanelViewModelBase(ICamtasiaBootstrapperApplication bootstrapper, IInstallStateSwitcher installStateSwitcher)
        {
            _bootstrapper = bootstrapper;
            _installStateSwitcher = installStateSwitcher;
        }

        /// <summary>
        /// Reads the panel's values from the bootstrapper once detection has set them
        /// </summary>
        public virtual void Initialize()
        {
        }
    }
}
