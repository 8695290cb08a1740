/*
 * Code-behind that drives an embedded browser for adding a destination. When a view model arrives,
 * the browser opens its SourceUri, and each completed navigation writes the reached address back
 * to the view model's TargetUri.
 */
using System.Windows;
using System.Windows.Controls;
using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.UserControls
{
    /// <summary>
    ///     Interaction logic for NewDestinationControl.xaml
    /// </summary>
    public partial class NewDestinationControl : UserControl
    {
        public NewDestinationControl()
        {
            InitializeComponent();
            DataContextChanged += (sender, eventArgs) =>
            {
                // Navigation starts only once a view model with a source address is set.
                if (ViewModel != null && ViewModel.SourceUri != null)
                {
                    Browser.Navigate(ViewModel.SourceUri);
                }
            };
            // Runs on every navigation, so TargetUri tracks the latest page reached.
            Browser.Navigated += (sender, eventArgs) => ViewModel.TargetUri = eventArgs.Uri;
        }

        public NewDestinationControlVm ViewModel => (NewDestinationControlVm)DataContext;
    }
}
