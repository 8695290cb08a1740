/*
 * Holds the cloud-side half of a publish/import dialog: a flat list of top-level publish tree
 * items fetched from a library client, plus the single file or folder the user has picked in that
 * tree. LoadRootPublishSummaries must run before anything reads or collapses OpenPublishTreeItems,
 * which stays null until then. It clears the list at once and fills it later on the calling
 * synchronization context. The two selection commands write CurrentFileSelection and
 * CurrentFolderSelection so that at most one stays set. Each change to either raises notifications
 * for derived names such as PublishTreeRowSpan, which the owning view model relays.
 */
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.ValueConverters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Library.Model;


namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// Control for the publish/import UI for a destination (one of our cloud offerings, not including 'My Computer')
    /// </summary>
    public class CloudDestinationControlVm : DestinationControlVm {
        /// <summary>
        /// The import flag picks the filename label text here and, in LoadRootPublishSummaries,
        /// whether files or folders are fetched. exHandler receives credential failures from those
        /// loads.
        /// </summary>
        public CloudDestinationControlVm(bool isImporting, IUiConfiguration uiConfiguration, IAuthCredentialExceptionHandler exHandler) {
            this._isImporting = isImporting;
            this._uiConfiguration = uiConfiguration;
            this._exceptionHandler = exHandler;

            this._filePublishTreeItemSelectedCommand = new RelayCommand<FilePublishVm>(FilePublishTreeItemSelected);
            this._folderPublishTreeItemSelectedCommand = new RelayCommand<FolderPublishVm>(FolderPublishTreeItemSelected);


            if(this._isImporting)
                this.FileNameControlText = this._uiConfiguration.ImportFilenameControlText;
            else
                this.FileNameControlText = this._uiConfiguration.ExportFilenameControlText;

            // The handler listens to this object's own PropertyChanged, so each selection setter
            // sets off a second round of notifications for the names computed from it.
            base.PropertyChanged += (_, eventArgs) => {
                if(eventArgs.PropertyName == "CurrentFileSelection")
                    NotifyPropertyChanged("IsFileSelected");

                if(eventArgs.PropertyName == "CurrentFolderSelection")
                    NotifyPropertyChanged("IsFolderSelected");

                if(eventArgs.PropertyName == "CurrentFileSelection" || eventArgs.PropertyName == "CurrentFolderSelection")
                    NotifyPropertyChanged("PublishTreeRowSpan");
            };
        }

        /// <summary>
        /// Gives the tree two grid rows when nothing is selected and one otherwise: with both
        /// selections null it yields 2, and with a folder selected it yields 1.
        /// </summary>
        public int PublishTreeRowSpan { get { return this.CurrentFileSelection == null && this.CurrentFolderSelection == null ? 2 : 1; } }

        public String FileNameControlText {
            get {
                return this._fileNameControlText;
            }
            set {
                this._fileNameControlText = value;
                NotifyPropertyChanged("FileNameControlText");
            }
        }

        /// <summary>
        /// The setter is private, so only the selection handlers and CollapseAndDeselectAllItems
        /// change it.
        /// </summary>
        public FilePublishVm CurrentFileSelection {
            get {
                return this._currentFileSelection;
            }
            private set {
                this._currentFileSelection = value;
                NotifyPropertyChanged("CurrentFileSelection");
            }
        }

        public FolderPublishVm CurrentFolderSelection {
            get {
                return this._currentFolderSelection;
            }
            private set {
                this._currentFolderSelection = value;
                NotifyPropertyChanged("CurrentFolderSelection");
            }
        }

        /// <summary>
        /// Null until LoadRootPublishSummaries replaces it with a fresh collection.
        /// </summary>
        public ObservableCollection<PublishTreeItemVm> OpenPublishTreeItems {
            get {
                return this._publishTreeItemVms;
            }
            private set {
                this._publishTreeItemVms = value;
                NotifyPropertyChanged("OpenPublishTreeItems");
            }
        }

        /// <summary>
        /// Sets the new folder before clearing the file, so for a moment both selections can be
        /// non-null. CloudDestinationVm's IsFileSelected and IsFolderSelected require the other
        /// side to be null, so they read false during that gap.
        /// </summary>
        void FolderPublishTreeItemSelected(FolderPublishVm selection) {
            this.CurrentFolderSelection = selection;
            this.CurrentFileSelection = null;
        }

        /// <summary>
        /// Mirrors the folder handler: the file is set first and the folder cleared second, and
        /// each step raises its own notification.
        /// </summary>
        void FilePublishTreeItemSelected(FilePublishVm selection) {
            this.CurrentFileSelection = selection;
            this.CurrentFolderSelection = null;
        }

        public ICommand FilePublishTreeItemSelectedCommand {
            get {
                return this._filePublishTreeItemSelectedCommand;
            }
        }
        public ICommand FolderPublishTreeItemSelectedCommand {
            get {
                return this._folderPublishTreeItemSelectedCommand;
            }
        }

        private string _fileNameControlText;
        private FilePublishVm _currentFileSelection;
        private FolderPublishVm _currentFolderSelection;
        private ObservableCollection<PublishTreeItemVm> _publishTreeItemVms;
        private ICommand _filePublishTreeItemSelectedCommand;
        private ICommand _folderPublishTreeItemSelectedCommand;
        private readonly bool _isImporting;
        readonly IUiConfiguration _uiConfiguration;

        readonly IAuthCredentialExceptionHandler _exceptionHandler;

        /// <summary>
        /// Starts an asynchronous load of the destination's top level, identified by its ShortName,
        /// and returns without waiting. The list is replaced with an empty collection first, so the
        /// view clears immediately, and items are appended when the continuation runs. The
        /// continuation is scheduled with TaskScheduler.FromCurrentSynchronizationContext, so this
        /// must be called on a thread that has a synchronization context, normally the UI thread.
        /// Every Add to the ObservableCollection then happens on that thread.
        /// </summary>
        public void LoadRootPublishSummaries(ILibraryClient servicesProvider, Destination destination) {
            this.OpenPublishTreeItems = new ObservableCollection<PublishTreeItemVm>(new List<PublishTreeItemVm>());
            // The same message text fills both title fields of the placeholder entry shown on
            // failure.
            string exceptionMessage = (this._isImporting == true) ? "Unable to load remote files" : "Unable to load remote folders";


            if(this._isImporting)
                servicesProvider.LoadFilesAsync(destination.ShortName).ContinueWith(
                  task => {
                      // On success, each returned summary becomes a file item, in the order the
                      // client returned them.
                      if(task.IsFaulted == false) {
                          IList<PublishSummary> publishSummaries = task.Result;
                          foreach(PublishSummary publishSummary in publishSummaries) {
                              this.OpenPublishTreeItems.Add(new FilePublishVm(servicesProvider, publishSummary));
                          }
                      } else {
                          // On failure, a single placeholder file item with id -1 carries the
                          // error text into the tree instead of leaving it empty.
                          this.OpenPublishTreeItems.Add(new FilePublishVm(servicesProvider, new PublishSummary(-1, exceptionMessage, exceptionMessage, publishTime: DateTime.Now, modifiedDate: DateTime.Now)));
                          // task.Exception is an AggregateException. Only its first inner
                          // exception is checked, and only a credential exception is handed to the
                          // handler.
                          if(task.Exception.InnerException is UpdateAuthCredentialsException)
                              this._exceptionHandler.HandleAuthCredentialException((UpdateAuthCredentialsException)task.Exception.InnerException);
                      }
                  }, TaskScheduler.FromCurrentSynchronizationContext()
              );
            else
                servicesProvider.LoadFoldersAsync(destination.ShortName).ContinueWith(
                   task => {
                       if(task.IsFaulted == false) {
                           IList<PublishSummary> publishSummaries = task.Result;
                           foreach(PublishSummary publishSummary in publishSummaries.Where(publishSummary => {
                               if(publishSummary.Id == 0) // Hide Root folder, which has id = 0
                                   return false;
                               return true;
                           })) {
                               this.OpenPublishTreeItems.Add(new FolderPublishVm(servicesProvider, publishSummary));
                           }

                       } else {
                           // Folder loads show two placeholders, ids -1 and -2, where file loads
                           // show one.
                           this.OpenPublishTreeItems.Add(new FolderPublishVm(servicesProvider, new PublishSummary(-1, exceptionMessage, exceptionMessage, publishTime: DateTime.Now, modifiedDate: DateTime.Now)));
                           this.OpenPublishTreeItems.Add(new FolderPublishVm(servicesProvider, new PublishSummary(-2, exceptionMessage, exceptionMessage, publishTime: DateTime.Now, modifiedDate: DateTime.Now)));
                           if(task.Exception.InnerException is UpdateAuthCredentialsException)
                               this._exceptionHandler.HandleAuthCredentialException((UpdateAuthCredentialsException)task.Exception.InnerException);
                       }
                   }, TaskScheduler.FromCurrentSynchronizationContext()
                );
        }

        /// <summary>
        /// Touches only top-level items whose IsExpanded is false. Each has its children collapsed
        /// recursively, and so does each of its open child items. The loop then runs depth times
        /// over the same unexpanded top-level items, calling CollapseChildren_LimitByDepth; with
        /// depth 0 only the first pass happens. OpenPublishTreeItems must already be loaded.
        /// </summary>
        void CollapsePublishTreeItems(int depth) {
            foreach(PublishTreeItemVm publishTreeItemVm_unexpanded in this.OpenPublishTreeItems.Where(x => x.IsExpanded == false)) {
                publishTreeItemVm_unexpanded.CollapseChildren_Recursive();
                foreach(PublishTreeItemVm publishTreeItemVm in publishTreeItemVm_unexpanded.OpenTreeItems)
                    publishTreeItemVm.CollapseChildren_Recursive();
            }

            for(int i = 0; i < depth; ++i)
                foreach(PublishTreeItemVm publishTreeItemVm in this.OpenPublishTreeItems.Where(x => x.IsExpanded == false))
                    publishTreeItemVm.CollapseChildren_LimitByDepth();
        }

        /// <summary>
        /// Resets the tree: collapses with depth 1 and clears IsSelected on top-level items and
        /// their direct open children only. It then nulls both selections, which raises the row
        /// span and selection notifications.
        /// </summary>
        public void CollapseAndDeselectAllItems() {
            CollapsePublishTreeItems(1);
            foreach(PublishTreeItemVm publishTreeItemVm in this.OpenPublishTreeItems) {
                publishTreeItemVm.IsSelected = false;
                foreach(PublishTreeItemVm publishTreeItemVm_Child in publishTreeItemVm.OpenTreeItems)
                    publishTreeItemVm_Child.IsSelected = false;
            }

            this.CurrentFileSelection = null;
            this.CurrentFolderSelection = null;
        }
    }
}
