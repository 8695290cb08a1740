/*
 * Binds the share-location window to its view model, runs DestinationSelectedCommand on each list
 * selection change and closes on OnCloseWindow. Success and ScreenAssetId are plain settable
 * properties for callers.
 */
using SharedLibrary.Product.UI.ViewModels;
using System.Windows;

namespace SharedLibrary.Product.UI.Windows {
    public partial class ShareLocationWindow : Window {
        public ShareLocationWindow(ShareLocationWindowVm viewModel) {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
            DestinationsItemsControl.SelectionChanged += (sender, eventArgs) => viewModel.DestinationSelectedCommand.Execute(null);
            viewModel.OnCloseWindow += (sender, eventArgs) => Close();
        }

        public bool Success { get; set; }

        public string ScreenAssetId { get; set; }

        public ShareLocationWindowVm ViewModel { get; private set; }
    }
}
