/*
 * Wraps a parameterless action, and optionally a predicate, as a WPF ICommand; the command
 * parameter is ignored. With a predicate, CanExecuteChanged subscriptions are forwarded to
 * CommandManager.RequerySuggested so WPF re-queries availability. Without one, the command is
 * always executable and subscriptions are dropped.
 */
using System;
using System.Windows.Input;

namespace SharedLibrary.Product.UI.ViewModels
{
    internal class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A missing predicate means the command is always enabled.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_canExecute != null)
                {
                    CommandManager.RequerySuggested += value;
                }
            }
            remove
            {
                if (_canExecute != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }
    }
}
