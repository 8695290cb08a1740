/*
 * Backs a window for managing folder destinations. It lists the folder destinations the library
 * client reports and shows a detail control for the selected one. It adds destinations through a
 * NewDestinationControlVm that loads the configured page, and it removes a destination after a
 * yes/no confirmation. It takes no callback and subscribes to nothing, so the list changes only
 * through its own refresh and remove steps.
 */
namespace SharedLibrary.Product.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Media;

    using SharedLibrary.Product.Services.Clients;
    using SharedLibrary.Product.UI.Interfaces;
    using SharedLibrary.Product.UI.Utilities;

    using ObsaDex.CloudServices.Api.Apis.Library.Model;

    public class ManageDestinationsWindowVm : ViewModelBase
    {
        private readonly ILibraryClient _servicesProvider;
        private readonly IUiConfiguration _uiConfiguration;

        private Brush _destinationsTitleBackground;
        private DestinationControlVm _loadedControl;
        private bool _isADestinationSelected;

        private ICommand _removeADestinationCommand;
        private ICommand _addADestinationCommand;
        private ICommand _closeCommand;
        private ICommand _destinationSelectedCommand;

        public event EventHandler OnCloseWindow;

        public ManageDestinationsWindowVm(ILibraryClient servicesProvider, IUiConfiguration uiConfiguration)
        {
            this._servicesProvider = servicesProvider;
            this._uiConfiguration = uiConfiguration;

            this.Destinations = new ObservableCollection<CloudDestinationVm>();

            this.RefreshDestinations();
        }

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
        /// The detail control gets null for both the callback and the configuration, so here it
        /// receives only the client and the shared Destinations list.
        /// </summary>
        private void DestinationSelected()
        {
            this.IsADestinationSelected = this.Destinations.Any(destination => destination.IsSelected);

            var selectedDestination = this.GetSelectedDestination();
            this.LoadedControl = selectedDestination == null
                ? null
                : new AddDestinationControlVm(this._servicesProvider, null, this.Destinations, null) { Destination = selectedDestination.Destination };
        }

        /// <summary>
        /// Raises OnCloseWindow with empty args, the same way CloseWindow does.
        /// </summary>
        private void Close()
        {
            this.OnCloseWindow?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows a NewDestinationControlVm pointed at the configured NewDestinationUri, and
        /// switches the title background to the configured brush for new destinations.
        /// </summary>
        private void AddADestination()
        {
            var newDestinationControlVm = new NewDestinationControlVm(this._uiConfiguration.NewDestinationUri);
            // Once a destination is added, the list is reloaded, the control is dropped and the
            // background is cleared, which returns the window to its plain list view.
            newDestinationControlVm.OnNewDestinationAdded += (sender, eventArgs) =>
            {
                this.RefreshDestinations();
                this.LoadedControl = null;
                this.DestinationsTitleBackground = null;
            };

            this.LoadedControl = newDestinationControlVm;
            this.DestinationsTitleBackground = this._uiConfiguration.DestinationsTitleBackgroundNew;
        }

        /// <summary>
        /// Returns quietly when nothing is selected or when the answer is anything other than Yes.
        /// After the client removes the destination by Id, the entry is deselected and taken out of
        /// the list, and the flag and loaded control are reset so no stale detail stays on screen.
        /// </summary>
        private void RemoveADestination()
        {
            var selectedDestination = this.GetSelectedDestination();

            if (selectedDestination == null)
            {
                return;
            }

            // The question is the configured text, a space, the destination name and a question
            // mark.
            var message = $"{this._uiConfiguration.RemoveDestinationText} {selectedDestination.Destination.Name}?";
            if (MessageUtility.Ask(message) != QuestionResult.Yes)
            {
                return;
            }

            this._servicesProvider.RemoveDestination(selectedDestination.Destination.Id);
            selectedDestination.IsSelected = false;
            this.Destinations.Remove(selectedDestination);
            this.IsADestinationSelected = false;
            this.LoadedControl = null;
        }

        /// <summary>
        /// Commands are created lazily and cached. With no canExecute predicate they are always
        /// enabled, so RemoveADestination checks the selection itself.
        /// </summary>
        public ICommand RemoveADestinationCommand => this._removeADestinationCommand ?? (this._removeADestinationCommand = new RelayCommand<object>(_ => this.RemoveADestination()));

        public ICommand AddADestinationCommand => this._addADestinationCommand ?? (this._addADestinationCommand = new RelayCommand<object>(_ => this.AddADestination()));

        public ICommand CloseCommand => this._closeCommand ?? (this._closeCommand = new RelayCommand<object>(_ => this.Close()));

        public ICommand DestinationSelectedCommand => this._destinationSelectedCommand ?? (this._destinationSelectedCommand = new RelayCommand<object>(_ => this.DestinationSelected()));

        /// <summary>
        /// Uses the same Url-based sync as the import window but limited to
        /// CloudDestinationType.Folder. Destinations of other types are never added, and any listed
        /// entry whose Url is not among the folder destinations is removed.
        /// </summary>
        public void RefreshDestinations()
        {
            this._servicesProvider.GetAllDestinations(CloudDestinationType.Folder).ForEach(existingCloudDestination =>
            {
                if (this.Destinations.All(cloudDestinationVm => cloudDestinationVm.Destination.Url != existingCloudDestination.Url))
                {
                    this.Destinations.Add(new CloudDestinationVm(existingCloudDestination));
                }
            });

            var destinationsToRemove = new List<CloudDestinationVm>();
            // The candidates are collected into a separate list before removal, so the collection
            // is not changed during enumeration. The client is queried once per listed entry.
            this.Destinations.Where(
                    cloudDestinationVm =>
                        this._servicesProvider.GetAllDestinations(CloudDestinationType.Folder)
                            .All(
                                fromClient =>
                                    fromClient.Url != cloudDestinationVm.Destination.Url)).ToList()
                .ForEach(destinationsToRemove.Add);
            destinationsToRemove.ForEach(destinationToDelete => this.Destinations.Remove(destinationToDelete));
        }

        public void RefreshDestinations(object sender, EventArgs eventArgs)
        {
            this.RefreshDestinations();
        }

        /// <summary>
        /// Public trigger for the same OnCloseWindow event that CloseCommand raises.
        /// </summary>
        public void CloseWindow()
        {
            this.OnCloseWindow?.Invoke(this, EventArgs.Empty);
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
