/*
 * Holds the share window's progress and result state for the share controller and hands the user's
 * actions back as events. Each settable property stores its value and then calls
 * OnPropertyChanged(). DestinationsCount is a snapshot that changes only through
 * UpdateDestinationsCount.
 */
using System;
using System.Windows.Input;
using SharedLibrary.Product.Services.Clients;

namespace SharedLibrary.Product.UI.ViewModels
{
    /// <summary>
    /// What the share controller hears from the share location window and shows in it.
    /// </summary>
    public partial class ShareLocationWindowVm
    {
        private bool _shareInProgress;
        private bool? _shareSucceeded;
        private string _shareProgressMessage;
        private int _shareProgressPercentage;
        /// <summary>
        /// Starts true, so the publish button can be used before any share has run.
        /// </summary>
        private bool _publishButtonEnabled = true;
        private string _targetAssetUrl;
        private ICommand _manageDestinationsCommand;

        public event EventHandler ManageDestinationsEvent;

        public event EventHandler ShareEvent;

        public event EventHandler CancelEvent;

        public IUploadLocation SelectedSharePlace => UploadLocation;

        public int DestinationsCount { get; private set; }

        /// <summary>
        /// Created on first read and reused after that; it raises ManageDestinationsEvent with this
        /// view model as sender, and does nothing when no handler is attached.
        /// </summary>
        public ICommand ManageDestinationsCommand => _manageDestinationsCommand ?? (_manageDestinationsCommand = new RelayCommand(() => ManageDestinationsEvent?.Invoke(this, EventArgs.Empty)));

        public bool ShareInProgress
        {
            get { return _shareInProgress; }
            set { _shareInProgress = value; OnPropertyChanged(); }
        }

        public bool? ShareSucceeded
        {
            get { return _shareSucceeded; }
            set { _shareSucceeded = value; OnPropertyChanged(); }
        }

        public string ShareProgressMessage
        {
            get { return _shareProgressMessage; }
            set { _shareProgressMessage = value; OnPropertyChanged(); }
        }

        public int ShareProgressPercentage
        {
            get { return _shareProgressPercentage; }
            set { _shareProgressPercentage = value; OnPropertyChanged(); }
        }

        public bool PublishButtonEnabled
        {
            get { return _publishButtonEnabled; }
            set { _publishButtonEnabled = value; OnPropertyChanged(); }
        }

        public string TargetAssetUrl
        {
            get { return _targetAssetUrl; }
            set { _targetAssetUrl = value; OnPropertyChanged(); }
        }

        public void UpdateDestinationsCount()
        {
            // The count is copied rather than bound, so a change to Destinations shows only after
            // this runs; because the setter is private, the notice is raised here by name.
            DestinationsCount = Destinations.Count;
            OnPropertyChanged(nameof(DestinationsCount));
        }

        /// <summary>
        /// The new destination's page reported it added: list it and leave the page.
        /// </summary>
        private void OnAddNewDestinationComplete(object sender, EventArgs eventArgs)
        {
            // The list is refreshed before the count is taken; the count and the page reset then
            // go through DoOnUiThread.
            RefreshDestinations();
            DoOnUiThread(() =>
            {
                UpdateDestinationsCount();
                LoadedControl = null;
                DestinationsTitleBackground = null;
            });
        }
    }
}
