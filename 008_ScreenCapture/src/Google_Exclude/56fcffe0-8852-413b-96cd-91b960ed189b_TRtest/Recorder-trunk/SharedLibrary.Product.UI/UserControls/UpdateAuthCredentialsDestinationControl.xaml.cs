using System.Windows.Controls;
using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.UserControls
{
    /// <summary>
    /// Interaction logic for UpdateAuthCredentialsDestinationControl.xaml
    /// </summary>
    public partial class UpdateAuthCredentialsDestinationControl : UserControl
    {
        public UpdateAuthCredentialsDestinationControl()
        {
            InitializeComponent();
        }

        public UpdateAuthCredentialsDestinationControlVm ViewModel => (UpdateAuthCredentialsDestinationControlVm)DataContext;
    }
}
