using System.Windows;
using System.Windows.Controls;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for InstallUserControl.xaml
    /// </summary>
    public partial class InstallUserControl : UserControl
    {
        public InstallUserControl()
        {
            InitializeComponent();
        }
    }
}
