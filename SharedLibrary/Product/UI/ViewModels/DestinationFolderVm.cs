namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// The folder of a destination a production is published into (none: the destination's root).
    /// </summary>
    public class DestinationFolderVm : ViewModelBase {
        string _folderName;
        public string FolderName {
            get {
                return this._folderName;
            }
            set {
                // Every set raises a FolderName change notice, even when the new name equals the
                // old one.
                this._folderName = value;
                NotifyPropertyChanged("FolderName");
            }
        }
    }
}
