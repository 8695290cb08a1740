/*
 * Backs the import window. It keeps an observable list of cloud destinations in step with the
 * library client, lets the user pick one, and shows a control either for the selected destination
 * or for adding a new one. DestinationSelectedCommand builds an AddDestinationControlVm, and
 * ImportCommand reads that control's selected publish detail and then raises OnCloseWindow with an
 * Ok result. The constructor subscribes to the callback's RefreshDestinationsEvent, so CloseWindow
 * must be called to remove that subscription.
 */
namespace SharedLibrary.Product.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Media;

    using SharedLibrary.Product.Services.Clients;
    using SharedLibrary.Product.UI.Interfaces;

    using ObsaDex.CloudServices.Api.Apis.Library.Model;
    using ObsaDex.CloudServices.Api.OAuth;

    public partial class ImportWindowVm : ViewModelBase
    {
        private readonly ILibraryClient _servicesProvider;
        private readonly IUiConfiguration _uiConfiguration;
        private readonly IProductDestinationCallback _productDestinationCallback;

        private Brush _destinationsTitleBackground;
        private DestinationControlVm _loadedControl;
        private bool _isADestinationSelected;

        private ICommand _cancelCommand;
        private ICommand _removeADestinationCommand;
        private ICommand _addADestinationCommand;
        private ICommand _importCommand;
        private ICommand _destinationSelectedCommand;

        /// <summary>
        /// Raised with ImportWindowEventArgs carrying either Ok plus the chosen destination, or
        /// Cancel.
        /// </summary>
        public event EventHandler OnCloseWindow;

        public ImportWindowVm(ILibraryClient servicesProvider, IUiConfiguration uiConfiguration, IProductDestinationCallback productDestinationCallback)
        {
            this._servicesProvider = servicesProvider;
            this._uiConfiguration = uiConfiguration;
            this._productDestinationCallback = productDestinationCallback;

            this.Destinations = new ObservableCollection<CloudDestinationVm>();

            // Fills the list synchronously before subscribing to further refresh notifications.
            this.RefreshDestinations();

            // This keeps a reference from the callback to this instance until CloseWindow removes
            // it.
            this._productDestinationCallback.RefreshDestinationsEvent += this.RefreshDestinations;
        }

        /// <summary>
        /// Set only by Import. It is null if no publish detail was selected or if the loaded
        /// control is not an AddDestinationControlVm.
        /// </summary>
        public PublishDetail PublishDetail { get; private set; }

        public Brush DestinationsTitleBackground
        {
            get
            {
                return this._destinationsTitleBackground;
            }

            set
            {
                this._destinationsTitleBackground = value;
                this.OnPropertyChanged();
            }
        }

        public ObservableCollection<CloudDestinationVm> Destinations { get; private set; }

        public DestinationControlVm LoadedControl
        {
            get
            {
                return this._loadedControl;
            }

            set
            {
                this._loadedControl = value;
                this.OnPropertyChanged();
            }
        }

        public bool IsADestinationSelected
        {
            get
            {
                return this._isADestinationSelected;
            }

            set
            {
                this._isADestinationSelected = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Run by DestinationSelectedCommand. It recomputes the selection flag and replaces
        /// LoadedControl with a new AddDestinationControlVm for the first selected destination, or
        /// with null when nothing is selected.
        /// </summary>
        private void DestinationSelected()
        {
            this.IsADestinationSelected = this.Destinations.Any(destination => destination.IsSelected);

            var selectedDestination = this.GetSelectedDestination();
            this.LoadedControl = selectedDestination == null
                ? null
                : new AddDestinationControlVm(this._servicesProvider, this._productDestinationCallback, this.Destinations, this._uiConfiguration) { Destination = selectedDestination.Destination };
        }

        /// <summary>
        /// Does nothing when nothing is selected. PublishDetail is captured before the close event
        /// is raised, so OnCloseWindow handlers can read it.
        /// </summary>
        private void Import()
        {
            var selectedDestination = this.GetSelectedDestination();

            if (selectedDestination != null)
            {
                this.PublishDetail = (this.LoadedControl as AddDestinationControlVm)?.SelectedPublishDetail;
                this.OnCloseWindow?.Invoke(this, new ImportWindowEventArgs(ImportWindowEventArgs.ButtonType.Ok, selectedDestination.Destination));
            }
        }

        private void AddADestination()
        {
            var signInTokenApi = new SignInTokenApi(this._uiConfiguration.AccessTokenProvider, this._uiConfiguration.ApiBaseUrl.TrimEnd('/'));
            // Task.Run followed by .Result blocks the calling thread until the token request
            // finishes. Running the request on a pool thread means its awaited continuations do
            // not need the blocked thread.
            var newDestinationControlVm = new NewDestinationControlVm(this._uiConfiguration.ApiBaseUrl, Task.Run(() => signInTokenApi.GetSignInTokenAsync()).Result.Token);
            // When the control reports a new destination, only the list is reloaded; LoadedControl
            // stays as it is.
            newDestinationControlVm.OnNewDestinationAdded += this.RefreshDestinations;
            this.LoadedControl = newDestinationControlVm;
        }

        /// <summary>
        /// Clears the selection and the loaded control, then asks the callback to disconnect the
        /// destination. The entry itself stays in Destinations until a refresh no longer finds its
        /// Url.
        /// </summary>
        private void RemoveADestination()
        {
            var selectedDestination = this.GetSelectedDestination();

            if (selectedDestination != null)
            {
                selectedDestination.IsSelected = false;
                this.LoadedControl = null;
                this._productDestinationCallback.DisconnectDestinationEvent(selectedDestination.Destination);
            }
        }

        private void Cancel()
        {
            this.OnCloseWindow?.Invoke(this, new ImportWindowEventArgs(ImportWindowEventArgs.ButtonType.Cancel));
        }

        /// <summary>
        /// Each command is created on first access and cached. The parameter is ignored and no
        /// canExecute predicate is passed, so RelayCommand always reports the command as enabled.
        /// </summary>
        public ICommand CancelCommand => this._cancelCommand ?? (this._cancelCommand = new RelayCommand<object>(_ => this.Cancel()));

        public ICommand RemoveADestinationCommand => this._removeADestinationCommand ?? (this._removeADestinationCommand = new RelayCommand<object>(_ => this.RemoveADestination()));

        public ICommand AddADestinationCommand => this._addADestinationCommand ?? (this._addADestinationCommand = new RelayCommand<object>(_ => this.AddADestination()));

        public ICommand ImportCommand => this._importCommand ?? (this._importCommand = new RelayCommand<object>(_ => this.Import()));

        public ICommand DestinationSelectedCommand => this._destinationSelectedCommand ?? (this._destinationSelectedCommand = new RelayCommand<object>(_ => this.DestinationSelected()));

        /// <summary>
        /// Syncs Destinations with the client by Url. It adds each client destination whose Url is
        /// not yet listed, then removes listed entries whose Url the client no longer returns.
        /// Existing entries keep their view models, so their selection state survives a refresh.
        /// Example: a list of {A,B} and a client returning {B,C} become {A,B,C} and then {B,C}.
        /// </summary>
        public void RefreshDestinations()
        {
            this._servicesProvider.GetAllDestinations(CloudDestinationType.All).ForEach(existingCloudDestination =>
            {
                if (this.Destinations.All(cloudDestinationVm => cloudDestinationVm.Destination.Url != existingCloudDestination.Url))
                {
                    this.Destinations.Add(new CloudDestinationVm(existingCloudDestination));
                }
            });

            var destinationsToRemove = new List<CloudDestinationVm>();
            // The removal candidates are copied out with ToList before any removal, so the
            // ObservableCollection is not changed while it is being enumerated. GetAllDestinations
            // is called again for each listed entry.
            this.Destinations.Where(cloudDestinationVm => this._servicesProvider.GetAllDestinations(CloudDestinationType.All).All(fromClient => fromClient.Url != cloudDestinationVm.Destination.Url)).ToList().ForEach(destinationsToRemove.Add);
            destinationsToRemove.ForEach(destinationToDelete => this.Destinations.Remove(destinationToDelete));
        }

        /// <summary>
        /// Overload with the EventHandler signature, used for the callback and new-destination
        /// subscriptions.
        /// </summary>
        public void RefreshDestinations(object sender, EventArgs eventArgs)
        {
            this.RefreshDestinations();
        }

        /// <summary>
        /// Only removes the RefreshDestinationsEvent subscription; it does not raise OnCloseWindow.
        /// </summary>
        public void CloseWindow()
        {
            this._productDestinationCallback.RefreshDestinationsEvent -= this.RefreshDestinations;
        }

        /// <summary>
        /// First selected entry, or null when none is selected.
        /// </summary>
        private CloudDestinationVm GetSelectedDestination()
        {
            return this.Destinations.FirstOrDefault(destination => destination.IsSelected);
        }
    }
}
