using System.Windows;

namespace Melbeno.DecoderSetup.Core.CustomMessageBox
{
    /// <summary>
    /// Static front for CustomMessageBoxWindow that mirrors the MessageBox.Show overloads. Each
    /// call builds a new window, shows it modally and returns its Result after it closes. It
    /// therefore blocks the caller and must run on a WPF UI thread.
    /// </summary>
    public static class CustomMessageBox
    {
        /// <summary>
        /// Lets you show a simple message box
        /// </summary>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult Show(string messageBoxText)
        {
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText);

            // ShowDialog returns only once the window has closed, so Result is read after the user
            // has answered.
            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box
        /// </summary>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            // No owner is set, so the box is not tied to any window.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption);

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box
        /// </summary>
        /// <param name="owner">the window that is to be the owner of the message box</param>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            // Owner is set in the initializer, so it is in place before ShowDialog opens the
            // window. A null owner leaves the box unowned.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText)
                {
                    Owner = owner
                };

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box
        /// </summary>
        /// <param name="owner">the window that is to be the owner of the message box</param>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            // Works like the owner overload above, with a caption added.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption)
            {
                Owner = owner
            };

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box
        /// </summary>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <param name="button">the MessageBoxButton group to show on the message box</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // The button set is chosen at construction, and the button texts are whatever the
            // window provides.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption, button);

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box
        /// </summary>
        /// <param name="owner">the window that is to be the owner of the message box</param>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <param name="button">the MessageBoxButton group to show on the message box</param>
        /// <param name="icon">the MessageBoxImage to show on the message box</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // The only overload that takes an owner together with buttons and an icon.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption, button, icon)
            {
                Owner = owner
            };

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box
        /// </summary>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <param name="button">the MessageBoxButton group to show on the message box</param>
        /// <param name="icon">the MessageBoxImage to show on the message box</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Works like the overload above, but without setting Owner.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption, button, icon);

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box including "OK" button as the default active button.
        /// </summary>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <param name="okButtonText">the text of the "OK" button</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText)
        {
            // MessageBoxButton.OK is fixed here. OkButtonText is assigned after construction and
            // before the dialog opens.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK)
                {
                    OkButtonText = okButtonText
                };

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box including "OK" button as the default active button.
        /// </summary>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <param name="okButtonText">the text of the "OK" button</param>
        /// <param name="icon">the MessageBoxImage to show on the message box</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText, MessageBoxImage icon)
        {
            // Works like ShowOK, with the icon passed to the constructor.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK, icon)
                {
                    OkButtonText = okButtonText
                };

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box including "OK" and "Cancel" buttons, where "OK" is default active.
        /// </summary>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <param name="okButtonText">the text of the "OK" button</param>
        /// <param name="cancelButtonText">the text of the "Cancel" button</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption, string okButtonText, string cancelButtonText)
        {
            // Both custom texts are assigned after construction and before ShowDialog.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OKCancel)
                {
                    OkButtonText = okButtonText,
                    CancelButtonText = cancelButtonText
                };

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box including "OK" and "Cancel" buttons, where "OK" is default active.
        /// </summary>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <param name="okButtonText">the text of the "OK" button</param>
        /// <param name="cancelButtonText">the text of the "Cancel" button</param>
        /// <param name="icon">the MessageBoxImage to show on the message box</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption, string okButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            // Works like ShowOKCancel, with the icon passed to the constructor.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OKCancel, icon)
                {
                    OkButtonText = okButtonText,
                    CancelButtonText = cancelButtonText
                };

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box including "Yes" and "No" buttons, where "Yes" is default active.
        /// </summary>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <param name="yesButtonText">the text of the "Yes" button</param>
        /// <param name="noButtonText">the text of the "No" button</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, string yesButtonText, string noButtonText)
        {
            // The Yes and No texts are assigned after construction and before the window opens.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNo)
                {
                    YesButtonText = yesButtonText,
                    NoButtonText = noButtonText
                };

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box including "Yes" and "No" buttons, where "Yes" is default active.
        /// </summary>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <param name="yesButtonText">the text of the "Yes" button</param>
        /// <param name="noButtonText">the text of the "No" button</param>
        /// <param name="icon">the MessageBoxImage to show on the message box</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, string yesButtonText, string noButtonText, MessageBoxImage icon)
        {
            // Works like ShowYesNo, with the icon passed to the constructor.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNo, icon)
                {
                    YesButtonText = yesButtonText,
                    NoButtonText = noButtonText
                };

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box including "Yes" and "No" buttons, where "Yes" is default active.
        /// </summary>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <param name="yesButtonText">the text of the "Yes" button</param>
        /// <param name="noButtonText">the text of the "No" button</param>
        /// <param name="cancelButtonText">the text of the "Cancel" button</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, string yesButtonText, string noButtonText, string cancelButtonText)
        {
            // Sets three custom texts, one for each button in the YesNoCancel set.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNoCancel)
                {
                    YesButtonText = yesButtonText,
                    NoButtonText = noButtonText,
                    CancelButtonText = cancelButtonText
                };

            customMessageBoxWindow.ShowDialog();

            return customMessageBoxWindow.Result;
        }

        /// <summary>
        /// Lets you show a simple message box including "Yes" and "No" buttons, where "Yes" is default active.
        /// </summary>
        /// <param name="messageBoxText">the text to be displayed</param>
        /// <param name="caption">the caption of the message box</param>
        /// <param name="yesButtonText">the text of the "Yes" button</param>
        /// <param name="noButtonText">the text of the "No" button</param>
        /// <param name="cancelButtonText">the text of the "Cancel" button</param>
        /// <param name="icon">the MessageBoxImage to show on the message box</param>
        /// <returns>the appropriate MessageBoxResult</returns>
        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, string yesButtonText, string noButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            // Works like ShowYesNoCancel, with the icon passed to the constructor.
            CustomMessageBoxWindow customMessageBoxWindow
                = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNoCancel, icon)
                {
                    YesButtonText = yesButtonText,
                    NoButtonText = noButtonText,
                    CancelButtonText = cancelButtonText
                };

            customMessageBoxWindow.ShowDialog();


            return customMessageBoxWindow.Result;
        }
    }

}
