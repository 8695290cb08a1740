/*
 * Modal confirmation dialog for cancelling setup. The close and Resume buttons set DialogResult to
 * false and close the dialog. The exit button runs whatever handler the owner attaches through
 * SetExitSetupHandler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CSBA.ViewModel;
using System.Net.Cache;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for SetupCancelWindow.xaml
    /// </summary>
    public partial class SetupCancelWindow : Window
    {
        public SetupCancelWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call attaches one more handler to the exit button's Click, so calling it twice runs
        /// both handlers.
        /// </summary>
        public void SetExitSetupHandler(RoutedEventHandler handler)
        {
            this.ExitSetupButton.Click += handler;
        }

        void Background_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void ResumeButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }


      
    }
}
