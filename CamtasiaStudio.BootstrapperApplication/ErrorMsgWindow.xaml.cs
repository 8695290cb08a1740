/*
 * Shows a message in its own window, which the user can drag by its background and close with the
 * resume button.
 */
using System.Windows;
using System.Windows.Input;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for ErrorMsgWindow.xaml
    /// </summary>
    public partial class ErrorMsgWindow : Window
    {
        public ErrorMsgWindow(string strText)
        {
            InitializeComponent();
            InformationTextBlock.Text = strText;
        }

        private void Background_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, which this handler's event
            // ensures.
            this.DragMove();
        }

        private void ResumeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
