using System;
using System.Windows;
using System.Windows.Controls;
using DecoderLib;
using Melbeno.DecoderSetup.Core;
using Melbeno.DecoderSetup.Core.CustomMessageBox;
using Melbeno.Log;

namespace DecoderSetup.UI
{
    /// <summary>
    /// Page 1: activates the decoder chosen on page 0 with a new password, through SADP. A
    /// VH-DECODER-4K has no activation call, so the page only says so for one.
    /// </summary>
    public partial class ActivateDecoder : Page, IPageFunction
    {
        private static readonly ILogger Logger = LogService.GetLogger();

        private const string Decoder4K = "VH-DECODER-4K";

        public ActivateDecoder()
        {
            InitializeComponent();
        }

        private static DecoderProperty SelectedDecoder => DecoderSetupContext.MainWin.GetDecoderSettingsPage().GetSelectedDecoder();

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            bool is4K = SelectedDecoder?.DeviceType == Decoder4K;
            InfoText.Text = is4K
                ? "A VH-DECODER-4K can't be activated from this utility."
                : "The decoder is not activated. Enter a new password for its admin user to activate it.";
            PasswordBox.IsEnabled = ConfirmPasswordBox.IsEnabled = ActivateButton.IsEnabled = !is4K;
        }

        private void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            DecoderProperty decoder = SelectedDecoder;
            if (decoder == null || decoder.DeviceType == Decoder4K)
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
                SadpDllHelper.StartSadp();
                result = SadpDllHelper.ActivateDecoder(decoder.OldId, PasswordBox.Password);
            }
            catch (Exception ex)
            {
                Logger.Error("ActivateDecoder " + ex.Message);
                result = 0;
            }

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
            return SelectedDecoder?.IsActivated == true;
        }

        public string GetTitleLable()
        {
            return "Activate Decoder";
        }

        public void Reset()
        {
            PasswordBox.Clear();
            ConfirmPasswordBox.Clear();
        }

        #endregion
    }
}
