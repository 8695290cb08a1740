/*
 * Holds the flag that starts the install animation; nothing here sets it, and the view sees each
 * change through SetProperty's notice.
 */
namespace CSBA.ViewModel
{
    using CSBA.Interfaces;

    /// <summary>
    /// View model of the marketing animation shown while Camtasia installs
    /// </summary>
    public class MarketingAnimationViewModel : PanelViewModelBase
    {
        private bool _startAnimation;

        public MarketingAnimationViewModel(ICamtasiaBootstrapperApplication bootstrapper, IInstallStateSwitcher installStateSwitcher)
            : base(bootstrapper, installStateSwitcher)
        {
        }

        public bool StartAnimation
        {
            get { return _startAnimation; }
            set { SetProperty(ref _startAnimation, value, "StartAnimation"); }
        }
    }
}
