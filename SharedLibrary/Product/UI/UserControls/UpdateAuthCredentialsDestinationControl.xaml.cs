using System;
using System.Windows.Controls;
using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.UserControls
{
    /// <summary>
    /// Interaction logic for UpdateAuthCredentialsDestinationControl.xaml
    /// </summary>
    public partial class UpdateAuthCredentialsDestinationControl : UserControl
    {
        // The destination's sign-in page, under its address; it comes back to that address with the new tokens.
        private const string SignInUriComponent = "/SignIn";

        public UpdateAuthCredentialsDestinationControl()
        {
            InitializeComponent();
            // This runs each time the browser becomes visible, so the sign-in page reloads on
            // every showing. The trailing slash is trimmed so the joined address has exactly one
            // slash before SignIn.
            Browser.IsVisibleChanged += (sender, eventArgs) =>
            {
                if (Browser.IsVisible && ViewModel != null && ViewModel.TargetUri != null)
                {
                    Browser.Navigate(new Uri(ViewModel.TargetUri.AbsoluteUri.TrimEnd('/') + SignInUriComponent));
                }
            };
            // SourceUri follows every page reached and ends at the address the sign-in redirects
            // back to.
            Browser.Navigated += (sender, eventArgs) => ViewModel.SourceUri = eventArgs.Uri;
        }

        public UpdateAuthCredentialsDestinationControlVm ViewModel => (UpdateAuthCredentialsDestinationControlVm)DataContext;
    }
}
