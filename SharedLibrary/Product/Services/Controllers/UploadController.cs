using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.ViewModels;
using SharedLibrary.Product.UI.Windows;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Clients.Upload;
using SharedLibrary.Product.UI.Resources;

namespace SharedLibrary.Product.Services.Controllers
{
    /// <summary>
    /// Provides users with a means to upload a production to a publish location.
    /// </summary>
    public abstract class UploadController
    {
        // Private fields
        private readonly IUiConfiguration _uiConfiguration;
        /// <summary>
        /// Captured at construction so worker threads can push view-model changes back to the
        /// thread that owns the progress window.
        /// </summary>
        protected readonly Dispatcher _uiDispatcher;

        /// <summary>
        /// Set by UploadAsync before the worker starts, then read from the upload and publish
        /// threads.
        /// </summary>
        private ILibraryClient _libraryClient;

        private IUploadLocation _uploadLocation;

        private ProgressWindowVm _progressWindowVm;
        /// <summary>
        /// Kept so the progress handler and the publish step can reach the uploaded file and its
        /// Path.
        /// </summary>
        private Task<ObsaDexFile> _solvofenFileTask;
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Guards both flags below; at most one of them is true at a time.
        /// </summary>
        private readonly object _lock = new object();
        private bool _isUploading;
        private bool _isPublishing;

        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        abstract protected void OnUploadStarted(string targetFileName);
        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        abstract protected void OnUploadCanceled(string targetFileName);
        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        /// <param name="targetFileName"></param>
        /// <param name="progressPercentage"></param>
        abstract protected void OnUploadProgressChanged(string targetFileName, int progressPercentage);
        /// <summary>
        /// Performs property updates based on state.
        /// This method is thread-safe.
        /// </summary>
        /// <param name="targetFileName"></param>
        /// <param name="shareUrl"></param>
        abstract protected void OnUploadCompleted(string targetFileName, string shareUrl);

        /// <summary>
        /// Constructor allows UiConfiguration to be initialized.
        /// </summary>
        /// <param name="uiConfiguration"></param>
        protected UploadController(IUiConfiguration uiConfiguration)
        {
            _uiConfiguration = uiConfiguration;
            // CurrentDispatcher belongs to the calling thread, so the controller must be
            // constructed on the UI thread that shows the progress window.
            _uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Provides indication that the controller may be busy.
        /// </summary>
        /// <returns></returns>
        protected bool IsUploading()
        {
            lock (_lock)
            {
                return _isUploading;
            }
        }

        /// <summary>
        /// Provides indication that the controller may be busy.
        /// </summary>
        /// <returns></returns>
        protected bool IsPublishing()
        {
            lock (_lock)
            {
                return _isPublishing;
            }
        }

        /// <summary>
        ///  An internal method to handle the upload process.  Should be called directly by caller.
        /// </summary>
        protected void UploadAsync(String fileToUpload, ILibraryClient libraryClient, IUploadLocation uploadLocation)
        {
            _libraryClient = libraryClient;
            _uploadLocation = uploadLocation;

            _progressWindowVm = new ProgressWindowVm
            {
                PublishInProgress = false,
                PublishProgressMessage = Program.UploadingMessage,
                PublishProgressPercentage = 0
            };
            var progressWindow = new ProgressWindow(_progressWindowVm);
            // Completion and failure set CanCancel to false before closing the window, so only a
            // user close while the upload is cancelable reports a cancel.
            progressWindow.Closed += delegate
            {
                if (!progressWindow.ViewModel.CanCancel)
                    return;
                CancelCurrentUpload();
                OnUploadCanceled(fileToUpload);
            };
            progressWindow.Show();

            // A new source for each upload; the same token also goes to the library upload, so
            // cancelling stops the transfer as well as an unstarted task.
            _cancellationTokenSource = new CancellationTokenSource();
            // Nothing observes this task; DoStorageUploadWork catches its own exceptions and
            // reports them itself.
            Task.Factory.StartNew(() => DoStorageUploadWork(fileToUpload), _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Allows caller to cancel an upload in progress.
        /// </summary>
        protected void CancelCurrentUpload()
        {
            // Null until the first upload has been started.
            if (_cancellationTokenSource != null)
                _cancellationTokenSource.Cancel();
        }

        private void DoStorageUploadWork(string fileToUpload)
        {
            // Set state for operation
            lock (_lock)
            {
                // A request that arrives while an upload or publish is running is dropped without
                // any callback.
                if (_isUploading || _isPublishing) return;
                _isUploading = true;
            }

            // Set upload properties
            OnUploadStarted(fileToUpload);

            // Begin upload
            try
            {
                var solvofenFileTask = _libraryClient.UploadFileAsync(fileToUpload, _uploadLocation, _cancellationTokenSource.Token);
                _solvofenFileTask = solvofenFileTask;
                solvofenFileTask.Result.LocalFilePath = fileToUpload;
                while (solvofenFileTask.Status != TaskStatus.Running && solvofenFileTask.Status < TaskStatus.Running) { }
                solvofenFileTask.Wait();
                // Subscribe before the resumable upload starts so that early progress reports
                // still arrive.
                solvofenFileTask.Result.UploadProgressChanged += StorageUploadProgressChanged;
                // Blocks this worker thread until the transfer ends; a failure arrives as an
                // exception and goes to the catch below.
                solvofenFileTask.Result.UploadResumableAsync().Wait();
                // Publishing starts only after the transfer has finished without throwing.
                StorageUploadWorkCompleted();
            }
            catch (Exception exception)
            {
                lock (_lock)
                {
                    _isUploading = false;
                }
                // Invoke is synchronous, so the window is closed before any error message is
                // shown.
                _uiDispatcher.Invoke(new Action(delegate
                {
                    _progressWindowVm.CanCancel = false;
                    _progressWindowVm.CloseWindow();
                }));
                // A failure after cancellation is taken as the result of that cancellation and is
                // not reported.
                if (!_cancellationTokenSource.IsCancellationRequested)
                    HandleException(exception);
            }
        }

        private void WaitOnFileTask()
        {
            _solvofenFileTask.Wait();
            if (!_solvofenFileTask.IsCanceled)
            {
                // The asset is published with isPublished false; the share location is the
                // preview's path, or null when there is no detail or no preview.
                const bool isPublished = false;
                var publishDetail = _libraryClient.PublishAsset(_solvofenFileTask.Result, _uploadLocation, isPublished);
                string shareLocation = null;
                if (publishDetail != null)
                    shareLocation = (publishDetail.Preview != null) ? publishDetail.Preview.LocationPath : null;
                OnUploadCompleted(_solvofenFileTask.Result.Path, shareLocation);
            }
            else
                OnUploadCanceled(_solvofenFileTask.Result.Path);
        }

        private void StorageUploadProgressChanged(object sender, UploadProgressEventArgs eventArgs)
        {
            // Progress is scaled by 100 and truncated, so 0.456 reports 45.
            OnUploadProgressChanged(_solvofenFileTask.Result.Path, (int) (eventArgs.Progress*100));
        }

        private void StorageUploadWorkCompleted()
        {
            // Both flags change under one lock, so no caller sees both false in between and starts
            // a second upload.
            lock (_lock)
            {
                _isUploading = false;
                _isPublishing = true;
            }

            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoPublishWork;
            backgroundWorker.ProgressChanged += PublishProgressChanged;
            backgroundWorker.RunWorkerCompleted += PublishWorkCompleted;
            backgroundWorker.RunWorkerAsync();

            // Resets the window from upload progress to publish progress.
            _uiDispatcher.Invoke(new Action(delegate
            {
                _progressWindowVm.PublishInProgress = false;
                _progressWindowVm.PublishProgressMessage = Program.PublishingMessage;
                _progressWindowVm.PublishProgressPercentage = 0;
            }));
        }

        private void DoPublishWork(object sender, DoWorkEventArgs eventArgs)
        {
            // Parent the sender as it could be any worker thread, not just the publish background worker.
            var worker = sender as BackgroundWorker;

            if (worker == null)
                throw new InvalidOperationException("Unable to publish.");

            // The publish bar shows 25 before publishing and 75 after, then the window closes on
            // completion.
            worker.ReportProgress(25);

            // Attempt to publish the uploaded asset to your gallery
            WaitOnFileTask();

            if (worker.CancellationPending)
                eventArgs.Cancel = true;

            worker.ReportProgress(75);
        }

        private void PublishProgressChanged(object sender, ProgressChangedEventArgs eventArgs)
        {
            _progressWindowVm.PublishProgressPercentage = eventArgs.ProgressPercentage;
        }

        /// <summary>
        /// Runs after DoPublishWork even when it threw; Error then holds that exception.
        /// </summary>
        private void PublishWorkCompleted(object sender, RunWorkerCompletedEventArgs eventArgs)
        {
            lock (_lock)
            {
                _isPublishing = false;
            }

            // Published or failed: nothing is left to cancel, so the progress window closes as the download's does.
            _uiDispatcher.Invoke(new Action(delegate
            {
                _progressWindowVm.CanCancel = false;
                _progressWindowVm.CloseWindow();
            }));
            if (eventArgs.Error != null)
                HandleException(eventArgs.Error);
        }

        /// <summary>
        /// Allow caller to perform exception specific custom handling -- or allow generic handling.
        /// </summary>
        /// <param name="exception"></param>
        protected virtual void HandleException(Exception exception)
        {
            // A null exception still produces a message, with placeholder text in place of the
            // details.
            if (exception != null)
            {
                MessageBox.Show(String.Format("{0}\nAttempted Export failed (generic handling of exceptions)\nException: {1}", Program.ReportABugWithAsset, exception),
                    GeneralResources.ExportError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                MessageBox.Show(String.Format("{0}\nAttempted Export failed (generic handling of exceptions)\nException: {1}", Program.ReportABugWithAsset, "Exception was null"),
                    GeneralResources.ExportError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
