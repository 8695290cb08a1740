using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.ViewModels;
using SharedLibrary.Product.UI.Windows;
using SharedLibrary.Product.UI.Resources;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.Services.Controllers
{
    /// <summary>
    /// Provides users with a means to download a production from a publish location.
    /// </summary>
    public abstract class DownloadController
    {
        // Private fields
        private readonly IUiConfiguration _uiConfiguration;
        /// <summary>
        /// The dispatcher of the thread that built the controller. Completion is marshalled to it,
        /// so build on the UI thread.
        /// </summary>
        protected readonly Dispatcher _uiDispatcher;

        private ProgressWindowVm _progressWindowVm;
        private PublishDetail _publishDetail;
        private WebClient _webClient;

        /// <summary>
        /// Guards _isDownloading only. One download runs at a time per controller.
        /// </summary>
        private readonly object _lock = new object();
        private bool _isDownloading;

        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        abstract protected void OnDownloadStarted(string originalFileName);
        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        abstract protected void OnDownloadCanceled(string originalFileName);
        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        /// <param name="originalFileName"></param>
        /// <param name="progressPercentage"></param>
        abstract protected void OnDownloadProgressChanged(string originalFileName, int progressPercentage);
        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        /// <param name="originalFileName"></param>
        /// <param name="downloadedFilePath"></param>
        abstract protected void OnDownloadCompleted(string originalFileName, string downloadedFilePath);

        /// <summary>
        /// Constructor allows UiConfiguration to be initialized.
        /// </summary>
        /// <param name="uiConfiguration"></param>
        protected DownloadController(IUiConfiguration uiConfiguration)
        {
            _uiConfiguration = uiConfiguration;
            _uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Provides indication that the controller may be busy.
        /// </summary>
        /// <returns></returns>
        protected bool IsDownloading()
        {
            lock (_lock)
            {
                return _isDownloading;
            }
        }

        /// <summary>
        ///  An internal method to handle the download process.
        /// </summary>
        protected void DownloadAsync(PublishDetail publishDetail)
        {
            // Set state for operation
            lock (_lock)
            {
                // A call made during a download is dropped without notice.
                if (_isDownloading) return;
                _isDownloading = true;
            }

            _publishDetail = publishDetail;

            _progressWindowVm = new ProgressWindowVm
            {
                PublishInProgress = false,
                PublishProgressMessage = Program.DownloadingMessage,
                PublishProgressPercentage = 0
            };
            var progressWindow = new ProgressWindow(_progressWindowVm);
            // Closing the window, by the user or at completion, cancels the client's download.
            progressWindow.Closed += delegate
            {
                CancelCurrentDownload();
            };
            progressWindow.Show();

            // Begin download
            try
            {
                StartDownload();
                // Added after StartDownload's own handler, so the completion work runs before the
                // window closes.
                _webClient.DownloadFileCompleted += delegate
                {
                    progressWindow.Close();
                };
            }
            catch (Exception exception)
            {
                // Clear the flag so a later download can start. Otherwise a failed start would
                // block every later call.
                lock (_lock)
                {
                    _isDownloading = false;
                }
                progressWindow.Close();
                HandleException(exception);
            }
        }

        /// <summary>
        /// Allows caller to cancel a download in progress.
        /// </summary>
        protected void CancelCurrentDownload()
        {
            // Null before the first download. Afterwards it holds the last download's client.
            if (_webClient != null)
                _webClient.CancelAsync();
        }

        private void StartDownload()
        {
            var downloadUrl = _publishDetail.Preview.LocationPath;
            var originalFileName = Path.GetFileName(new Uri(downloadUrl).LocalPath);
            var importedFilePath = Path.Combine(Path.GetTempPath(), originalFileName);

            _webClient = new WebClient();
            _webClient.DownloadProgressChanged += DownloadProgressChanged;
            _webClient.DownloadFileCompleted += delegate(object s, AsyncCompletedEventArgs e)
            {
                // Invoke blocks the raising thread until the UI work is done.
                _uiDispatcher.Invoke(new Action(delegate
                {
                    DownloadWorkCompleted(s, e, importedFilePath);
                }));
            };

            // Set download properties
            OnDownloadStarted(originalFileName);

            // The name is passed as user state and comes back in each event's UserState.
            _webClient.DownloadFileAsync(new Uri(downloadUrl), importedFilePath, originalFileName);
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs eventArgs)
        {
            _progressWindowVm.PublishProgressPercentage = eventArgs.ProgressPercentage;
            OnDownloadProgressChanged(eventArgs.UserState as string, eventArgs.ProgressPercentage);
        }

        private void DownloadWorkCompleted(object sender, AsyncCompletedEventArgs eventArgs, string importedFilePath)
        {
            lock (_lock)
            {
                // Cleared before the callbacks run, so a handler may start the next download.
                _isDownloading = false;
            }

            var originalFileName = eventArgs.UserState as string;
            // A cancelled download reports only OnDownloadCanceled, never OnDownloadCompleted.
            if (eventArgs.Cancelled)
            {
                OnDownloadCanceled(originalFileName);
                return;
            }

            // On error, the exception is handled first. OnDownloadCompleted still follows, with a
            // null path.
            if (eventArgs.Error != null)
                HandleException(eventArgs.Error);

            OnDownloadCompleted(originalFileName, eventArgs.Error == null ? importedFilePath : null);
        }

        /// <summary>
        /// Allow caller to perform exception specific custom handling -- or allow generic handling.
        /// </summary>
        /// <param name="exception"></param>
        protected virtual void HandleException(Exception exception)
        {
            // The default shows a message box. Override to handle errors another way.
            MessageBox.Show(String.Format("{0}\nAttempted Import failed (generic handling of exceptions)\nException: {1}", Program.ReportABugWithAsset, exception != null ? exception.ToString() : "Exception was null"),
                Program.ProductNameWithTrademark, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
