/*
 * Builds a modal message window that stands in for the system message box. The constructor chain
 * fills in an empty caption, an OK button and no image for whatever the caller leaves out. The
 * main constructor shows only the buttons of the chosen MessageBoxButton group, makes OK or Yes
 * the default, and draws the image kind as a text symbol. Each button closes the window through
 * one helper that first records in Result which button it was. Result therefore stays None when
 * the window is closed any other way.
 */
using System.Windows;

namespace Melbeno.DecoderSetup.Core.CustomMessageBox
{
    /// <summary>
    /// The modal window behind CustomMessageBox: the message, an optional caption and image, and
    /// the buttons of a MessageBoxButton group. Result is the button that closed it.
    /// </summary>
    public partial class CustomMessageBoxWindow : Window
    {
        public MessageBoxResult Result { get; private set; } = MessageBoxResult.None;

        /// <summary>
        /// These let a caller rename buttons after construction. A button whose content is not a
        /// string reads as null.
        /// </summary>
        public string OkButtonText
        {
            get => OkButton.Content as string;
            set => OkButton.Content = value;
        }

        public string CancelButtonText
        {
            get => CancelButton.Content as string;
            set => CancelButton.Content = value;
        }

        public string YesButtonText
        {
            get => YesButton.Content as string;
            set => YesButton.Content = value;
        }

        public string NoButtonText
        {
            get => NoButton.Content as string;
            set => NoButton.Content = value;
        }

        public CustomMessageBoxWindow(string message)
            : this(message, string.Empty)
        {
        }

        public CustomMessageBoxWindow(string message, string caption)
            : this(message, caption, MessageBoxButton.OK)
        {
        }

        public CustomMessageBoxWindow(string message, string caption, MessageBoxButton button)
            : this(message, caption, button, MessageBoxImage.None)
        {
        }

        public CustomMessageBoxWindow(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            InitializeComponent();
            MessageText.Text = message;
            Title = caption;
            // OKCancel shows OK and Cancel, YesNoCancel shows Yes, No and Cancel, and YesNo shows
            // Yes and No only.
            OkButton.Visibility = button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel ? Visibility.Visible : Visibility.Collapsed;
            YesButton.Visibility = NoButton.Visibility = button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
            CancelButton.Visibility = button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
            (button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel ? OkButton : YesButton).IsDefault = true;
            // In this enum Hand and Stop equal Error, Exclamation equals Warning, and Asterisk
            // equals Information, so they match these cases too. None hides the symbol.
            switch (image)
            {
                case MessageBoxImage.Error:
                    ImageText.Text = "\u2716";
                    break;
                case MessageBoxImage.Warning:
                    ImageText.Text = "!";
                    break;
                case MessageBoxImage.Question:
                    ImageText.Text = "?";
                    break;
                case MessageBoxImage.Information:
                    ImageText.Text = "i";
                    break;
                default:
                    ImageText.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Result is set before Close because ShowDialog returns once the window closes, and the
        /// caller reads Result right after that.
        /// </summary>
        private void Close(MessageBoxResult result)
        {
            Result = result;
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e) => Close(MessageBoxResult.OK);

        private void YesButton_Click(object sender, RoutedEventArgs e) => Close(MessageBoxResult.Yes);

        private void NoButton_Click(object sender, RoutedEventArgs e) => Close(MessageBoxResult.No);

        private void CancelButton_Click(object sender, RoutedEventArgs e) => Close(MessageBoxResult.Cancel);
    }
}
