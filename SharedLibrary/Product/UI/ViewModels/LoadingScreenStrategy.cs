/*
 * Holds a title and image path fixed at construction and writes both onto the loading screen
 * passed to Apply, replacing whatever that screen showed before.
 */
using System;

namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// Gives the loading screen its title and image.
    /// </summary>
    public class LoadingScreenStrategy : Strategy {
        public LoadingScreenStrategy(LoadingScreen loadingScreen, String title, String imagePath) {
            this._title = title;
            this._imagePath = imagePath;
        }

        public override void Apply(LoadingScreen loadingScreen) {
            loadingScreen.Title = this._title;
            loadingScreen.ImagePath = this._imagePath;
        }

        readonly String _title;
        readonly String _imagePath;
    }
}
