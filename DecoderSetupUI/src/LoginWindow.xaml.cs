/*
 * A modal login dialog that collects a username and password. It closes with a true result only
 * when both fields are non-empty, and callers read LoginName and LoginPsd afterward. Callers can
 * prefill both fields, lock the username, and relabel the OK button.
 */
using Melbeno.DecoderSetup.Core.CustomMessageBox;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DecoderSetup.UI
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        public void MakeUserNameReadOnly()
        {
            this.TxtboxUsername.IsReadOnly = true;
        }

        public string LoginName
        {
            get { return this.TxtboxUsername.Text; }
        }

        public string LoginPsd
        {
            get { return this.TxtboxPassword.Password; }
        }

        public LoginWindow()
        {
            this.InitializeComponent();
        }

        public void ChangeOkButtonCaption(string content)
        {
            this.OkBtn.Content = content;
        }

        /// <summary>
        /// In a dialog shown with ShowDialog, setting DialogResult closes the window and returns
        /// that result. A failed check leaves the dialog open.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!this.Verification()) return;
            this.DialogResult = true;
        }

        /// <summary>
        /// The username is checked before the password. Only the first empty field is reported, and
        /// focus moves to it so it can be fixed.
        /// </summary>
        private bool Verification()
        {
            if (string.IsNullOrEmpty(this.TxtboxUsername.Text))
            {
                CustomMessageBox.Show("Username cannot be empty.", "Invalid Username", MessageBoxButton.OK, MessageBoxImage.Warning);
                this.TxtboxUsername.Focus();
                return false;
            }

            if (string.IsNullOrEmpty(this.TxtboxPassword.Password))
            {
                CustomMessageBox.Show("Password cannot be blank.","Invalid Password", MessageBoxButton.OK,MessageBoxImage.Warning);
                this.TxtboxPassword.Focus();
                return false;
            }
            return true;
        }

        private void CancelBtn_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// When the username is locked, for example after MakeUserNameReadOnly, typing starts in
        /// the password box instead.
        /// </summary>
        private void LWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!TxtboxUsername.IsReadOnly)
            {
                Keyboard.Focus(TxtboxUsername);
            }
            else
            {
                Keyboard.Focus(TxtboxPassword);
            }
        }

        /// <summary>
        /// Only fills the fields. It does not lock the username, so MakeUserNameReadOnly is a
        /// separate call.
        /// </summary>
        public void SetPredefineData(string username, string password)
        {
            TxtboxUsername.Text = username;
            TxtboxPassword.Password = password;
        }

        /// <summary>
        /// Selecting existing text on focus means the first keystroke replaces it instead of adding
        /// to it.
        /// </summary>
        private void TxtboxUsername_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (TxtboxUsername.Text.Length > 0)
            {
                TxtboxUsername.SelectAll();
            }
        }

        private void TxtboxPassword_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (TxtboxPassword.Password.Length > 0)
            {
                TxtboxPassword.SelectAll();
            }
        }

        /// <summary>
        /// Makes the main window lay itself out again once this dialog is gone.
        /// </summary>
        private void LWindow_Closed(object sender, EventArgs e)
        {
            App.Current.MainWindow.UpdateLayout();
        }
    }
}
