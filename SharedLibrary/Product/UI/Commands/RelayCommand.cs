namespace SharedLibrary.Product.UI.ViewModels
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Creates an ICommand object
    /// </summary>
    internal class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;
        
        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand{T}"/> class.
        /// </summary>
        /// <param name="execute">The function to execute.</param>
        /// <param name="canExecute">The function used to determine if the command can be executed in its current state.</param>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            this._execute = execute;
            this._canExecute = canExecute;
        }

        /// <summary>
        /// Raised when the state of the command may have changed and the command needs to update its status.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // WPF raises RequerySuggested on input and focus changes, so bound controls
                // re-query CanExecute without this class raising anything itself.
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Method that allows the command caller to determine if the command is in a valid state.
        /// </summary>
        /// <param name="parameter">Parameter to use when determining if command can be executed.</param>
        public bool CanExecute(object parameter)
        {
            // A null predicate means the command can always run. A parameter that is not a T
            // throws InvalidCastException; null throws NullReferenceException when T is a
            // non-nullable value type.
            return this._canExecute == null || this._canExecute((T)parameter);
        }

        /// <summary>
        /// Method that is invoked when the command is executed by the caller
        /// </summary>
        /// <param name="parameter">The parameter that is provided to the invoked function.</param>
        public void Execute(object parameter)
        {
            // The same cast rules as CanExecute apply to the parameter.
            this._execute((T)parameter);
        }
    }
}
