using System.Windows;
using System.Windows.Controls;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for ChangeUserControl.xaml
    /// </summary>
    public partial class ChangeUserControl : UserControl
    {
        /// <summary>
        /// Builds the elements declared in ChangeUserControl.xaml before any use.
        /// </summary>
        public ChangeUserControl()
        {
            InitializeComponent();
        }
    }
}
