/*
 * Maps a NodeType value to an icon for WPF data binding, loading a PNG from the application's own
 * resources through a relative pack URI; node types without a case give null, and converting back
 * throws.
 */
using System.Windows.Data;
using System;
using Melbeno.DecoderSetup.Core;
using System.Windows.Media.Imaging;


namespace DecoderSetup.UI
{
    public class NodeTypeValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a boxed NodeType; a null or differently typed value throws
            // instead of reaching the default case.
            switch ((NodeType)value)
            {
                case NodeType.HikCamera:
                    return new BitmapImage(new Uri("/MELBENO Decoder Setup Utility;component/Images/hikcamera.png", UriKind.Relative));
                case NodeType.Server:
                    return new BitmapImage(new Uri("/MELBENO Decoder Setup Utility;component/Images/server.png", UriKind.Relative));
                case NodeType.UdpCamera:
                    return new BitmapImage(new Uri("/MELBENO Decoder Setup Utility;component/Images/udpcamera.png", UriKind.Relative));
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
