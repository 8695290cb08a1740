using SharedLibrary.Product.UI.ViewModels;
using System.Windows;

namespace SharedLibrary.Product.UI.Windows {
    public partial class ShareLocationWindow : Window {
        public ShareLocationWindow(ShareLocationWindowVm viewModel) {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
        }

        public ShareLocationWindowVm ViewModel { get; private set; }
    }
}
