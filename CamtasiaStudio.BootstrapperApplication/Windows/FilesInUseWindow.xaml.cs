/*
 * A dialog listing files in use. The window builds a FilesInUseViewModel from the bootstrapper and
 * file list and makes it the DataContext. OK sets DialogResult to true, and afterwards the caller
 * reads FilesInUseOptionSelected from the view model.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace CSBA.Windows
{
    public partial class FilesInUseWindow : Window
    {
        public FilesInUseWindow( Interfaces.ICamtasiaBootstrapperApplication bootstrapper, IList<string> files)
        {
            InitializeComponent();

            ViewModel = new ViewModel.FilesInUseViewModel( bootstrapper, files );
        }

        private void FilesInUseWindow_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove lets the window be dragged from any left-press on its surface. WPF requires
            // a left button down for this call.
            DragMove();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog.
            DialogResult = true;
        }

        public ViewModel.FilesInUseViewModel ViewModel
        {
            // The as-cast returns null if DataContext holds another type, and
            // FilesInUseOptionSelected would then throw NullReferenceException.
            get { return DataContext as ViewModel.FilesInUseViewModel; }
            set {  DataContext = value; }
        }

        public ViewModel.FilesInUseOption FilesInUseOptionSelected
        {
            get { return this.ViewModel.FilesInUseOption; }
        }
    }
}
