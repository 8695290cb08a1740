/*
 * Builds the credentials page from a cloud destination view model and holds three pieces of view
 * state: whether the access-denied text is shown, whether the web browser is shown, and whether
 * the browser's progress indicator is showing. Each setter raises its notice under the property's
 * literal name.
 */
using System;
using System.Windows;

namespace SharedLibrary.Product.UI.ViewModels
{
    /// <summary>
    /// The sign-in page a destination whose credentials were refused shows, made for that destination.
    /// </summary>
    public partial class UpdateAuthCredentialsDestinationControlVm
    {
        /// <summary>
        /// A null Url passes a null Uri on; a non-null Url that is not an absolute URI makes new
        /// Uri throw, and construction fails.
        /// </summary>
        public UpdateAuthCredentialsDestinationControlVm(CloudDestinationVm cloudDestinationVm)
            : this(cloudDestinationVm.Destination.Url != null ? new Uri(cloudDestinationVm.Destination.Url) : null, cloudDestinationVm.AccountName)
        {
            ValidationControlVm = new ValidationControlVm();
            // After this subscription, raising OnCredentialsUpdated calls the destination view
            // model's handler.
            OnCredentialsUpdated += cloudDestinationVm.OnCredentialsUpdated;
        }

        public ValidationControlVm ValidationControlVm { get; private set; }

        public Visibility AccessDeniedTextBlockVisibility
        {
            get
            {
                return _accessDeniedTextBlockVisibility;
            }
            set
            {
                _accessDeniedTextBlockVisibility = value;
                OnPropertyChanged("AccessDeniedTextBlockVisibility");
            }
        }

        public Visibility IsWebBrowserVisibile
        {
            get
            {
                return _isWebBrowserVisibile;
            }
            set
            {
                _isWebBrowserVisibile = value;
                OnPropertyChanged("IsWebBrowserVisibile");
            }
        }

        public bool IsWebBrowserProgressShowing
        {
            get
            {
                return _isWebBrowserProgressShowing;
            }
            set
            {
                _isWebBrowserProgressShowing = value;
                OnPropertyChanged("IsWebBrowserProgressShowing");
            }
        }

        /// <summary>
        /// Both start Collapsed, so neither the access-denied text nor the browser shows until a
        /// setter changes them.
        /// </summary>
        private Visibility _accessDeniedTextBlockVisibility = Visibility.Collapsed;
        private Visibility _isWebBrowserVisibile = Visibility.Collapsed;
        private bool _isWebBrowserProgressShowing;
    }
}
