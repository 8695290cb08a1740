using System.Windows;
using System.Windows.Controls;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for ModifyUserControl.xaml
    /// </summary>
    public partial class ModifyUserControl : UserControl
    {
        /// <summary>
        /// Builds the elements declared in ModifyUserControl.xaml before any use.
        /// </summary>
        public ModifyUserControl()
        {
            InitializeComponent();
        }
    }
}
