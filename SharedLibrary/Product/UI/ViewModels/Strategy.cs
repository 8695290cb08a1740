namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// One step that sets up a loading screen.
    /// </summary>
    public abstract class Strategy {
        /// <summary>
        /// Called once per chain run, after the chain has set the screen's UiStyle.
        /// </summary>
        public abstract void Apply(LoadingScreen loadingScreen);
    }
}
