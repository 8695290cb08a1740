namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// Lets the user cancel from the loading screen.
    /// </summary>
    public class NavigationCancelStrategy : Strategy {
        public NavigationCancelStrategy(LoadingScreen loadingScreen) {
        }

        /// <summary>
        /// Only turns cancelling on; nothing here turns it back off.
        /// </summary>
        public override void Apply(LoadingScreen loadingScreen) {
            loadingScreen.CanCancel = true;
        }
    }
}
