using SharedLibrary.Product.UI.ViewModels;
using System.Windows;

namespace SharedLibrary.Product.UI.Windows {
    public partial class ImportWindow : Window {
        public ImportWindow(ImportWindowVm viewModel) {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
        }

        public ImportWindowVm ViewModel { get; private set; }
    }
}
