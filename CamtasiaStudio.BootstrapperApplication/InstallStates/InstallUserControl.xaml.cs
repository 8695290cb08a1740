/*
 * Builds the license checkbox label from a format resource. Its {0} placeholder becomes a
 * hyperlink, and clicking the link opens the EULA as a modal dialog owned by the hosting window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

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

            // "I accept the {0}" with the license agreement as a link that opens the EULA window
            string[] parts = Properties.Resources.InstallDialog_LicenseAgreementCheckBoxFormat.Split(new[] { "{0}" }, System.StringSplitOptions.None);
            Hyperlink eulaLink = new Hyperlink(new Run(Properties.Resources.InstallDialog_LicenseAgreementCheckBoxLink));
            eulaLink.Click += EulaLink_Click;
            LicenseAgreementTextBlock.Inlines.Add(parts[0]);
            LicenseAgreementTextBlock.Inlines.Add(eulaLink);
            LicenseAgreementTextBlock.Inlines.Add(parts.Length > 1 ? parts[1] : string.Empty);
        }

        private void EulaLink_Click(object sender, RoutedEventArgs e)
        {
            EulaWindow eulaWindow = new EulaWindow();
            eulaWindow.Owner = Window.GetWindow(this);
            eulaWindow.ShowDialog();
        }
    }
}
