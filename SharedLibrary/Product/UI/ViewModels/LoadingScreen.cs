/*
 * Bindable state for a loading screen: title, image, message, style, and cancel and closure flags.
 * Strategies fill it in, and Alert sets a message and then, when a chain is set, runs
 * StrategyChain.Apply.
 */
using SharedLibrary.Product.UI.Interfaces;
using System;

namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// What a long cloud operation shows while it runs; its strategy chain fills it in.
    /// </summary>
    public class LoadingScreen : ViewModelBase {
        string _title;
        public string Title {
            get {
                return this._title;
            }
            set {
                this._title = value;
                NotifyPropertyChanged("Title");
            }
        }

        string _imagePath;
        public string ImagePath {
            get {
                return this._imagePath;
            }
            set {
                this._imagePath = value;
                NotifyPropertyChanged("ImagePath");
            }
        }

        string _message;
        public string Message {
            get {
                return this._message;
            }
            set {
                this._message = value;
                NotifyPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Unlike Title, ImagePath and Message, these auto properties raise no change notification,
        /// so a bound view won't see later changes to them.
        /// </summary>
        public bool CanCancel { get; set; }

        /// <summary>
        /// Only EnableWindowClosureStrategyChains sets this, and only to true.
        /// </summary>
        public bool IsClosureEnabled { get; private set; }

        public UiStyle UiStyle { get; set; }

        public StrategyChain StrategyChain { get; set; }

        public GenericErrorContainer ErrorContainer { get; set; }

        public void Alert(String message) {
            this.Message = message;
            // Without a chain the alert only changes the message.
            if(this.StrategyChain != null)
                this.StrategyChain.Apply();
        }

        public void EnableWindowClosureStrategyChains() {
            this.IsClosureEnabled = true;
            NotifyPropertyChanged("IsClosureEnabled");
        }
    }
}
