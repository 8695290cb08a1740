/*
 * Sets the loading screen's UI style from the configuration, then applies each strategy to the
 * same screen in array order. A later strategy therefore overwrites any value an earlier one set.
 */
using SharedLibrary.Product.UI.Interfaces;

namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// Applies its strategies to a loading screen in order, in the host's preferred style.
    /// </summary>
    public class StrategyChain {
        public StrategyChain(LoadingScreen loadingScreen, Strategy[] strategies, IUiConfiguration uiConfiguration) {
            this._loadingScreen = loadingScreen;
            this._strategies = strategies;
            this._uiConfiguration = uiConfiguration;
        }

        public void Apply() {
            // The style is set before the strategies run, so a strategy can still replace it.
            this._loadingScreen.UiStyle = this._uiConfiguration.PreferredUiStyle;
            foreach(Strategy strategy in this._strategies)
                strategy.Apply(this._loadingScreen);
        }

        readonly LoadingScreen _loadingScreen;
        readonly Strategy[] _strategies;
        readonly IUiConfiguration _uiConfiguration;
    }
}
