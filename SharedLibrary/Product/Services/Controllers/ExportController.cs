using System;
using System.Windows;
using System.Windows.Threading;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.Services.NativeInterop;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.ViewModels;
using SharedLibrary.Product.UI.Windows;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using SharedLibrary.Product.UI.Resources;
// ReSharper disable RedundantStringFormatCall

namespace SharedLibrary.Product.Services.Controllers
{
    /// <summary>
    /// Provides users with a means to publish a production to a cloud store.
    /// </summary>
    public class ExportController: UploadController, IExportController
    {
        // Private fields
        private readonly IUiConfiguration _uiConfiguration;
        /// <summary>
        /// One client per controller, shared by every dialog view model and every upload this
        /// controller starts.
        /// </summary>
        private readonly ILibraryClient _libraryClient;

        /// <summary>
        /// Replaced on each ExportFile call. The upload hooks below always report to the callback
        /// from the most recent call.
        /// </summary>
        private IExportProductCallback _exportProductCallback;
        private IProductDestinationCallback _productDestinationCallback;

        /// <summary>
        /// View model of the most recently shown export dialog. The upload hooks write to it, so
        /// they rely on ExportFile having run first; before that it is null.
        /// </summary>
        private ExportWindowVm _exportWindowVm;

        /// <summary>
        /// Constructor allows UiConfiguration to be initialized.
        /// </summary>
        /// <param name="uiConfiguration"></param>
        public ExportController(IUiConfiguration uiConfiguration)
            : base(uiConfiguration)
        {
            _uiConfiguration = uiConfiguration;
            _libraryClient = new LibraryClient(uiConfiguration);
        }

        /// <summary>
        /// Creates a 'window' view model and puts it up modally parented to the given parent window.
        /// This method will block until the export dialog is closed.
        /// The responsibility of the host is ensure the production editor itself is disabled until this method returns.
        /// </summary>
        /// <param name="parentWindow">The parent for the modal export dialog</param>
        /// <param name="fileToExport">The full path and filename of the file to export</param>
        /// <param name="exportProductCallback">The callback reference to use for callbacks</param>
        /// <param name="productDestinationCallback">The callback to use for Production Destination 'Management'.</param>
        /// <returns>False value if the export did not complete successfully</returns>
        public bool ExportFile(Window parentWindow, String fileToExport, IExportProductCallback exportProductCallback, IProductDestinationCallback productDestinationCallback)
        {
            // Stored before the dialog opens so the upload hooks, which read these fields, see the
            // callbacks for this export.
            _exportProductCallback = exportProductCallback;
            _productDestinationCallback = productDestinationCallback;

            var exportWindow = new ExportWindow(new ExportWindowVm(_libraryClient, _uiConfiguration, fileToExport, productDestinationCallback));
            exportWindow.Owner = parentWindow;

            // Kept in a field, not a local, because the upload hooks update this view model after
            // ShowDialog has returned.
            _exportWindowVm = exportWindow.ViewModel;

            // Refreshed before ShowDialog so the dialog opens with a current destination count.
            _exportWindowVm.UpdateDestinationsCount();
            exportWindow.ShowDialog();
            // A null UploadLocation means the dialog closed without a destination, so no upload is
            // started.
            if (_exportWindowVm.UploadLocation != null)
                UploadAsync(fileToExport, _libraryClient, _exportWindowVm.UploadLocation);
            // ExportSucceeded is tri-state. A null value (no result recorded yet) is reported as
            // false, the same as a failure.
            return _exportWindowVm.ExportSucceeded == true;
        }

        /// <summary>
        /// Creates a 'window' view model and puts it up modally on the same thread as the given parent window's handle.
        /// This method will block until the export dialog is closed.
        /// The responsibility of the host is ensure the production editor itself is disabled until this method returns.
        /// </summary>
        /// <param name="parentHandle">The parent window handle for the modal export dialog</param>
        /// <param name="fileToExport">The full path and filename of the file to export</param>
        /// <param name="exportProductCallback">The callback reference to use for callbacks</param>
        /// <param name="productDestinationCallback">The callback to use for Production Destination 'Management'.</param>
        /// <returns>False value if the export did not complete successfully</returns>
        public bool ExportFile(IntPtr parentHandle, String fileToExport, IExportProductCallback exportProductCallback, IProductDestinationCallback productDestinationCallback)
        {
            _exportProductCallback = exportProductCallback;
            _productDestinationCallback = productDestinationCallback;

            var exportWindow = new ExportWindow(new ExportWindowVm(_libraryClient, _uiConfiguration, fileToExport, productDestinationCallback));

            _exportWindowVm = exportWindow.ViewModel;

            _exportWindowVm.UpdateDestinationsCount();
            // No Owner is set in this overload. ShowDialogOnParentHandle handles the parenting to
            // the native handle.
            exportWindow.ShowDialogOnParentHandle(parentHandle);
            if (_exportWindowVm.UploadLocation != null)
                UploadAsync(fileToExport, _libraryClient, _exportWindowVm.UploadLocation);
            return _exportWindowVm.ExportSucceeded == true;
        }

        /// <summary>
        /// Allows caller to Cancel the active export operation.
        /// </summary>
        /// <returns>true if the operation was successfully canceled, otherwise false.</returns>
        public bool CancelExport()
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
            // The host is notified on the calling thread. Only the view-model changes are sent
            // through _uiDispatcher, because bound properties must change on the UI thread.
            _exportProductCallback.NotifyExportStarted(targetFileName);
            _uiDispatcher.Invoke(new Action(delegate
            {
                _exportWindowVm.ExportInProgress = true;
                // Null marks "in progress, no result yet", as distinct from true or false.
                _exportWindowVm.ExportSucceeded = null;
                _exportWindowVm.ExportProgressMessage = Program.UploadingMessage;
            }));
        }

        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        /// <param name="targetFileName"></param>
        protected override void OnUploadCanceled(string targetFileName)
        {
            _exportProductCallback.NotifyExportCanceled(targetFileName);
            _uiDispatcher.Invoke(new Action(delegate
            {
                _exportWindowVm.ExportInProgress = false;
                _exportWindowVm.ExportSucceeded = false;
                // Cancel shows the same closing message as a successful completion.
                // ExportSucceeded = false is what tells them apart.
                _exportWindowVm.ExportProgressMessage = GeneralResources.HaveTheBestDayPossible;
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
                // Only the percentage changes here. The host callback gets no progress
                // notifications.
                _exportWindowVm.ExportProgressPercentage = progressPercentage;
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
            // The host is told the export completed even when no share URL came back. Success is
            // decided separately below.
            _exportProductCallback.NotifyExportCompleted(targetFileName);
            _uiDispatcher.Invoke(new Action(delegate
            {
                _exportWindowVm.ExportInProgress = false;
                // A null or empty shareUrl counts as failure. In that case the progress message
                // and ExportDestinationUrl keep their previous values.
                if (!String.IsNullOrEmpty(shareUrl))
                {
                    _exportWindowVm.ExportSucceeded = true;
                    _exportWindowVm.ExportProgressMessage = GeneralResources.HaveTheBestDayPossible;
                    _exportWindowVm.ExportDestinationUrl = shareUrl;
                }
                else
                {
                    _exportWindowVm.ExportSucceeded = false;
                }
            }));
        }
    }
}
