/*
 * Binding converter that gives true when the bound value equals the converter parameter, and
 * passes the parameter back only when the bound value is true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValnoTro.Extensions
{
	public class EqualityToBooleanConverter : IValueConverter
	{
		#region IValueConverter implementation
		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			return object.Equals (value, parameter);
		}
		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			// A false value throws instead of returning a value, and a value that is not a bool
			// fails the cast.
			if (((bool)value) == true)
				return parameter;
			else
				throw new Exception ("EqualityToBooleanConverter: It's false, I won't bind back.");
		}
		#endregion
	}
}
