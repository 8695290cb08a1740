using System;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.Interfaces
{
    /// <summary>
    /// The host's management of production destinations (implemented by the host).
    /// </summary>
    public interface IProductDestinationCallback
    {
        /// <summary>
        /// Raised by the host when its list of destinations needs to be reloaded.
        /// </summary>
        event EventHandler RefreshDestinationsEvent;
        void CallbackAddNewDestinations();
        void DisconnectDestinationEvent(Destination destination);
    }
}
