/*
 * Unwraps the chosen value from an autocomplete selection-changed event for one-way binding.
 */
using System;
using System.Globalization;
using Syncfusion.SfAutoComplete.XForms;
using Xamarin.Forms;

namespace ValnoTro.Infrastructure.Extensions
{
    public class SelectionChangedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = value as Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs;
            // Null or any other input type yields null instead of throwing.
            if (data == null) return null;
            return data.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No value can be rebuilt into event args, so binding back is refused.
            throw new NotSupportedException();
        }
    }
}
