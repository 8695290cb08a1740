using System.Collections.ObjectModel;

namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// Holds the errors a loading screen shows.
    /// </summary>
    public class GenericErrorContainer {
        public GenericErrorContainer(LoadingScreen loadingScreen) {
            this.Errors = new ObservableCollection<string>();
            // Creating a container attaches it to the screen, and a later one replaces it.
            loadingScreen.ErrorContainer = this;
        }

        public ObservableCollection<string> Errors { get; private set; }
    }
}
