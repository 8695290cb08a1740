using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.Services.NativeInterop;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.ViewModels;
using SharedLibrary.Product.UI.Windows;
using ObsaDex.CloudServices.Api;
using SharedLibrary.Product.UI.Resources;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using File = System.IO.File;

namespace SharedLibrary.Product.Services.Controllers
{
    /// <summary>
    /// Provides users with a means to import a new production to their local system from a cloud store.
    /// </summary>
    public class ImportController: DownloadController, IImportController
    {
        // Private fields
        private readonly IUiConfiguration _uiConfiguration;
        /// <summary>
        /// Created once per controller and shared by every import dialog and download it starts.
        /// </summary>
        private readonly LibraryClient _libraryClient;

        private IImportProductCallback _importProductCallback;
        private IProductDestinationCallback _productDestinationCallback;

        /// <summary>
        /// View model of the most recently shown import dialog. The download hooks write to it, so
        /// they rely on ImportFile having run first.
        /// </summary>
        private ImportWindowVm _importWindowVm;

        /// <summary>
        /// Constructor allows UiConfiguration to be initialized.
        /// </summary>
        /// <param name="uiConfiguration"></param>
        public ImportController(IUiConfiguration uiConfiguration)
            : base(uiConfiguration)
        {
            _uiConfiguration = uiConfiguration;
            _libraryClient = new LibraryClient(uiConfiguration);
        }

        /// <summary>
        /// Creates a 'window' view model and puts it up modally parented to the given parent window.
        /// This method will block until the import dialog is closed.
        /// The responsibility of the host is ensure the production editor itself is disabled until this method returns.
        /// </summary>
        /// <param name="parentWindow">The parent for the modal import dialog</param>
        /// <param name="importProductCallback">The callback reference to use for callbacks.</param>
        /// <param name="productDestinationCallback">The callback to use for Production Destination 'Management'.</param>
        /// <returns>False value if the import did not complete successfully</returns>
        public bool ImportFile(Window parentWindow, IImportProductCallback importProductCallback, IProductDestinationCallback productDestinationCallback)
        {
            _importProductCallback = importProductCallback;
            _productDestinationCallback = productDestinationCallback;

            var importWindow = new ImportWindow(new ImportWindowVm(_libraryClient, _uiConfiguration, productDestinationCallback));
            importWindow.Owner = parentWindow;

            _importWindowVm = importWindow.ViewModel;
            // The download is started from the close event rather than after ShowDialog returns.
            // Each call subscribes on a new view model, so handlers never pile up on one instance.
            _importWindowVm.OnCloseWindow += OnImportWindowClosing;

            // Read from the callback without a null check, so importProductCallback must not be
            // null.
            importWindow.ScreenAssetId = _importProductCallback.ReferencingContext;

            // Refreshed before the dialog opens so it shows a current destination count.
            _importWindowVm.UpdateDestinationsCount();
            importWindow.ShowDialog();
            // A null ImportSucceeded (no result yet) is reported as false.
            return _importWindowVm.ImportSucceeded == true;
        }

        /// <summary>
        /// Creates a 'window' view model and puts it up modally on the same thread as the given parent window's handle.
        /// This method will block until the import dialog is closed.
        /// The responsibility of the host is ensure the production editor itself is disabled until this method returns.
        /// </summary>
        /// <param name="parentHandle">The parent window handle for the modal import dialog</param>
        /// <param name="importProductCallback">The callback reference to use for callbacks.</param>
        /// <param name="productDestinationCallback">The callback to use for Production Destination 'Management'.</param>
        /// <returns>False value if the import did not complete successfully</returns>
        public bool ImportFile(IntPtr parentHandle, IImportProductCallback importProductCallback, IProductDestinationCallback productDestinationCallback)
        {
            _importProductCallback = importProductCallback;
            _productDestinationCallback = productDestinationCallback;

            var importWindow = new ImportWindow(new ImportWindowVm(_libraryClient, _uiConfiguration, productDestinationCallback));

            _importWindowVm = importWindow.ViewModel;
            _importWindowVm.OnCloseWindow += OnImportWindowClosing;

            importWindow.ScreenAssetId = _importProductCallback.ReferencingContext;

            _importWindowVm.UpdateDestinationsCount();
            // No Owner is set here. ShowDialogOnParentHandle parents the dialog to the native
            // handle.
            importWindow.ShowDialogOnParentHandle(parentHandle);
            return _importWindowVm.ImportSucceeded == true;
        }

        /// <summary>
        /// Starts the download of the picked file when the import window closes with Import.
        /// </summary>
        private void OnImportWindowClosing(object sender, EventArgs eventArgs)
        {
            // Any other EventArgs type yields null and is ignored, so no download starts.
            var importWindowEventArgs = eventArgs as ImportWindowEventArgs;
            // Downloads only when the user pressed Ok and a publish detail was picked. Closing any
            // other way does nothing.
            if (importWindowEventArgs != null && importWindowEventArgs.Button == ImportWindowEventArgs.ButtonType.Ok && _importWindowVm.PublishDetail != null)
                DownloadAsync(_importWindowVm.PublishDetail);
        }

        /// <summary>
        /// Allows caller to Cancel the active import operation.
        /// </summary>
        public void CancelImport()
        {
            // Unlike the other controllers' cancel methods, this returns nothing. The outcome
            // arrives through OnDownloadCanceled.
            CancelCurrentDownload();
        }

        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        protected override void OnDownloadStarted(string originalFileName)
        {
            // No null check: the hooks assume ImportFile stored a non-null callback before any
            // download began.
            _importProductCallback.NotifyImportStarted(originalFileName);
            _uiDispatcher.Invoke(new Action(delegate
            {
                _importWindowVm.ImportInProgress = true;
                _importWindowVm.ImportSucceeded = null;
                // Null ImportSucceeded means "in progress, no result yet".
                _importWindowVm.ImportProgressMessage = Program.DownloadingMessage;
            }));
        }

        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        /// <param name="originalFileName"></param>
        protected override void OnDownloadCanceled(string originalFileName)
        {
            _importProductCallback.NotifyImportCanceled(originalFileName);
            _uiDispatcher.Invoke(new Action(delegate
            {
                _importWindowVm.ImportInProgress = false;
                _importWindowVm.ImportSucceeded = false;
                // Cancel uses the same message as a successful completion. ImportSucceeded = false
                // distinguishes them.
                _importWindowVm.ImportProgressMessage = GeneralResources.HaveTheBestDayPossible;
            }));
        }

        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        /// <param name="originalFileName"></param>
        /// <param name="progressPercentage"></param>
        protected override void OnDownloadProgressChanged(string originalFileName, int progressPercentage)
        {
            _uiDispatcher.Invoke(new Action(delegate
            {
                // Only the percentage changes here. The host callback gets no progress
                // notifications.
                _importWindowVm.ImportProgressPercentage = progressPercentage;
            }));
        }

        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        /// <param name="originalFileName"></param>
        /// <param name="downloadedFilePath"></param>
        protected override void OnDownloadCompleted(string originalFileName, string downloadedFilePath)
        {
            // The host is notified before the file is checked. The callback fires even if the
            // download left no file.
            _importProductCallback.NotifyImportCompleted(originalFileName);
            _uiDispatcher.Invoke(new Action(delegate
            {
                _importWindowVm.ImportInProgress = false;
                // Success is judged by whether the downloaded file exists on disk. If it is
                // missing, this counts as a failure and the progress message is left unchanged.
                if (File.Exists(downloadedFilePath))
                {
                    _importWindowVm.ImportSucceeded = true;
                    _importWindowVm.ImportProgressMessage = GeneralResources.HaveTheBestDayPossible;
                }
                else
                {
                    _importWindowVm.ImportSucceeded = false;
                }
            }));
        }
    }
}
