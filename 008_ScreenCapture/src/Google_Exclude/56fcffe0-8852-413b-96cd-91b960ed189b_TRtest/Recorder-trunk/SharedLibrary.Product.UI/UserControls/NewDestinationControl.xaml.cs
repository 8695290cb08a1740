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
        }

        public NewDestinationControlVm ViewModel => (NewDestinationControlVm)DataContext;
    }
}
