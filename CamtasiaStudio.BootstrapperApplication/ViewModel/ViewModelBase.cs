/*
 * Gives view models change notification: SetProperty writes a backing field and raises
 * PropertyChanged only when the value really changed.
 */
namespace WPFCommonViewModel.ViewModel
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Base of the view models: raises PropertyChanged
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            // Uses T's default equality, so setting 5 over 5 returns false and raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
