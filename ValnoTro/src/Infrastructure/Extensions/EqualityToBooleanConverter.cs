/*
 * Turns equality between a bound value and the converter parameter into a boolean, and back again.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValnoTro.Infrastructure.Extensions
{
    public class EqualityToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only true maps back to the parameter; false throws, because no one value means "not
            // equal".
            if ((bool)value == true) return parameter;
            throw new Exception("EqualityToBooleanConverter: It's false, I won't bind back.");
        }
    }
}
