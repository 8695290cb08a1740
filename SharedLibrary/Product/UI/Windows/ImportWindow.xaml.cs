/*
 * Binds an ImportWindow to its view model, runs the destination-selected command on every list
 * selection change, and scrolls newly added destinations into view. On OnCloseWindow it calls the
 * view model's CloseWindow and then closes itself.
 */
using SharedLibrary.Product.UI.AttachedBehaviors;
using SharedLibrary.Product.UI.ViewModels;
using System.Windows;

namespace SharedLibrary.Product.UI.Windows {
    public partial class ImportWindow : Window {
        public ImportWindow(ImportWindowVm viewModel) {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
            new ScrollNewItemIntoViewWhenAddedBehavior().Attach(DestinationsItemsControl);
            DestinationsItemsControl.SelectionChanged += (sender, eventArgs) => viewModel.DestinationSelectedCommand.Execute(null);
            viewModel.OnCloseWindow += (sender, eventArgs) => {
                viewModel.CloseWindow();
                Close();
            };
        }

        public string ScreenAssetId { get; set; }

        public ImportWindowVm ViewModel { get; private set; }
    }
}
