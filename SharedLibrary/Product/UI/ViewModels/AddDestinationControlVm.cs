namespace SharedLibrary.Product.UI.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Linq;

    using SharedLibrary.Product.Services.Clients;
    using SharedLibrary.Product.UI.Interfaces;

    using ObsaDex.CloudServices.Api.Apis.Library.Model;

    /// <summary>
    /// Shows a destination picked in the list with its published files, one of which can be picked.
    /// </summary>
    public class AddDestinationControlVm : DestinationControlVm
    {
        private readonly ILibraryClient _servicesProvider;

        private Destination _destination;
        private Publish _selectedPublish;

        public AddDestinationControlVm(ILibraryClient servicesProvider, IProductDestinationCallback productDestinationCallback, ObservableCollection<CloudDestinationVm> destinations, IUiConfiguration uiConfiguration)
        {
            this._servicesProvider = servicesProvider;
        }

        /// <summary>
        /// Setting this fetches and flattens the destination's publish summaries synchronously, so
        /// the setter blocks on the library call. A null value throws on value.Id.
        /// </summary>
        public Destination Destination
        {
            get
            {
                return this._destination;
            }

            set
            {
                this._destination = value;
                // Publishes is replaced rather than refilled, so bindings see the new list only
                // through the second notification.
                this.Publishes = new ObservableCollection<Publish>(
                    this._servicesProvider.GetPublishSummariesForDestination(value.Id, false).SelectMany(publishSummary => publishSummary.Summary));
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(this.Publishes));
            }
        }

        /// <summary>
        /// Null until Destination is first set.
        /// </summary>
        public ObservableCollection<Publish> Publishes { get; private set; }

        public Publish SelectedPublish
        {
            get
            {
                return this._selectedPublish;
            }

            set
            {
                this._selectedPublish = value;
                // SelectedPublishDetail gets no change notice here. It calls the library again on
                // each read.
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The picked publish as the library answers it (with where it can be fetched), or null when none is picked.
        /// </summary>
        public PublishDetail SelectedPublishDetail => this.SelectedPublish == null ? null : this._servicesProvider.GetPublishDetail(this.SelectedPublish.Id);
    }
}
