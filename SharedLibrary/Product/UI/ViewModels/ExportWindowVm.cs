/*
 * Drives the export dialog for one file. It builds a list of CloudDestinationVm entries, tracks
 * which one is selected, swaps the matching control into LoadedControl and starts the upload when
 * Export runs. RefreshDestinations rebuilds the list from the library client, both at construction
 * and whenever the destination callback raises RefreshDestinationsEvent, and it keeps the previous
 * selection when it can. When nothing was selected before a refresh, index 0 is replaced by a
 * Project Location entry, and while index 0's control is loaded, Export and RemoveADestination do
 * nothing. CloseWindow detaches from the callback event and then raises OnCloseWindow.
 */
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.ValueConverters;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// ViewModel for the export UI for 1 cloud destination (one of our cloud offerings, not including 'My Computer')
    /// </summary>
    public partial class ExportWindowVm : ViewModelBase {
        /// <summary>
        /// Raised only by CloseWindow, with a null sender.
        /// </summary>
        public event EventHandler OnCloseWindow;

        public ExportWindowVm(ILibraryClient servicesProvider, IUiConfiguration uiConfiguration, String fileToExport, IProductDestinationCallback productDestinationCallback) {
            this._servicesProvider = servicesProvider;
            this._uiConfiguration = uiConfiguration;
            this._fileToExport = fileToExport;
            this._productDestinationCallback = productDestinationCallback;
            // CloseWindow removes this subscription; until then each RefreshDestinationsEvent
            // rebuilds the list.
            productDestinationCallback.RefreshDestinationsEvent += RefreshDestinations;

            // Export can execute only once some control is loaded.
            this._exportCommand = new RelayCommand(Export, () => { return this.LoadedControl != null; });
            this._cancelCommand = new RelayCommand(Cancel);
            this._addADestinationCommand = new RelayCommand(AddADestination);
            this._removeADestinationCommand = new RelayCommand(RemoveADestination);
            this._destinationSelectedCommand = new RelayCommand(DestinationSelected);
            this.DestinationsTitleBackground = new SolidColorBrush(Colors.MediumAquamarine);
            // Destinations is null before this call, so there is no previous selection, and index
            // 0 becomes the Project Location entry if any destination loads. The next line needs
            // at least one destination.
            this.RefreshDestinations();
            this.LoadedControl = this.Destinations[0].DestinationControlVm;
        }

        public IUploadLocation UploadLocation {
            get;
            private set;
        }

        Brush _destinationsTitleBackground;
        public Brush DestinationsTitleBackground {
            get {
                return this._destinationsTitleBackground;
            }
            set {
                this._destinationsTitleBackground = value;
                NotifyPropertyChanged("DestinationsTitleBackground");
            }
        }

        public ObservableCollection<CloudDestinationVm> Destinations {
            get;
            private set;
        }

        DestinationControlVm _loadedControl;
        public DestinationControlVm LoadedControl {
            get {
                return this._loadedControl;
            }
            set {
                this._loadedControl = value;
                NotifyPropertyChanged("LoadedControl");
            }
        }

        /// <summary>
        /// Starts true and is cleared when a refresh loses the previous selection. Export raises a
        /// notification for it without changing it.
        /// </summary>
        bool _isADestinationSelected = true;
        public bool IsADestinationSelected {
            get {
                return this._isADestinationSelected;
            }
            set {
                this._isADestinationSelected = value;
                NotifyPropertyChanged("IsADestinationSelected");
            }
        }

        /// <summary>
        /// Loads the control of the first selected destination; with none selected, the current
        /// control stays.
        /// </summary>
        void DestinationSelected() {
            CloudDestinationVm cloudDestinationVm = GetSelectedDestination();
            if(cloudDestinationVm != null)
                this.LoadedControl = cloudDestinationVm.DestinationControlVm;
        }

        // This dialog doesn't support multi-select, hence using "IsADestinationSelected" in various places.
        void Export() {
            if(this.LoadedControl != this.Destinations[0].DestinationControlVm) //We don't want to Export position if clicked
            {
                // The stored tokens are replaced by those from the account's user-agnostic
                // destination list, matched by ShortName, so the upload uses the account's saved
                // credentials.
                Destination destination = this.GetSelectedDestination().Destination;
                // The destination callback must also implement IAccountClient here.
                IAccountClient accountClient = (this._productDestinationCallback as IAccountClient);
                foreach(Destination dest in accountClient.LoadExportDestinationsUserAgnostic(this._servicesProvider.ProductName)) {
                    if(dest.ShortName == destination.ShortName) {
                        destination.AccessToken = dest.AccessToken;
                        destination.RefreshToken = dest.RefreshToken;
                        break;
                    }
                }

                string errorMessage;
                // Checks the extension of the chosen export name against the destination, for
                // example ".mp4" from "clip.mp4". An unsupported type shows a Yes/No error box: No
                // abandons the export, and Yes continues with the upload.
                if(FileTypeConverter.FileTypeIsSupportedByDestination(Path.GetExtension(this.GetSelectedDestination().ExportFileName), destination.ShortName, out errorMessage) == false) {
                    if(string.IsNullOrEmpty(errorMessage) == true) // This was probably an error in reading the extensions.
                        errorMessage = this._uiConfiguration.CannotUploadNotSupportedFileType;
                    System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(errorMessage, String.Empty, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Error);
                    if(dialogResult == System.Windows.Forms.DialogResult.No)
                        return;
                }

                String iconFileName = destination.ShortName + ".ico";

                LoadingScreen loadingScreen = new LoadingScreen();
                GenericErrorContainer genericErrorContainer = new GenericErrorContainer(loadingScreen);

                // The title combines the destination's Text with " Upload", and the icon path is
                // built from its ShortName under Images.
                LoadingScreenStrategy loadingScreenStrategy = new LoadingScreenStrategy(loadingScreen, this.GetSelectedDestination().Text + " Upload", @"Images\" + iconFileName);
                NavigationCancelStrategy navigationCancelStrategy = new NavigationCancelStrategy(loadingScreen);
                Strategy[] strategies = new Strategy[] { loadingScreenStrategy, navigationCancelStrategy };

                // This first chain has no application strategy, because UploadLocation does not
                // exist until publishing begins below.
                loadingScreen.StrategyChain = new StrategyChain(loadingScreen, strategies, this._uiConfiguration);

                String modifiedFilename = String.Copy(this.GetSelectedDestination().ExportFileName);
                // A trailing slash is trimmed from the export name, so "Clips/" becomes "Clips".
                // The name must be non-empty for this index.
                if(this.GetSelectedDestination().ExportFileName[this.GetSelectedDestination().ExportFileName.Length - 1] == '/') {
                    modifiedFilename = modifiedFilename.Substring(0, modifiedFilename.Length - 1);
                }

                // Starts the upload and keeps its location. The access token bytes are decoded as
                // UTF-8, and sharing follows ShareByDefault only when AllowSharingEnabled is true.
                // Branding is requested when either branding or a watermark is included.
                UploadLocation = this._servicesProvider.BeginPublishingVideo(
                    this._fileToExport, Encoding.UTF8.GetString(destination.AccessToken), destination.ShortName, modifiedFilename,
                    this._uiConfiguration.AllowSharingEnabled == false ? false : this._uiConfiguration.ShareByDefault, false,
                    this._uiConfiguration.IncludeBranding.IncludeThis || this._uiConfiguration.AddWatermark.IncludeThis, this._uiConfiguration.IncludeGreenScreen, destination.ExportCategory.CategoryId);

                // Now that an upload location exists, the chain is rebuilt with the application
                // strategy in the middle.
                ApplicationRelatedStrategy applicationRelatedStrategy = new ApplicationRelatedStrategy(this.UploadLocation, this._uiConfiguration, this._uiConfiguration.PreferredUiStyle);
                strategies = new Strategy[] { loadingScreenStrategy, applicationRelatedStrategy, navigationCancelStrategy };
                loadingScreen.StrategyChain = new StrategyChain(loadingScreen, strategies, this._uiConfiguration);

                NotifyPropertyChanged("IsADestinationSelected");
                // Shows the loading screen and enables its close-time strategy chains before this
                // dialog is closed.
                loadingScreen.Alert("");
                loadingScreen.EnableWindowClosureStrategyChains();

                this.CloseWindow();
            }
        }

        /// <summary>
        /// Delegates entirely to the callback; nothing here refreshes the list.
        /// </summary>
        void AddADestination() {
            this._productDestinationCallback.CallbackAddNewDestinations();
        }

        /// <summary>
        /// Does nothing when only one destination exists, when the index 0 control is loaded, or
        /// when none is selected. The confirmation text appends the account name after a space.
        /// After a Yes, the destination is removed from the user's account, the list is rebuilt and
        /// a success message is shown.
        /// </summary>
        void RemoveADestination() {
            if(this.Destinations.Count == 1)
                return;

            if(this.LoadedControl == this.Destinations[0].DestinationControlVm)
                return;

            CloudDestinationVm cloudDestinationVm = GetSelectedDestination();
            if(cloudDestinationVm != null) {
                MessageBoxResult messageBoxResult = MessageBox.Show(this._uiConfiguration.DestinationsRemoveConfirmationBodyText + ' ' + cloudDestinationVm.AccountName, "Remove " + cloudDestinationVm.Text + "?", System.Windows.MessageBoxButton.YesNo);
                if(messageBoxResult == MessageBoxResult.Yes) {
                    (this._productDestinationCallback as IAccountClient).RemoveDestinationFromUserAccount(cloudDestinationVm.Destination);
                    this.RefreshDestinations(null, new DestinationsChangedEventArgs());

                    MessageBox.Show(this._uiConfiguration.DestinationsRemoveConfirmationSuccessMessage, "", System.Windows.MessageBoxButton.OK);
                }
            }
        }

        void Cancel() {
            this.CloseWindow();
        }

        public ICommand CancelCommand {
            get {
                return this._cancelCommand;
            }
        }

        public ICommand RemoveADestinationCommand {
            get {
                return this._removeADestinationCommand;
            }
        }

        public ICommand AddADestinationCommand {
            get {
                return this._addADestinationCommand;
            }
        }

        public ICommand ExportCommand {
            get {
                return this._exportCommand;
            }
        }

        public ICommand DestinationSelectedCommand {
            get {
                return this._destinationSelectedCommand;
            }
        }

        /// <summary>
        /// Overload for callers that have no event data; both paths run the same rebuild.
        /// </summary>
        public void RefreshDestinations() {
            this.RefreshDestinations(null, null);
        }

        /// <summary>
        /// Captures the current selection before replacing the collection. It then loads plain
        /// export destinations without a renewal callback, followed by account destinations whose
        /// callback saves the renewed destination through the library client. Only the latter can
        /// renew credentials in place. A new collection is assigned rather than cleared, so the
        /// Destinations notification is raised before the collection is filled.
        /// </summary>
        public void RefreshDestinations(object sender, EventArgs eventArgs) {
            CloudDestinationVm cloudDestinationVm = GetSelectedDestination();

            this.Destinations = new ObservableCollection<CloudDestinationVm>();
            NotifyPropertyChanged("Destinations");
            try {
                foreach(Destination destination in this._servicesProvider.LoadExportDestinations(this._uiConfiguration.ProductName))
                    this.Destinations.Add(new CloudDestinationVm(this._servicesProvider, destination, this._uiConfiguration, new RelayCommand(this.CloseWindow)));
                foreach(Destination destination in this._servicesProvider.LoadExportAccountDestinations(this._uiConfiguration.ProductName))
                    this.Destinations.Add(new CloudDestinationVm(this._servicesProvider, destination, this._uiConfiguration, new RelayCommand(this.CloseWindow), renewed => this._servicesProvider.UpdateDestination(renewed.Destination)));
                // A previous selection found in the new list is selected again. Otherwise the
                // selected flag is cleared and the index 0 control is loaded, which needs at least
                // one destination.
                if(cloudDestinationVm != null)
                    if(this.Destinations.Contains(cloudDestinationVm))
                        this.Destinations[this.Destinations.IndexOf(cloudDestinationVm)].IsSelected = true;
                    else {
                        this.IsADestinationSelected = false;
                        this.LoadedControl = this.Destinations[0].DestinationControlVm;
                    }
            } catch(Exception exception) {
                // Exceptions implementing IDisplayErrorMessage go to the static credential handler
                // along with whatever was loaded so far, and the method returns before the Project
                // Location step. The as-cast yields null for any such exception that is not an
                // UpdateAuthCredentialsException.
                if(exception is IDisplayErrorMessage) {
                    UpdateAuthCredentialsException.HandleAuthCredentialException(exception as ObsaDex.CloudServices.Api.Apis.Errors.UpdateAuthCredentialsException, this.Destinations, this._productDestinationCallback, null);
                    return;
                } else {
                    //show destinations that are still able to contact server
                    this.Destinations.Clear();
                    // This fallback reads ProductName from the callback as IAccountClient, not
                    // from the UI configuration, and reloads only the plain export destinations.
                    foreach(Destination destination in this._servicesProvider.LoadExportDestinations(((IAccountClient)this._productDestinationCallback).ProductName))
                        this.Destinations.Add(new CloudDestinationVm(this._servicesProvider, destination, this._uiConfiguration, new RelayCommand(this.CloseWindow)));
                }
            }

            // Runs only when nothing was selected before the refresh. Index 0 is overwritten, not
            // inserted, by a local Project Location entry whose property changes are relayed as
            // IsADestinationSelected, and its control becomes the loaded one.
            if(this.Destinations.Count > 0 && cloudDestinationVm == null) {
                Destination projectLocation = new Destination(0, "", 0, "",
                    Encoding.UTF8.GetBytes("My Computer")
                    );
                this.Destinations[0] = new CloudDestinationVm(this._servicesProvider, projectLocation, this._uiConfiguration, new RelayCommand(this.CloseWindow));
                this.Destinations[0].PropertyChanged += (_, a) => {
                    NotifyPropertyChanged("IsADestinationSelected");
                };
                this.Destinations[0].Text = "Project Location";
                this.LoadedControl = this.Destinations[0].DestinationControlVm;
            }
        }

        /// <summary>
        /// Detaches from RefreshDestinationsEvent before notifying subscribers, so no refresh
        /// rebuilds the list once closing begins.
        /// </summary>
        public void CloseWindow() {
            this._productDestinationCallback.RefreshDestinationsEvent -= RefreshDestinations;
            if(this.OnCloseWindow != null)
                this.OnCloseWindow(null, new EventArgs());
        }

        /// <summary>
        /// Returns the first entry whose IsSelected is true. It returns null while Destinations is
        /// unset, as during the constructor's first refresh, or when none is selected.
        /// </summary>
        CloudDestinationVm GetSelectedDestination() {
            if(this.Destinations == null)
                return null;

            foreach(CloudDestinationVm cloudDestinationVm in this.Destinations) {
                if(cloudDestinationVm.IsSelected)
                    return cloudDestinationVm;
            }

            return null;
        }

        private readonly ILibraryClient _servicesProvider;
        private readonly IUiConfiguration _uiConfiguration;
        private readonly IProductDestinationCallback _productDestinationCallback;
        readonly String _fileToExport;
        private ICommand _cancelCommand;
        private ICommand _removeADestinationCommand;
        private ICommand _addADestinationCommand;
        private ICommand _exportCommand;
        private ICommand _destinationSelectedCommand;
    }
}
