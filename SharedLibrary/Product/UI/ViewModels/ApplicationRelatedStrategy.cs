/*
 * A loading-screen strategy that writes the chosen UI style and a caption of destination and
 * upload name onto the screen each time it is applied.
 */
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Interfaces;

namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// Shows on the loading screen where the production goes, in the given style.
    /// </summary>
    public class ApplicationRelatedStrategy : Strategy {
        public ApplicationRelatedStrategy(IUploadLocation uploadLocation, IUiConfiguration uiConfiguration, UiStyle uiStyle) {
            this._uploadLocation = uploadLocation;
            this._uiStyle = uiStyle;
        }

        public override void Apply(LoadingScreen loadingScreen) {
            loadingScreen.UiStyle = this._uiStyle;
            // For a destination named Channel and an upload named clip.mp4 the message reads
            // "Channel: clip.mp4".
            loadingScreen.Message = this._uploadLocation.Destination.Name + ": " + this._uploadLocation.Name;
        }

        readonly IUploadLocation _uploadLocation;
        readonly UiStyle _uiStyle;
    }
}
