using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SolleLor.Application.WPF
{
    /// <summary>
    /// The first bound value is the format string and the rest are its arguments.
    /// </summary>
    public class StringFormatConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Values too "short", can't parse it
            if (values.Length < 1)
                return "";
            if (values[0] == DependencyProperty.UnsetValue || values[0] == null)
                return "";
            // If any other value is EMPTY (DependencyProperty.UnsetValue is used as evaluation since using Binding on non-existent property will set the Value to this)
            if (values.Any(v => v == DependencyProperty.UnsetValue || v == null))
        		return values[0].ToString();
        	
            var collection = values.Select(v => v.ToString());
            var format = collection.ElementAt(0);
            var parameters = collection.Skip(1).ToArray();
            // Throws FormatException if the format refers to more arguments than were bound, e.g.
            // "{2}" with two arguments.
            return string.Format(format, parameters);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
