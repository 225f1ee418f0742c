/*
 * Negates a boolean in both directions, so two-way bindings stay symmetric.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValnoTro.Infrastructure.Extensions
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-boolean value makes this cast throw.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
