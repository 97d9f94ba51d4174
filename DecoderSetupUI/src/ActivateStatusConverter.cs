using System;
using System.Globalization;
using System.Windows.Data;

namespace DecoderSetup.UI
{
    /// <summary>
    /// Shows a decoder's IsActivated flag in the decoder list as "Yes" or "No".
    /// </summary>
    public class ActivateStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool activated && activated ? "Yes" : "No";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
