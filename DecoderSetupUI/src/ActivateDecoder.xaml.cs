/*
 * Activates the decoder picked on the decoder settings page through the SADP library, using a
 * password typed twice. The button handler checks the selection and both password boxes, installs
 * and starts SADP, and calls its activate function. Only a result of 1 counts as success, and any
 * exception counts as failure. On success it marks the decoder activated, refreshes the decoder
 * list and enables the wizard's next button. Verify then lets the wizard move on only while the
 * selected decoder is activated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DecoderLib;
using Melbeno.CameraCommon.SadpLibWrapper;
using Melbeno.DecoderSetup.Core;
using Melbeno.DecoderSetup.Core.CustomMessageBox;
using Melbeno.Log;

namespace DecoderSetup.UI
{
    /// <summary>
    /// Page 1: activates the decoder chosen on page 0 with a new password, through SADP.
    /// </summary>
    public partial class ActivateDecoder : Page, IPageFunction
    {
        private static readonly ILogger Logger = LogService.GetLogger();

        public ActivateDecoder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read anew on each use, so a change of selection on the settings page is seen here. It
        /// can be null, which both the handler and Verify allow for.
        /// </summary>
        private static DecoderProperty SelectedDecoder => DecoderSetupContext.MainWin.GetDecoderSettingsPage().GetSelectedDecoder();

        private void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            DecoderProperty decoder = SelectedDecoder;
            if (decoder == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(PasswordBox.Password))
            {
                CustomMessageBox.Show("Password cannot be blank.", "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Warning);
                PasswordBox.Focus();
                return;
            }
            if (PasswordBox.Password != ConfirmPasswordBox.Password)
            {
                CustomMessageBox.Show("The passwords do not match.", "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Warning);
                ConfirmPasswordBox.Focus();
                return;
            }

            int result;
            try
            {
                AutoWaitCursor.Show();
                // Unpacks Sadp.dll beside the program; an existing file is kept.
                new SadpDependenceInstaller().Install();
                SadpDllHelper.StartSadp();
                result = SadpDllHelper.ActivateDecoder(decoder.OldId, PasswordBox.Password);
            }
            catch (Exception ex)
            {
                Logger.Error("ActivateDecoder " + ex.Message);
                // Folding an exception into 0 sends it down the failure branch, so the user gets a
                // message and the program does not crash.
                result = 0;
            }

            // Any other value is treated as failure, and the message then adds whatever SADP
            // reports as its last error.
            if (result == 1)
            {
                decoder.IsActivated = true;
                DecoderSetupContext.MainWin.GetDecoderSettingsPage().UpdateDecoderList();
                DecoderSetupContext.MainWin.EnableNextPageButton(true);
                CustomMessageBox.Show("The decoder has been activated.", "Activate Decoder", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                CustomMessageBox.Show("The decoder was not activated (error " + SadpDllHelper.GetLastError() + ").", "Activate Decoder", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #region IPageFunction Members

        public bool Verify()
        {
            // With no selection the null-conditional gives null, which is not true, so the wizard
            // stays on this page.
            return SelectedDecoder?.IsActivated == true;
        }

        public string GetTitleLabel()
        {
            return "Activate Decoder";
        }

        public void Reset()
        {
            // Only the two password boxes are cleared; the decoder's IsActivated flag stays as it
            // is.
            PasswordBox.Clear();
            ConfirmPasswordBox.Clear();
        }

        #endregion
    }
}
