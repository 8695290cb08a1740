using System.Windows;
using System.Windows.Controls;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for UninstallUserControl.xaml
    /// </summary>
    public partial class UninstallUserControl : UserControl
    {
        public UninstallUserControl()
        {
            InitializeComponent();
        }
    }
}
