/*
 * Holds the state a progress window binds to: a title, a description, an integer progress value
 * with its bounds, and whether cancelling is offered. Every setter raises PropertyChanged. Nothing
 * here changes these values; the code running the work sets them, listens to OnCancel and calls
 * CloseWindow, which asks the view to close through OnCloseWindow.
 */
namespace SharedLibrary.Product.UI.ViewModels
{
    using System;
    using System.Windows.Input;

    public partial class ProgressWindowVm : ViewModelBase
    {
        private string _description;
        private bool _isIndeterminate;
        private int _minimumValue;
        private int _maximumValue;
        /// <summary>
        /// The setters do not check that MinimumValue &lt;= CurrentValue &lt;= MaximumValue; each
        /// value is stored exactly as given.
        /// </summary>
        private int _currentValue;
        private bool _canCancel;

        private ICommand _cancelCommand;

        public event EventHandler OnCloseWindow;

        public event EventHandler OnCancel;

        public ProgressWindowVm(string title)
        {
            this.Title = title;
        }

        public string Title { get; private set; }

        public string Description
        {
            get
            {
                return this._description;
            }

            set
            {
                this._description = value;
                this.OnPropertyChanged();
            }
        }

        public bool IsIndeterminate
        {
            get
            {
                return this._isIndeterminate;
            }

            set
            {
                this._isIndeterminate = value;
                this.OnPropertyChanged();
            }
        }

        public int MinimumValue
        {
            get
            {
                return this._minimumValue;
            }

            set
            {
                this._minimumValue = value;
                this.OnPropertyChanged();
            }
        }

        public int MaximumValue
        {
            get
            {
                return this._maximumValue;
            }

            set
            {
                this._maximumValue = value;
                this.OnPropertyChanged();
            }
        }

        public int CurrentValue
        {
            get
            {
                return this._currentValue;
            }

            set
            {
                this._currentValue = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only a flag for the view. CancelCommand has no canExecute predicate, so it stays enabled
        /// and raises OnCancel whatever this value is.
        /// </summary>
        public bool CanCancel
        {
            get
            {
                return this._canCancel;
            }

            set
            {
                this._canCancel = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only raises OnCancel; stopping the work and closing the window are left to the handler.
        /// </summary>
        private void Cancel()
        {
            this.OnCancel?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Created on first access and cached; the command parameter is ignored.
        /// </summary>
        public ICommand CancelCommand => this._cancelCommand ?? (this._cancelCommand = new RelayCommand<object>(_ => this.Cancel()));

        public void CloseWindow()
        {
            this.OnCloseWindow?.Invoke(this, EventArgs.Empty);
        }
    }
}
