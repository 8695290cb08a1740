using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.Services.NativeInterop;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.Resources;
using SharedLibrary.Product.UI.ViewModels;
using SharedLibrary.Product.UI.Windows;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
// ReSharper disable RedundantStringFormatCall

namespace SharedLibrary.Product.Services.Controllers
{
    /// <summary>
    /// Provides users with a means to share a production to a location other than a designated cloud store.
    /// </summary>
    public class ShareController: UploadController, IShareController
    {
        // Private fields
        private readonly IUiConfiguration _uiConfiguration;
        /// <summary>
        /// Created once per controller and shared by the location dialogs, the manage-destinations
        /// dialogs and uploads.
        /// </summary>
        private readonly LibraryClient _libraryClient;

        /// <summary>
        /// Replaced by each SelectShareLocation call. ShareFileToLocation replaces it only when
        /// given a non-null callback.
        /// </summary>
        private IShareProductCallback _shareProductCallback;

        /// <summary>
        /// Target of the upload hooks. ShareFileToLocation creates one without a window if no
        /// dialog has been shown, so the hooks always have something to update.
        /// </summary>
        private ShareLocationWindowVm _shareLocationWindowVm;

        /// <summary>
        /// Constructor allows UiConfiguration to be initialized.
        /// </summary>
        /// <param name="uiConfiguration"></param>
        public ShareController(IUiConfiguration uiConfiguration)
            : base(uiConfiguration)
        {
            _uiConfiguration = uiConfiguration;
            _libraryClient = new LibraryClient(uiConfiguration);
        }

        /// <summary>
        /// Puts up a modal view of the ManageCloudPlacesWindow Dialog with the given parent window.
        /// </summary>
        /// <param name="parentWindow">The parent window of the modal ManageCloudPlacesWindow</param>
        public void ManageCloudPlaces(Window parentWindow)
        {
            // A fresh view model each time, so the dialog loads destinations anew from the shared
            // client.
            var manageDestinationsWindow = new ManageDestinationsWindow(new ManageDestinationsWindowVm(_libraryClient, _uiConfiguration));
            manageDestinationsWindow.Owner = parentWindow;
            manageDestinationsWindow.ShowDialog();
        }

        /// <summary>
        /// Puts up a modal view of the ManageCloudPlacesWindow Dialog with the given parent-window handle.
        /// </summary>
        /// <param name="parentHandle">the parent-window handle of the modal ManageCloudPlacesWindow</param>
        public void ManageCloudPlaces(IntPtr parentHandle)
        {
            var manageDestinationsWindow = new ManageDestinationsWindow(new ManageDestinationsWindowVm(_libraryClient, _uiConfiguration));
            // No Owner here. ShowDialogOnParentHandle parents the dialog to the native handle.
            manageDestinationsWindow.ShowDialogOnParentHandle(parentHandle);
        }

        /// <summary>
        /// Retrieves a bound copy of the CloudPlaces that are available to the customer to share the production to.
        /// </summary>
        /// <returns>List of destinations that can be shared to</returns>
        public List<ICloudPlace> GetCloudPlaces()
        {
            // A new list on every call: changing it does not affect the client. If there are no
            // destinations, the list is empty.
            List<ICloudPlace> cloudPlaces = new List<ICloudPlace>();
            foreach (var destination in _libraryClient.GetDestinations())
                cloudPlaces.Add(new UploadLocation(destination, null));
            return cloudPlaces;
        }

        /// <summary>
        /// Creates a 'ShareLocationViewModel' and puts it up modally parented to the given parent window.
        /// This method will block until the share process has a destination location selected.
        /// The responsibility of the host is ensure the production editor itself is disabled until this method returns.
        /// </summary>
        /// <param name="parentWindow">The parent for the modal share location selection dialog</param>
        /// <param name="shareProductCallback">The callback to use for sharing product.</param>
        /// <returns>False value if no location was picked</returns>
        public bool SelectShareLocation(Window parentWindow, IShareProductCallback shareProductCallback)
        {
            _shareProductCallback = shareProductCallback;

            // Create window and view model
            var shareLocationWindow = new ShareLocationWindow(new ShareLocationWindowVm(_libraryClient, _uiConfiguration));
            // Owning the share dialog keeps it above the host window while it is modal.
            shareLocationWindow.Owner = parentWindow;

            _shareLocationWindowVm = shareLocationWindow.ViewModel;
            // Opened from inside the share dialog and owned by it, so it is modal over the share
            // dialog rather than the host.
            _shareLocationWindowVm.ManageDestinationsEvent += delegate
            {
                var manageDestinationsWindow = new ManageDestinationsWindow(new ManageDestinationsWindowVm(_libraryClient, _uiConfiguration));
                manageDestinationsWindow.Owner = shareLocationWindow;
                // When the manage dialog closes, the share dialog's list is refreshed, so added or
                // removed destinations show up without reopening it.
                manageDestinationsWindow.Closed += _shareLocationWindowVm.RefreshDestinations;
                manageDestinationsWindow.ShowDialog();
            };
            _shareLocationWindowVm.ShareEvent += delegate
            {
                // SelectedSharePlace must be non-null when ShareEvent fires. If the user cancels
                // at the overwrite prompt, Success is left as it was.
                if (!CheckTargetPath(_shareLocationWindowVm.SelectedSharePlace.Name, _shareLocationWindowVm.SelectedSharePlace))
                    return;
                shareLocationWindow.Success = true;
            };
            _shareLocationWindowVm.CancelEvent += delegate
            {
                // Explicit false, so Cancel yields false even if an earlier Share attempt had set
                // Success.
                shareLocationWindow.Success = false;
            };
            
            // Reads ReferencingContext without a null check, so shareProductCallback must not be
            // null here.
            shareLocationWindow.ScreenAssetId = _shareProductCallback.ReferencingContext;

            // Refreshed before the dialog opens so it shows a current destination count.
            _shareLocationWindowVm.UpdateDestinationsCount();
            shareLocationWindow.ShowDialog();
            // Success is set only by the ShareEvent and CancelEvent handlers above while the
            // dialog is open.
            return shareLocationWindow.Success;
        }

        /// <summary>
        /// Creates a 'ShareLocationViewModel' and puts it up modally parented to the given parent window's handle.
        /// This method will block until the share process has a destination location selected.
        /// The responsibility of the host is ensure the production editor itself is disabled until this method returns.
        /// </summary>
        /// <param name="parentHandle">The parent window handle for the modal share location selection dialog</param>
        /// <param name="shareProductCallback">The callback to use for sharing product.</param>
        /// <returns>False value if no location was picked</returns>
        public bool SelectShareLocation(IntPtr parentHandle, IShareProductCallback shareProductCallback)
        {
            _shareProductCallback = shareProductCallback;

            // Create window and view model
            var shareLocationWindow = new ShareLocationWindow(new ShareLocationWindowVm(_libraryClient, _uiConfiguration));

            _shareLocationWindowVm = shareLocationWindow.ViewModel;
            // Same manage/share/cancel wiring as the Window overload. Keep the four
            // SelectShareLocation overloads in step.
            _shareLocationWindowVm.ManageDestinationsEvent += delegate
            {
                var manageDestinationsWindow = new ManageDestinationsWindow(new ManageDestinationsWindowVm(_libraryClient, _uiConfiguration));
                manageDestinationsWindow.Owner = shareLocationWindow;
                manageDestinationsWindow.Closed += _shareLocationWindowVm.RefreshDestinations;
                manageDestinationsWindow.ShowDialog();
            };
            _shareLocationWindowVm.ShareEvent += delegate
            {
                if (!CheckTargetPath(_shareLocationWindowVm.SelectedSharePlace.Name, _shareLocationWindowVm.SelectedSharePlace))
                    return;
                shareLocationWindow.Success = true;
            };
            _shareLocationWindowVm.CancelEvent += delegate
            {
                shareLocationWindow.Success = false;
            };

            // Requires a non-null shareProductCallback, as in the Window overload.
            shareLocationWindow.ScreenAssetId = _shareProductCallback.ReferencingContext;

            _shareLocationWindowVm.UpdateDestinationsCount();
            shareLocationWindow.ShowDialogOnParentHandle(parentHandle);
            return shareLocationWindow.Success;
        }

        /// <summary>
        /// Creates a 'ShareLocationViewModel' and puts it up modally parented to the given parent window.
        /// This method will block until the share process has a destination location selected.
        /// The responsibility of the host is ensure the production editor itself is disabled until this method returns.
        /// </summary>
        /// <param name="parentWindow">The parent for the modal share location selection dialog</param>
        /// <param name="shareProductCallback">The callback to use for sharing product.</param>
        /// <param name="destinationId">The ID of the destination.</param>
        /// <param name="fileToShare">The full path and filename of the file to share, if known.</param>
        /// <returns>False value if no location was picked</returns>
        public bool SelectShareLocation(Window parentWindow, IShareProductCallback shareProductCallback, string destinationId, string fileToShare = null)
        {
            _shareProductCallback = shareProductCallback;

            // Create window and view model
            var shareLocationWindow = new ShareLocationWindow(new ShareLocationWindowVm(_libraryClient, _uiConfiguration, destinationId, fileToShare));
            shareLocationWindow.Owner = parentWindow;

            _shareLocationWindowVm = shareLocationWindow.ViewModel;
            // Same handler wiring as the other overloads. A change to one should be made in all
            // four.
            _shareLocationWindowVm.ManageDestinationsEvent += delegate
            {
                var manageDestinationsWindow = new ManageDestinationsWindow(new ManageDestinationsWindowVm(_libraryClient, _uiConfiguration));
                manageDestinationsWindow.Owner = shareLocationWindow;
                manageDestinationsWindow.Closed += _shareLocationWindowVm.RefreshDestinations;
                manageDestinationsWindow.ShowDialog();
            };
            _shareLocationWindowVm.ShareEvent += delegate
            {
                if (!CheckTargetPath(_shareLocationWindowVm.SelectedSharePlace.Name, _shareLocationWindowVm.SelectedSharePlace))
                    return;
                shareLocationWindow.Success = true;
            };
            _shareLocationWindowVm.CancelEvent += delegate
            {
                shareLocationWindow.Success = false;
            };

            shareLocationWindow.ScreenAssetId = _shareProductCallback.ReferencingContext;

            _shareLocationWindowVm.UpdateDestinationsCount();
            shareLocationWindow.ShowDialog();
            return shareLocationWindow.Success;
        }

        /// <summary>
        /// Creates a 'ShareLocationViewModel' and puts it up modally parented to the given parent window's handle.
        /// This method will block until the share process has a destination location selected.
        /// The responsibility of the host is ensure the production editor itself is disabled until this method returns.
        /// </summary>
        /// <param name="parentHandle">The parent window handle for the modal share location selection dialog</param>
        /// <param name="shareProductCallback">The callback to use for sharing product.</param>
        /// <param name="destinationId">The ID of the destination.</param>
        /// <param name="fileToShare">The full path and filename of the file to share, if known.</param>
        /// <returns>False value if no location was picked</returns>
        public bool SelectShareLocation(IntPtr parentHandle, IShareProductCallback shareProductCallback, string destinationId, string fileToShare = null)
        {
            _shareProductCallback = shareProductCallback;

            // Create window and view model
            var shareLocationWindow = new ShareLocationWindow(new ShareLocationWindowVm(_libraryClient, _uiConfiguration, destinationId, fileToShare));

            _shareLocationWindowVm = shareLocationWindow.ViewModel;
            // Same handler wiring as the other overloads. Only the parenting differs.
            _shareLocationWindowVm.ManageDestinationsEvent += delegate
            {
                var manageDestinationsWindow = new ManageDestinationsWindow(new ManageDestinationsWindowVm(_libraryClient, _uiConfiguration));
                manageDestinationsWindow.Owner = shareLocationWindow;
                manageDestinationsWindow.Closed += _shareLocationWindowVm.RefreshDestinations;
                manageDestinationsWindow.ShowDialog();
            };
            _shareLocationWindowVm.ShareEvent += delegate
            {
                if (!CheckTargetPath(_shareLocationWindowVm.SelectedSharePlace.Name, _shareLocationWindowVm.SelectedSharePlace))
                    return;
                shareLocationWindow.Success = true;
            };
            _shareLocationWindowVm.CancelEvent += delegate
            {
                shareLocationWindow.Success = false;
            };

            shareLocationWindow.ScreenAssetId = _shareProductCallback.ReferencingContext;

            _shareLocationWindowVm.UpdateDestinationsCount();
            shareLocationWindow.ShowDialogOnParentHandle(parentHandle);
            return shareLocationWindow.Success;
        }

        /// <summary>
        /// Shares a filename to destination based by a given selection
        /// The responsibility of the host is ensure the production editor itself is disabled until this method returns.
        /// </summary>
        /// <param name="parentWindow">The parent for the modal share location selection dialog</param>
        /// <param name="productCallback">The callback to use for sharing product.</param>
        /// <param name="destinationId">The ID of the destination.</param>
        /// <param name="fileToShare">The full path and filename of the file to share.</param>
        /// <returns>true if the share would be done (or it would) otherwise false</returns>
        public bool ShareFileToLocation(Window parentWindow, IShareProductCallback productCallback, string destinationId, string fileToShare)
        {
            // The upload starts only when the user confirmed a location. The selection is read
            // from the view model the dialog just used.
            if (!SelectShareLocation(parentWindow, productCallback, destinationId, fileToShare))
                return false;
            // Returns true once the upload has been handed to UploadAsync. The upload's own
            // outcome is reported through the callback hooks.
            ShareFileToLocation(fileToShare, _shareLocationWindowVm.SelectedSharePlace, productCallback);
            return true;
        }

        /// <summary>
        /// Shares a filename to destination based by a given selection
        /// The responsibility of the host is ensure the production editor itself is disabled until this method returns.
        /// </summary>
        /// <param name="parentHandle">The parent window handle for the modal share location selection dialog</param>
        /// <param name="productCallback">The callback to use for sharing product.</param>
        /// <param name="destinationId">The ID of the destination.</param>
        /// <param name="fileToShare">The full path and filename of the file to share.</param>
        /// <returns>true if the share would be done (or it would) otherwise false</returns>
        public bool ShareFileToLocation(IntPtr parentHandle, IShareProductCallback productCallback, string destinationId, string fileToShare)
        {
            if (!SelectShareLocation(parentHandle, productCallback, destinationId, fileToShare))
                return false;
            // Same flow as the Window overload, parented to a native handle instead.
            ShareFileToLocation(fileToShare, _shareLocationWindowVm.SelectedSharePlace, productCallback);
            return true;
        }

        /// <summary>
        ///  Shares a production to the specified upload location..
        /// </summary>
        /// <param name="fileToShare">The full path of a file</param>
        /// <param name="uploadLocation">The upload location for the share</param>
        /// <param name="shareProductCallback">Event Handler to be notified when the upload completes</param>
        public void ShareFileToLocation(String fileToShare, IUploadLocation uploadLocation, IShareProductCallback shareProductCallback)
        {
            // A null callback keeps whatever callback an earlier call stored. The hooks use ?.
            // because none may exist.
            if (shareProductCallback != null)
                _shareProductCallback = shareProductCallback;
            // Reuses the view model from an earlier dialog if there is one. Otherwise it creates a
            // windowless one so the upload hooks have a target.
            if (_shareLocationWindowVm == null)
                _shareLocationWindowVm = new ShareLocationWindowVm(_libraryClient, _uiConfiguration, null, fileToShare);
            UploadAsync(fileToShare, _libraryClient, uploadLocation);
        }

        /// <summary>
        ///  Checks the remote target path before share begins.
        /// </summary>
        public bool CheckTargetPath(string fileToShare, IUploadLocation uploadLocation)
        {
            var isValid = true;
            // Joined with a single '/'. For example, TargetPath "Shared/Reports" and "a.prod" give
            // "Shared/Reports/a.prod". A TargetPath ending in '/' produces a doubled slash.
            var destinationPath = uploadLocation.TargetPath + '/' + fileToShare;
            var blobInfo = _libraryClient.GetBlobInfo(destinationPath);
            // A non-null result means something already exists at that path. If there is none, the
            // result is true with no prompt.
            if (blobInfo != null)
            {
                var message = destinationPath + "\n" + GeneralResources.FileAlreadyExists;
                // Shown on the calling thread, blocking until answered. OK allows overwriting;
                // Cancel makes the result false.
                var messageBoxResult = System.Windows.MessageBox.Show(message, Program.ProductNameWithTrademark, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Warning);
                isValid = messageBoxResult == MessageBoxResult.OK;
            }

            return isValid;
        }

        /// <summary>
        /// Allows caller to Cancel the active share operation.
        /// </summary>
        /// <returns>true if an operation was successfully canceled, otherwise false.</returns>
        public bool CancelShare()
        {
            // Always returns true. It does not report whether an upload was actually running.
            CancelCurrentUpload();
            return true;
        }

        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        /// <param name="targetFileName"></param>
        protected override void OnUploadStarted(string targetFileName)
        {
            // The null-conditional is needed because ShareFileToLocation can run with no callback
            // ever stored.
            _shareProductCallback?.NotifyShareStarted(targetFileName);
            _uiDispatcher.Invoke(new Action(delegate
            {
                _shareLocationWindowVm.ShareInProgress = true;
                // Null ShareSucceeded means "in progress, no result yet".
                _shareLocationWindowVm.ShareSucceeded = null;
                _shareLocationWindowVm.ShareProgressMessage = Program.UploadingMessage;
            }));
        }

        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        /// <param name="targetFileName"></param>
        protected override void OnUploadCanceled(string targetFileName)
        {
            _shareProductCallback?.NotifyShareCanceled(targetFileName);
            _uiDispatcher.Invoke(new Action(delegate
            {
                _shareLocationWindowVm.ShareInProgress = false;
                _shareLocationWindowVm.ShareSucceeded = false;
                _shareLocationWindowVm.ShareProgressMessage = GeneralResources.HaveTheBestDayPossible;
                // The publish button is re-enabled only on cancel. The completion hook leaves it
                // untouched.
                _shareLocationWindowVm.PublishButtonEnabled = true;
            }));
        }

        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        /// <param name="targetFileName"></param>
        /// <param name="progressPercentage"></param>
        protected override void OnUploadProgressChanged(string targetFileName, int progressPercentage)
        {
            _uiDispatcher.Invoke(new Action(delegate
            {
                // Only the percentage changes. The host callback gets no progress notifications.
                _shareLocationWindowVm.ShareProgressPercentage = progressPercentage;
            }));
        }

        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        /// <param name="targetFileName"></param>
        /// <param name="shareUrl"></param>
        protected override void OnUploadCompleted(string targetFileName, string shareUrl)
        {
            // The host gets the URL as returned, even if it is null or empty. Success in the view
            // model is decided separately below.
            _shareProductCallback?.NotifyShareCompleted(targetFileName, shareUrl);
            _uiDispatcher.Invoke(new Action(delegate
            {
                _shareLocationWindowVm.ShareInProgress = false;
                // A null or empty shareUrl counts as failure. The progress message and
                // TargetAssetUrl then keep their previous values.
                if (!String.IsNullOrEmpty(shareUrl))
                {
                    _shareLocationWindowVm.ShareSucceeded = true;
                    _shareLocationWindowVm.ShareProgressMessage = GeneralResources.HaveTheBestDayPossible;
                    _shareLocationWindowVm.TargetAssetUrl = shareUrl;
                }
                else
                {
                    _shareLocationWindowVm.ShareSucceeded = false;
                }
            }));
        }
    }
}
