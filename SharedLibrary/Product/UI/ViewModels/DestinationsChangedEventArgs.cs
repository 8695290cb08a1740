using System;

namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// Tells that the list of destinations changed.
    /// </summary>
    public class DestinationsChangedEventArgs : EventArgs {
    }
}
