using System.Windows.Controls;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for CSRunningUserControl.xaml
    /// </summary>
    public partial class CSRunningUserControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML; this class adds no behavior of its own.
        /// </summary>
        public CSRunningUserControl()
        {
            InitializeComponent();
        }
    }
}
