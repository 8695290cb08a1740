using System.Windows;
using System.Windows.Controls;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for FinishedUserControl.xaml
    /// </summary>
    public partial class FinishedUserControl : UserControl
    {
        /// <summary>
        /// Builds the elements declared in FinishedUserControl.xaml before any use.
        /// </summary>
        public FinishedUserControl()
        {
            InitializeComponent();
        }
    }
}
