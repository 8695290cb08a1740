/*
 * Base for view models: it raises PropertyChanged for a named property and runs actions on the WPF
 * dispatcher thread.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SharedLibrary.Product.UI.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// CallerMemberName supplies the calling property's name when none is passed. Copying the
        /// handler to a local first keeps a concurrent unsubscribe from nulling it between the
        /// check and the call.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Runs the action inline when there is no Application or the caller already owns the
        /// dispatcher. Otherwise it blocks until the dispatcher has run the action synchronously.
        /// </summary>
        protected void DoOnUiThread(Action action)
        {
            var application = Application.Current;
            if (application == null || application.Dispatcher.CheckAccess())
            {
                action();
                return;
            }
            application.Dispatcher.Invoke(action);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
