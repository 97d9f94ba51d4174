/*
 * Routes message boxes by theme. The Windows theme uses the WinForms MessageBox and adds
 * RtlReading when right-to-left is on, and other themes use a custom WPF window. For the WPF
 * window, WinForms button sets are translated to WPF ones and the WPF result back to a
 * DialogResult. The overload without an owner falls back from MainWindow to a new topmost form.
 * The SynchronizationContext overload always uses the WinForms box, whatever the theme.
 */
using System;
using System.Windows.Forms;
using System.Windows;
using Melbeno.Gui.WpfMessageBox;
using Melbeno.Theme;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxOptions = System.Windows.Forms.MessageBoxOptions;

namespace Melbeno.Gui
{
    public static class MelbenoMessageBox
    {
        private static Form _mainWindow = null;
        /// <summary>
        /// Owner for the Show overload that takes no owner argument.
        /// </summary>
        public static Form MainWindow
        {
            get => _mainWindow;
            set => _mainWindow = value;
        }

        public static DialogResult Show(string message, string title = "", MessageBoxButtons buttons = MessageBoxButtons.OKCancel, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            var tw = MainWindow;
            // A missing or disposed main window is replaced by a new TopMost form, so the box
            // still has an owner that sits above other windows.
            if (tw == null || tw.IsDisposed)
            {
                tw = new Form();
                tw.TopMost = true;
            }
            DialogResult retval;
            var owner = tw;
            if (MelbenoThemeManager.CurrentTheme == MelbenoTheme.Windows)
            {
                if (RightToLeftProvider.IsRightToLeft)
                {
                    // The RtlReading option exists only on the overload that also takes a default
                    // button, so Button1 is passed explicitly.
                    retval = MessageBox.Show(owner, message, title, buttons, icon, System.Windows.Forms.MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                }
                else
                {
                    retval = MessageBox.Show(owner, message, title, buttons, icon);
                }
            }
            else
            {
                // This path throws NotSupportedException for AbortRetryIgnore and for any button
                // set without a WPF mapping.
                retval = ShowCustomWpfMessageWindow(owner, message, title, buttons, icon);
            }
            return retval;
        }

        private static DialogResult ShowCustomWpfMessageWindow(IWin32Window parentWindow, string message, string title = "", MessageBoxButtons buttons = MessageBoxButtons.OKCancel, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            MessageBoxButton wpfButtons;

            var ok = "OK";
            var cancel = "Cancel";
            // RetryCancel reuses WPF OKCancel with the first button relabelled. Example: clicking
            // Retry yields MessageBoxResult.OK, which converts to DialogResult.OK, not Retry, so
            // callers must test for OK.
            if (buttons == MessageBoxButtons.RetryCancel)
            {
                ok = "Retry";
                wpfButtons = MessageBoxButton.OKCancel;
            }
            else
            {
                // The other button sets map one to one by name, and any set not listed falls to
                // the default and throws.
                switch (buttons)
                {
                    case System.Windows.Forms.MessageBoxButtons.AbortRetryIgnore:
                        {
                            throw new NotSupportedException();
                        }
                    case System.Windows.Forms.MessageBoxButtons.OK:
                        {
                            wpfButtons = MessageBoxButton.OK;
                        }
                        break;
                    case System.Windows.Forms.MessageBoxButtons.OKCancel:
                        {
                            wpfButtons = MessageBoxButton.OKCancel;
                        }
                        break;
                    case System.Windows.Forms.MessageBoxButtons.YesNo:
                        {
                            wpfButtons = MessageBoxButton.YesNo;
                        }
                        break;
                    case System.Windows.Forms.MessageBoxButtons.YesNoCancel:
                        {
                            wpfButtons = MessageBoxButton.YesNoCancel;
                        }
                        break;
                    default:
                        {
                            throw new NotSupportedException();
                        }
                }
            }
            var result = CustomWpfMessageBox.Show(parentWindow, message, title, ok, cancel, wpfButtons, icon);
            return ConvertToDialogResult(result);
        }

        /// <summary>
        /// Maps by name. A value with no case, such as anything outside the five listed, returns
        /// OK.
        /// </summary>
        public static DialogResult ConvertToDialogResult(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.Cancel:
                    return DialogResult.Cancel;
                case MessageBoxResult.No:
                    return DialogResult.No;
                case MessageBoxResult.None:
                    return DialogResult.None;
                case MessageBoxResult.OK:
                    return DialogResult.OK;
                case MessageBoxResult.Yes:
                    return DialogResult.Yes;
            }
            return DialogResult.OK;
        }

        /// <summary>
        /// The defaultButton argument reaches only the WinForms box. The WPF window never receives
        /// it.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string message, string title = "", MessageBoxButtons buttons = MessageBoxButtons.OKCancel, MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            if (MelbenoThemeManager.CurrentTheme == MelbenoTheme.Windows)
            {
                if (RightToLeftProvider.IsRightToLeft)
                {
                    return MessageBox.Show(owner, message, title, buttons, icon, defaultButton, MessageBoxOptions.RtlReading);
                }
                else
                {
                    return MessageBox.Show(owner, message, title, buttons, icon, defaultButton);
                }
            }
            else
            {
                return ShowCustomWpfMessageWindow(owner, message, title, buttons, icon);
            }
        }

        public static DialogResult Show(System.Threading.SynchronizationContext ownerSyncContext, IWin32Window owner, string message, string title = "", MessageBoxButtons buttons = MessageBoxButtons.OKCancel, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            DialogResult retval = DialogResult.None;
            if (RightToLeftProvider.IsRightToLeft)
            {
                // Send blocks until the delegate has run on the context's thread, so retval is set
                // before the method returns.
                Action executor = () => { retval = MessageBox.Show(owner, message, title, buttons, icon, System.Windows.Forms.MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading); };
                // With no context, the box is shown on the calling thread.
                if (ownerSyncContext == null)
                {
                    executor();
                }
                else
                {
                    ownerSyncContext.Send((x) => executor(), null);
                }
            }
            else
            {
                Action executor = () => { retval = MessageBox.Show(owner, message, title, buttons, icon); };
                if (ownerSyncContext == null)
                {
                    executor();
                }
                else
                {
                    ownerSyncContext.Send((x) => executor(), null);
                }
            }
            return retval;
        }
    }
}
