/*
 * Progress view whose cancel button is wired up by the caller.
 */
using System.Windows;
using System.Windows.Controls;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for ProgressUserControl.xaml
    /// </summary>
    public partial class ProgressUserControl : UserControl
    {
        public ProgressUserControl()
        {
            InitializeComponent();
        }

        public void SetCancelSetupHandler(RoutedEventHandler handler)
        {
            // Adds rather than replaces, so after two calls one click runs both handlers.
            CancelSetupButton.Click += handler;
        }
    }
}
