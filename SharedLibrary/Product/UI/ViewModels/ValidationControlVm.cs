/*
 * Decides whether the first destination picker has a usable selection and exposes the result as
 * IsValid, which only Validate can set. RetryValidationCommand runs Validate again. IsValid keeps
 * its last result until Validate is called.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace SharedLibrary.Product.UI.ViewModels {
    /// <summary>
    /// Checks that the picked destination can be published to (it holds the account's credentials).
    /// </summary>
    public class ValidationControlVm : ViewModelBase {
        public ValidationControlVm() {
            this._retryValidationCommand = new RelayCommand(Validate);
        }

        public ObservableCollection<PublishDestinationPickerVm> PublishDestinations { get; set; }

        public PublishDestinationPickerVm PublishDestinationPickerVm {
            get {
                // Only the first picker counts; a null or empty collection gives null.
                return this.PublishDestinations == null ? null : this.PublishDestinations.FirstOrDefault();
            }
        }

        bool _isValid;
        public bool IsValid {
            get {
                return this._isValid;
            }
            private set {
                this._isValid = value;
                NotifyPropertyChanged("IsValid");
            }
        }

        public ICommand RetryValidationCommand {
            get {
                return this._retryValidationCommand;
            }
        }

        public void Validate() {
            PublishDestinationPickerVm picker = this.PublishDestinationPickerVm;
            // Valid needs a picker, a selected destination and an access token of length above
            // zero; if any of these is missing, the result is false.
            this.IsValid = picker != null && picker.SelectedDestination != null
                && picker.SelectedDestination.AccessToken != null && picker.SelectedDestination.AccessToken.Length > 0;
        }

        readonly ICommand _retryValidationCommand;
    }
}
