/*
 * Collects one camera's name, IPv4 address, RTSP port, stream paths and credentials in a WPF
 * dialog, checks them, and turns the paths into full RTSP URLs. The form fields bind to Value. OK
 * runs Verification, which stops at the first bad field, shows a warning and focuses that field.
 * Once every check passes, FormatCamData fills CamValue and setting DialogResult closes the
 * window. The password box is not bound, so its text is copied into Value during verification and
 * is set from outside through SetPasswordForEdit.
 */
using DecoderSetup.UI.Model;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Melbeno.DecoderSetup.Core.CustomMessageBox;

namespace DecoderSetup.UI
{
    /// <summary>
    /// AddCamera.xaml 的交互逻辑
    /// </summary>
    public partial class AddCamera : Window
    {
        /// <summary>
        /// Value is bound to the form fields. CamValue receives the formatted result, and only
        /// after OK passes verification.
        /// </summary>
        public AddCameraValue Value { get; set; }
        public AddCameraValue CamValue { get; set; }
        public AddCamera()
        {
            InitializeComponent();
            Value = new AddCameraValue();
            CamValue = new AddCameraValue();
            MainGrid.DataContext = Value;

            txtCamName.Focus();
        }

        private bool IsValidIPAddress(object obj)
        {
            string temp = Convert.ToString(obj);
            string block = "(25[0-5]|2[0-4]\\d|[0-1]\\d{2}|[1-9]?\\d)";
            // The anchors make the whole string match. A null value converts to an empty string,
            // and surrounding spaces make the address fail.
            return Regex.IsMatch(temp, "^" + block + "\\." + block + "\\." + block + "\\." + block + "$");
        }

        private bool Verification()
        {
            // The PasswordBox is not bound, so its text is copied in before the checks.
            Value.Password = txtPassword.Password;
            // The checks run in form order and return at the first failure, so only one warning
            // shows at a time. A name made only of spaces is not empty and passes.
            if (String.IsNullOrEmpty(Value.CameraName))
            {
                CustomMessageBox.Show("Camera name cannot be empty.", "Invalid Camera Name", MessageBoxButton.OK, MessageBoxImage.Warning);
                txtCamName.Focus();
                return false;
            }

            if (!IsValidIPAddress(Value.Ipv4))
            {
                CustomMessageBox.Show("The IP is invalid.", "Invalid IP Address", MessageBoxButton.OK, MessageBoxImage.Warning);
                txtIP.Focus();
                return false;
            }
            // An empty port passes. Otherwise only digits are allowed.
            if (!String.IsNullOrEmpty(Value.RTSPPort))
            {
                // "8554" passes. "55a4" stops here, and so does a port with spaces, because a
                // space is not a digit.
                if (!Value.RTSPPort.All(char.IsDigit))
                {
                    CustomMessageBox.Show("The port contains non-digit characters.", "Invalid Rtsp Port", MessageBoxButton.OK, MessageBoxImage.Warning);
                    txtPort.Focus();
                    return false;
                }
            }

            if (String.IsNullOrEmpty(Value.MainUrl))
            {
                CustomMessageBox.Show("Main stream url cannot be empty.", "Invalid Main Stream URL", MessageBoxButton.OK, MessageBoxImage.Warning);
                txtMainURL.Focus();
                return false;
            }
            // The path is appended directly after the host or port, so it needs the leading slash
            // to form a valid URL.
            if (!Value.MainUrl.StartsWith("/"))
            {
                CustomMessageBox.Show("Main stream url must start with /.", "Invalid Main Stream URL", MessageBoxButton.OK, MessageBoxImage.Warning);
                txtMainURL.Focus();
                return false;
            }
            // The substream URL is optional, but when one is given it must start with "/".
            if (!string.IsNullOrEmpty(Value.SubUrl) && !Value.SubUrl.StartsWith("/"))
            {
                CustomMessageBox.Show("Substream url must start with /.", "Invalid SubStream URL", MessageBoxButton.OK, MessageBoxImage.Warning);
                txtSubURL.Focus();
                return false;
            }
            if (String.IsNullOrEmpty(Value.Username))
            {
                CustomMessageBox.Show("Username cannot be empty.", "Invalid Username", MessageBoxButton.OK, MessageBoxImage.Warning);
                txtUsername.Focus();
                return false;
            }
            if (String.IsNullOrEmpty(Value.Password))
            {
                CustomMessageBox.Show("Password cannot be blank.", "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Warning);
                txtPassword.Focus();
                return false;
            }
            return true;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!Verification())
                return;
            // DialogResult is set only after the data is formatted, because setting it closes the
            // dialog.
            FormatCamData();
            DialogResult = true;
        }

        private void FormatCamData()
        {
            // An untouched port box means the default RTSP port.
            Value.RTSPPort = string.IsNullOrEmpty(Value.RTSPPort) ? "554" : Value.RTSPPort.Trim();
            CamValue.CameraName = Value.CameraName;
            CamValue.Ipv4 = Value.Ipv4;
            CamValue.RTSPPort = Value.RTSPPort.Trim();
            CamValue.MainUrl = (Value.RTSPPort == "554") ? ("rtsp://" + Value.Ipv4 + Value.MainUrl) : ("rtsp://" + Value.Ipv4 + ":" + Value.RTSPPort.Trim() + Value.MainUrl);
            // An empty substream path stays empty instead of becoming a bare host URL.
            CamValue.SubUrl = string.IsNullOrEmpty(Value.SubUrl) ? "" : (Value.RTSPPort == "554") ? ("rtsp://" + Value.Ipv4 + Value.SubUrl) : ("rtsp://" + Value.Ipv4 + ":" + Value.RTSPPort.Trim() + Value.SubUrl);
            CamValue.Username = Value.Username;
            // The password is stored as typed.
            CamValue.Password = Value.Password;
        }

        /// <summary>
        /// The password field is not data-bound, so callers editing a camera set it here.
        /// </summary>
        public void SetPasswordForEdit(string pwd)
        {
            txtPassword.Password = pwd;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing with false leaves CamValue as the constructor created it, so callers should
            // read it only after a true result.
            DialogResult = false;
        }

        private void txtCamName_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Selecting all on focus lets typing replace the old value. The other focus handlers
            // below do the same for their own boxes.
            txtCamName.SelectAll();
        }

        private void txtIP_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            txtIP.SelectAll();
        }

        private void txtPort_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            txtPort.SelectAll();
        }

        private void txtMainURL_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            txtMainURL.SelectAll();
        }

        private void txtSubURL_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            txtSubURL.SelectAll();
        }

        private void txtUsername_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            txtUsername.SelectAll();
        }

        private void txtPassword_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            txtPassword.SelectAll();
        }
    }
}
