/*
 * Binds the export dialog to the view model passed in, so that the view model's close request
 * closes the window and each destination selection change runs the view model's selection command.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using SharedLibrary.Product.UI.ViewModels;
using SharedLibrary.Product.UI.Resources;

namespace SharedLibrary.Product.UI.Windows
{
    public partial class ExportWindow
    {
        public ExportWindow(ExportWindowVm viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
            WindowStyle = WindowStyle.ToolWindow;
            ExportWindowName.DataContext = ViewModel;
            // A null view model fails here with a null reference.
            ViewModel.OnCloseWindow += (sender, eventArgs) => Close();
            // Null is passed as the command parameter, so the selected item is not forwarded.
            DestinationsItemsControl.SelectionChanged += (sender, eventArgs) => ViewModel.DestinationSelectedCommand.Execute(null);
        }

        public ExportWindowVm ViewModel { get; private set; }
    }
}
