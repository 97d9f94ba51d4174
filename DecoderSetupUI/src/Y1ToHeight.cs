/*
 * Multi-binding converter that returns the smaller of two doubles, a Y1 position and a height,
 * minus 20.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DecoderSetup.UI
{
    public class Y1ToHeight : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Inputs must arrive as boxed doubles in the order Y1, height, or the casts throw.
            double Y1 = (double)value[0];
            double height = (double)value[1];
            // Example: Y1 150 and height 100 give 80, while Y1 50 gives 30.
            if (Y1 > height)
            {
                return height - 20d;
            }
            else
            {
                return Y1 - 20;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
