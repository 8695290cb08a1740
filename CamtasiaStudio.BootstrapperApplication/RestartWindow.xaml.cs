/*
 * Shows the restart prompt as a modal dialog and closes it once its view model sets a result.
 */
using System.ComponentModel;
using System.Windows;
using CSBA.ViewModel;

namespace CSBA
{
    /// <summary>
    /// Interaction logic for RestartWindow.xaml: asks whether to restart now or later
    /// </summary>
    public partial class RestartWindow : Window
    {
        private readonly RestartWindowViewModel viewModel = new RestartWindowViewModel();

        public RestartWindow()
        {
            InitializeComponent();
            this.DataContext = this.viewModel;
            this.viewModel.PropertyChanged += this.ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copying the value to Window.DialogResult closes a dialog opened with ShowDialog and
            // makes ShowDialog return it; FinishedViewModel.Finish asks for a restart only when
            // that value is true.
            if (e.PropertyName == "DialogResult")
            {
                this.DialogResult = this.viewModel.DialogResult;
            }
        }
    }
}
