/*
 * View model for the window where the user picks a cloud destination for a file, adds or removes
 * destinations, and confirms or cancels. Destinations are loaded from the library client as
 * CloudDestinationVm items, or as StubCloudDestinationVm when choosing a destination to upload to
 * is not allowed. Selection lives on those items and is found by taking the first with IsSelected
 * set. Confirming stores an UploadLocation and raises ShareEvent, cancelling raises CancelEvent,
 * and both then signal OnCloseWindow for the window to close. Changes to bound state made from
 * handlers go through DoOnUiThread.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.UserControls;
using SharedLibrary.Product.UI.Utilities;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels
{
    public partial class ShareLocationWindowVm : ViewModelBase
    {
        private readonly ILibraryClient _servicesProvider;
        private readonly IUiConfiguration _uiConfiguration;
        private readonly string _fileToShare;
        private Brush _destinationsTitleBackground;
        private DestinationControlVm _loadedControl;
        private string _selectShareButtonText;
        private bool _isADestinationSelected;
        private ICommand _cancelCommand;
        private ICommand _removeADestinationCommand;
        private ICommand _addADestinationCommand;
        private ICommand _selectShareCommand;
        private ICommand _destinationSelectedCommand;

        public event EventHandler OnCloseWindow;

        /// <summary>
        /// RefreshDestinations must run first, because the preselection searches the loaded list.
        /// The given id is resolved through the service and matched by Id; with no match, nothing
        /// is preselected or expanded.
        /// </summary>
        public ShareLocationWindowVm(ILibraryClient servicesProvider, IUiConfiguration uiConfiguration, string destinationId = null, string fileToShare = null)
        {
            _servicesProvider = servicesProvider;
            _uiConfiguration = uiConfiguration;
            _fileToShare = fileToShare;

            RefreshDestinations();

            SelectShareButtonText = _uiConfiguration.ShareButtonText;

            if (destinationId != null)
            {
                var destination = _servicesProvider.GetDestination(destinationId);
                var cloudDestinationVm = Destinations.FirstOrDefault(x => x.Destination.Id == destination.Id);
                if (cloudDestinationVm != null)
                {
                    DoOnUiThread(() =>
                    {
                        cloudDestinationVm.IsSelected = true;
                        cloudDestinationVm.IsExpanded = true;
                    });
                }
            }
        }

        public IUploadLocation UploadLocation { get; private set; }

        public Brush DestinationsTitleBackground
        {
            get
            {
                return _destinationsTitleBackground;
            }
            set
            {
                _destinationsTitleBackground = value;
                OnPropertyChanged("DestinationsTitleBackground");
            }
        }

        public ObservableCollection<CloudDestinationVm> Destinations { get; private set; }

        public DestinationControlVm LoadedControl
        {
            get
            {
                return _loadedControl;
            }
            set
            {
                _loadedControl = value;
                OnPropertyChanged("LoadedControl");
            }
        }

        public string SelectShareButtonText
        {
            get
            {
                return _selectShareButtonText;
            }
            set
            {
                _selectShareButtonText = value;
                OnPropertyChanged("SelectShareButtonText");
            }
        }

        public bool IsADestinationSelected
        {
            get
            {
                return _isADestinationSelected;
            }
            set
            {
                _isADestinationSelected = value;
                OnPropertyChanged("IsADestinationSelected");
            }
        }

        /// <summary>
        /// Resets the button text to the configured default, then swaps in the selected
        /// destination's CommandText when one is selected.
        /// </summary>
        private void DestinationSelected()
        {
            CloudDestinationVm selectedDestination = GetSelectedDestination();
            IsADestinationSelected = selectedDestination != null;
            SelectShareButtonText = _uiConfiguration.ShareButtonText;

            if (IsADestinationSelected)
            {
                SelectShareButtonText = selectedDestination.CommandText;
            }
        }

        /// <summary>
        /// With no selection, the confirm button behaves like cancel.
        /// </summary>
        private void SelectShare()
        {
            CloudDestinationVm cloudDestinationVm = GetSelectedDestination();

            if (cloudDestinationVm == null)
            {
                Cancel();
                return;
            }

            Select();
        }

        private void AddADestination()
        {
            // A null and an empty file path both mean there is no file context.
            var isFileToShareNotNullOrEmpty = _fileToShare != null && !"".Equals(_fileToShare);

            // When choosing a destination is not allowed, adding one does nothing.
            if (!_uiConfiguration.AllowSelectDestinationToUploadTo)
            {
                return;
            }

            // With a file to share, the new-destination page receives it as context; otherwise the
            // plain configured address is used.
            var sourceUri = isFileToShareNotNullOrEmpty
                ? _uiConfiguration.NewDestinationUriWithFileContextParam(_fileToShare)
                : _uiConfiguration.NewDestinationUri;

            var newDestinationControlVm = new NewDestinationControlVm(sourceUri);
            var newDestinationControl = new NewDestinationControl
            {
                DataContext = newDestinationControlVm
            };
            // Completion of the add flow is reported through OnNewDestinationAdded to
            // OnAddNewDestinationComplete.
            newDestinationControlVm.OnNewDestinationAdded += OnAddNewDestinationComplete;

            // Setting LoadedControl swaps the shown sub-view to the new-destination page, and the
            // title background switches to the configured "new" brush.
            DoOnUiThread(() =>
            {
                LoadedControl = newDestinationControlVm;
                DestinationsTitleBackground = _uiConfiguration.DestinationsTitleBackgroundNew;
            });
        }

        private void RemoveADestination()
        {
            var destination = GetSelectedDestination();

            if (destination == null)
            {
                return;
            }

            // The prompt is the configured text plus the destination name, for example
            // "{RemoveDestinationText} Work Drive?".
            var message = $"{_uiConfiguration.RemoveDestinationText} {destination.Destination.Name}?";
            var result = MessageUtility.Ask(message);

            if (result == QuestionResult.No)
            {
                return;
            }

            // Any answer other than No or Yes leaves IsADestinationSelected true and stops here.
            // Yes sets it false and continues to removal.
            IsADestinationSelected = result != QuestionResult.Yes;

            if (IsADestinationSelected)
            {
                return;
            }

            // The destination is removed on the service first. Only then is the item deselected
            // and dropped from the list, and the loaded sub-view and title background are cleared.
            _servicesProvider.RemoveDestination(destination.Destination.Id);
            destination.IsSelected = false;

            DoOnUiThread(() =>
            {
                Destinations.Remove(destination);
                LoadedControl = null;
                DestinationsTitleBackground = null;
            });
        }

        private void Cancel()
        {
            // CancelEvent is raised before the close request, so listeners see the cancellation
            // before the window goes.
            CancelEvent?.Invoke(this, EventArgs.Empty);
            CloseWindow();
        }

        /// <summary>
        /// Each command is created on first read and reused afterwards. None has a CanExecute
        /// predicate, so all are always enabled.
        /// </summary>
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));

        public ICommand RemoveADestinationCommand => _removeADestinationCommand ?? (_removeADestinationCommand = new RelayCommand(RemoveADestination));

        public ICommand AddADestinationCommand => _addADestinationCommand ?? (_addADestinationCommand = new RelayCommand(AddADestination));

        public ICommand SelectShareCommand => _selectShareCommand ?? (_selectShareCommand = new RelayCommand(SelectShare));

        public ICommand DestinationSelectedCommand => _destinationSelectedCommand ?? (_destinationSelectedCommand = new RelayCommand(DestinationSelected));

        /// <summary>
        /// Replaces the whole collection rather than editing it, so the change is announced by
        /// raising Destinations and selection state on the old items is lost. The Select is lazy,
        /// but the ObservableCollection constructor enumerates it at once, so each destination gets
        /// exactly one view model.
        /// </summary>
        public void RefreshDestinations()
        {
            var destinations = _servicesProvider.GetDestinations();

            var destinationVms = destinations.Select(destination =>
            {
                CloudDestinationVm vm = _uiConfiguration.AllowSelectDestinationToUploadTo
                    ? new CloudDestinationVm(_servicesProvider, _uiConfiguration)
                    : new StubCloudDestinationVm(_servicesProvider, _uiConfiguration);
                vm.Destination = destination;
                return vm;
            });

            Destinations = new ObservableCollection<CloudDestinationVm>(destinationVms);
            OnPropertyChanged("Destinations");
        }

        /// <summary>
        /// Has the EventHandler shape so it can be subscribed directly to an event.
        /// </summary>
        public void RefreshDestinations(object sender, EventArgs eventArgs)
        {
            RefreshDestinations();
        }

        public void CloseWindow()
        {
            OnCloseWindow?.Invoke(this, EventArgs.Empty);
        }

        private CloudDestinationVm GetSelectedDestination()
        {
            // In stub mode every item reports IsSelected as true, so the first destination is
            // returned.
            return Destinations.FirstOrDefault(x => x.IsSelected);
        }

        private void Select()
        {
            // Expects a selected destination; SelectShare checks this before calling.
            var destinationVm = GetSelectedDestination();
            var destination = destinationVm.Destination;
            var publish = destinationVm.ToPublish(_fileToShare);
            // UploadLocation is set before ShareEvent fires, so handlers can read it.
            UploadLocation = new UploadLocation(destination, publish);
            ShareEvent?.Invoke(this, EventArgs.Empty);
            CloseWindow();
        }

        private void Share()
        {
            var destinationVm = GetSelectedDestination();
            var publish = destinationVm.ToPublish(_fileToShare);

            // A publish rejected by the configured validator stops the share silently, leaving the
            // window open.
            var isPublishValid = _uiConfiguration.PublishValidator(publish);

            if (!isPublishValid)
            {
                return;
            }

            // The button text signals the upload while UpdateOrAddPublishSummaryWithFile runs; the
            // window closes afterwards.
            SelectShareButtonText = "Waiting...";

            _servicesProvider.UpdateOrAddPublishSummaryWithFile(destinationVm.Destination.Id, publish, _fileToShare);

            CloseWindow();
        }
    }
}
