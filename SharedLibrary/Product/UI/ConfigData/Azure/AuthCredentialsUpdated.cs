using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.ConfigData.Azure {
    /// <summary>
    /// Called when a destination got new credentials, so the host can store them.
    /// </summary>
    public delegate void AuthCredentialsUpdated(CloudDestinationVm cloudDestinationVm);
}
