/*
 * Code-behind for the error message view, which only loads its XAML layout and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for ErrorMessageUserControl.xaml
    /// </summary>
    public partial class ErrorMessageUserControl : UserControl
    {
        public ErrorMessageUserControl()
        {
            InitializeComponent();
        }
    }
}
