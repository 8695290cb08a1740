/*
 * Binds the progress window to its view model and closes the window when the view model raises
 * either OnCloseWindow or OnCancel.
 */
using SharedLibrary.Product.UI.ViewModels;
using System.Windows;

namespace SharedLibrary.Product.UI.Windows {
    public partial class ProgressWindow : Window {
        public ProgressWindow(ProgressWindowVm viewModel) {
            InitializeComponent();

            ViewModel = viewModel;
            DataContext = viewModel;
            viewModel.OnCloseWindow += (sender, eventArgs) => Close();
            viewModel.OnCancel += (sender, eventArgs) => Close();
        }

        public ProgressWindowVm ViewModel { get; private set; }
    }
}
