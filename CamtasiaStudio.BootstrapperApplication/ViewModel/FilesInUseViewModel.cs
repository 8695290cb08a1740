/*
 * Shows the files held open during setup and records whether to retry or to ignore them.
 */
namespace CSBA.ViewModel
{
    using System.Collections.Generic;
    using CSBA.Interfaces;
    using WPFCommonViewModel.ViewModel;

    /// <summary>
    /// View model of the files-in-use window
    /// </summary>
    public class FilesInUseViewModel : ViewModelBase
    {
        private FilesInUseOption _filesInUseOption;

        public FilesInUseViewModel(ICamtasiaBootstrapperApplication bootstrapper, IList<string> files)
        {
            // The list is kept as given and is not copied.
            Files = files;
        }

        public IList<string> Files { get; private set; }

        /// <summary>
        /// Starts as Retry, the enum's zero value, until the user picks the other option.
        /// </summary>
        public FilesInUseOption FilesInUseOption
        {
            get { return _filesInUseOption; }
            set { SetProperty(ref _filesInUseOption, value, "FilesInUseOption"); }
        }
    }
}
