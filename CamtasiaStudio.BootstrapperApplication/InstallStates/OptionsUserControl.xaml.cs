using System.Windows;
using System.Windows.Controls;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for OptionsUserControl.xaml
    /// </summary>
    public partial class OptionsUserControl : UserControl
    {
        /// <summary>
        /// Builds the elements declared in OptionsUserControl.xaml before any use.
        /// </summary>
        public OptionsUserControl()
        {
            this.InitializeComponent();
        }
    }
}
