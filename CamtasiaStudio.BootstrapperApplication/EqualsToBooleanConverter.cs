using System;
using System.Globalization;
using System.Windows.Data;

namespace CSBA
{
    /// <summary>
    /// Checks a radio button when the bound value equals its parameter, and sets the parameter when it is checked
    /// </summary>
    public class EqualsToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Uses object.Equals, so a null value matches only a null parameter.
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking returns DoNothing, so only the newly checked button writes the source.
            return true.Equals(value) ? parameter : Binding.DoNothing;
        }
    }
}
