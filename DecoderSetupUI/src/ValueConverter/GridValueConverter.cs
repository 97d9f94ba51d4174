/*
 * One-way WPF value converters: one maps a bool to Visibility, and the other halves positive
 * doubles. Both throw NotSupportedException from ConvertBack, so they can only be used in bindings
 * that never write back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DecoderSetup.UI.ValueConverter
{
    public class BoolToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
           CultureInfo culture)
        {
            // Null and false both give Collapsed, which also frees layout space. Any non-null
            // value that is not a bool throws on the unboxing cast.
            if (value != null && (bool) value)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal class HalfValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double. Positive values are halved, for example 300
            // becomes 150. Zero, negatives and NaN are returned unchanged.
            double dValue = (double)value;
            if (dValue > 0)
            {
                return dValue / 2;
            }                   
            return dValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
