using System.Windows.Controls;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for MarketingAnimation.xaml: what Camtasia does, shown while it installs
    /// </summary>
    public partial class MarketingAnimation : UserControl
    {
        /// <summary>
        /// Only loads the XAML; this class adds no behavior of its own.
        /// </summary>
        public MarketingAnimation()
        {
            InitializeComponent();
        }
    }
}
