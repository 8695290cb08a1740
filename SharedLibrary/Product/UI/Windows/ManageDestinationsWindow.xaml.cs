/*
 * Binds the window to its view model, runs DestinationSelectedCommand on each selection change and
 * scrolls new items into view. OnCloseWindow only closes the window, with no extra call back into
 * the view model.
 */
using SharedLibrary.Product.UI.AttachedBehaviors;
using SharedLibrary.Product.UI.ViewModels;
using System.Windows;

namespace SharedLibrary.Product.UI.Windows {
    public partial class ManageDestinationsWindow : Window {
        public ManageDestinationsWindow(ManageDestinationsWindowVm viewModel) {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
            new ScrollNewItemIntoViewWhenAddedBehavior().Attach(DestinationsItemsControl);
            DestinationsItemsControl.SelectionChanged += (sender, eventArgs) => viewModel.DestinationSelectedCommand.Execute(null);
            viewModel.OnCloseWindow += (sender, eventArgs) => Close();
        }

        public ManageDestinationsWindowVm ViewModel { get; private set; }
    }
}
