/*
 * Adapts a parameterless action and predicate to WPF's ICommand; the command parameter given to
 * CanExecute and Execute is ignored.
 */
namespace WPFCommonViewModel.Command
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// A command that calls an action, enabled while its predicate holds
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Handlers are attached to CommandManager.RequerySuggested, so WPF asks CanExecute again
        /// whenever CommandManager suggests a re-query; the command never raises this event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
