/*
 * Exposes a destination list, a folder view model and a folder-visibility flag, all fixed at
 * construction, plus a selected destination that raises a change notice on every set. The
 * collection is kept by reference, so items its owner adds or removes show up here.
 */
using System.Collections.ObjectModel;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// Picks one of the given destinations (and a folder of it) to publish to.
    /// </summary>
    public class PublishDestinationPickerVm : ViewModelBase {
        public PublishDestinationPickerVm(ObservableCollection<Destination> destinations, DestinationFolderVm destinationFolderVm, bool showFolders) {
            this.Destinations = destinations;
            this.DestinationFolderVm = destinationFolderVm;
            this.ShowFolders = showFolders;
        }

        public ObservableCollection<Destination> Destinations { get; private set; }

        public DestinationFolderVm DestinationFolderVm { get; private set; }

        public bool ShowFolders { get; private set; }

        Destination _selectedDestination;
        public Destination SelectedDestination {
            get {
                return this._selectedDestination;
            }
            set {
                this._selectedDestination = value;
                // Raised even when the same value is set again; ValidationControlVm reads this
                // selection when it validates.
                NotifyPropertyChanged("SelectedDestination");
            }
        }
    }
}
