using System.Collections.Generic;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.Services.Clients
{
    /// <summary>
    /// The signed-in user's account of destinations (the host's destination callback implements it).
    /// </summary>
    public interface IAccountClient
    {
        string ProductName { get; }
        /// <summary>
        /// The product's export destinations, loaded without regard to which user is signed in.
        /// </summary>
        IEnumerable<Destination> LoadExportDestinationsUserAgnostic(string productName);
        void RemoveDestinationFromUserAccount(Destination destination);
    }
}
