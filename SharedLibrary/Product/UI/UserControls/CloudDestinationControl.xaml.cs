/*
 * Code-behind for the cloud destination view: it builds the XAML content and exposes its
 * DataContext typed as the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.UserControls
{
    /// <summary>
    ///     Interaction logic for CloudDestinationControl.xaml
    /// </summary>
    public partial class CloudDestinationControl : UserControl
    {
        public CloudDestinationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is a direct cast, so a DataContext of another type throws when read, while a null
        /// DataContext stays null.
        /// </summary>
        public CloudDestinationControlVm ViewModel => (CloudDestinationControlVm)DataContext;
    }
}
