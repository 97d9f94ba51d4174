/*
 * Lists decoders found on the network in a grid, lets the user choose exactly one, and logs into
 * it before the wizard moves on. Device-detection events feed AddDecoder, which inserts or updates
 * rows in the Decoders collection that the grid shows. Verify handles the login: it loads saved
 * credentials on first use, offers a password change when a particular model still has default
 * credentials, then repeats a login dialog until the login and profile load succeed or the user
 * cancels. Credentials are kept in DecoderCreds and written to a JSON file after every change,
 * with passwords passed through SecurityHelper on the way in and out.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using Melbeno.DecoderSetup.Core;
using System.Windows;
using Melbeno.LockedRecord.Common;
using Melbeno.Log;
using System.Windows.Interop;
using Melbeno.CameraCommon.CameraHelper;
using DecoderLib;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using Melbeno.DecoderSetup.Core.CustomMessageBox;

namespace DecoderSetup.UI
{
    /// <summary>
    /// One saved login per decoder, keyed by the IP string; this shape is what gets serialized to
    /// and from the credentials JSON file.
    /// </summary>
    internal class DecoderCredential
    {
        public string IP { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

        public DecoderCredential(string ip, string user, string password)
        {
            IP = ip;
            User = user;
            Password = password;
        }

        /// <summary>
        /// Gives SaveDecoderCreds a separate copy, so encoding the password for the file does not
        /// change the plain value held in memory.
        /// </summary>
        public DecoderCredential Clone()
        {
            return new DecoderCredential(IP, User, Password);
        }
    }
    public partial class DecoderSettings : Page, IPageFunction
    {
        public System.Collections.ObjectModel.ObservableCollection<DecoderProperty> Decoders;

        /// <summary>
        /// Resolved against the process working directory when the page is built, not the
        /// executable's folder, so starting the program from elsewhere reads and writes a different
        /// file.
        /// </summary>
        private string DecoderCredsFile = Environment.CurrentDirectory + "\\pwd.json";
        /// <summary>
        /// In-memory credentials with decoded passwords; lookups use exact, case-sensitive IP
        /// matching.
        /// </summary>
        private List<DecoderCredential> DecoderCreds = new List<DecoderCredential>();
        /// <summary>
        /// Makes the file read happen at most once per page instance; it is set only after a read
        /// that succeeds or fails on malformed JSON.
        /// </summary>
        private bool IsDecoderCredsLoaded = false;

        private readonly string DefaultPassword = "1234";
        private readonly string DefaultUsername = "ADMIN";

        private static readonly ILogger Logger = LogService.GetLogger();

        // Method to load decoder credentials
        private void LoadDecoderCredentials()
        {
            // After the first load, later calls do nothing, so edits made to the file while the
            // program runs are not picked up.
            if (!IsDecoderCredsLoaded)
            {
                try
                {
                    if (System.IO.File.Exists(DecoderCredsFile))
                    {
                        string decoderCredsJson = System.IO.File.ReadAllText(DecoderCredsFile);
                        DecoderCreds = JsonConvert.DeserializeObject<List<DecoderCredential>>(decoderCredsJson);
                        // A file holding just "null" deserializes to null; replacing it with an
                        // empty list keeps later ForEach and FirstOrDefault calls from throwing.
                        if (DecoderCreds == null)
                        {
                            DecoderCreds = new List<DecoderCredential>();
                        }
                        DecoderCreds.ForEach(credential =>
                        {
                            credential.Password = SecurityHelper.DecodeText(credential.Password);
                        });
                    }
                }
                catch (JsonReaderException)
                {
                    // Malformed JSON gives an empty list instead of an error. Other exceptions,
                    // such as a failing file read or decode, leave this method and
                    // IsDecoderCredsLoaded stays false.
                    DecoderCreds = new List<DecoderCredential>();
                }

                IsDecoderCredsLoaded = true;
            }
        }

        // Method to save decoder credentials
        private void SaveDecoderCreds()
        {
            try
            {
                // An empty list overwrites an existing file with an empty JSON array. When no file
                // exists yet, the code below writes the serialized empty list and creates it.
                if (DecoderCreds.Count == 0 && System.IO.File.Exists(DecoderCredsFile))
                {
                    System.IO.File.WriteAllText(DecoderCredsFile, "[]");
                    return;
                }

                // Encoding works on clones so DecoderCreds keeps plain passwords for
                // IsDefaultCreds and SearchCreds.
                var cloned = new List<DecoderCredential>();
                DecoderCreds.ForEach(c => cloned.Add(c.Clone()));
                cloned.ForEach(credential =>
                {
                    credential.Password = SecurityHelper.EncodeText(credential.Password);
                });

                string decoderCredsJson = JsonConvert.SerializeObject(cloned, Newtonsoft.Json.Formatting.Indented);
                System.IO.File.WriteAllText(DecoderCredsFile, decoderCredsJson);
            }
            catch (Exception)
            {
            }
        }

        // Update or add decoder credentials
        private void UpdateDecoderCreds(string ip, string user, string pwd)
        {
            // Looks up the entry by exact IP, updates it or adds a new one, then saves the whole
            // list, so each call rewrites the file.
            var credential = DecoderCreds.FirstOrDefault(c => c.IP.Equals(ip));
            if (credential != null)
            {
                credential.User = user;
                credential.Password = pwd;
            }
            else
            {
                DecoderCreds.Add(new DecoderCredential(ip, user, pwd));
            }

            SaveDecoderCreds();
        }

        // Check if default credentials are being used
        private bool IsDefaultCreds(string ip)
        {
            // No saved entry for this IP counts as default credentials, so a decoder that was
            // never logged into from here gets the change-password prompt.
            if (DecoderCreds == null || DecoderCreds.Count == 0)
            {
                return true;
            }

            var cred = DecoderCreds.FirstOrDefault(c => c.IP.Equals(ip));
            if (cred == null)
            {
                return true;
            }

            // Both username and password must match the defaults. A changed username with the
            // default password does not count as default.
            return cred.User == DefaultUsername && cred.Password == DefaultPassword;
        }

        // Search for credentials
        private void SearchCreds(string ip, ref string user, ref string pwd)
        {
            // With no match, user and pwd keep the values the caller passed in, which in Verify
            // are the defaults.
            var credential = DecoderCreds.FirstOrDefault(c => c.IP.Equals(ip));
            if (credential != null)
            {
                user = credential.User;
                pwd = credential.Password;
            }
        }

        public DecoderSettings()
        {
            // Subscribing to AddDecoder here means detection events fill Decoders for as long as
            // the page object exists; AddDecoder skips them whenever another page is showing.
            InitializeComponent();
            Decoders = new System.Collections.ObjectModel.ObservableCollection<DecoderProperty>();
            DecoderSetupContext.DevManager.AddDecoder += AddDecoder;
            DecodersGrid.AutoGeneratingColumn += DecodersGrid_AutoGeneratingColumn;
            DecodersGrid.ItemsSource = Decoders;
        }

        private void DecodersGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            System.ComponentModel.PropertyDescriptor propDesc = e.PropertyDescriptor as System.ComponentModel.PropertyDescriptor;
            // The generated IsActivated column is replaced with a text column whose binding goes
            // through ActivateStatusConverter, so the activation flag shows as text instead of a
            // checkbox.
            if (propDesc.Name == "IsActivated")
            {
                e.Column = new DataGridTextColumn();
                DataGridTextColumn col = e.Column as DataGridTextColumn;
                col.Binding = new Binding("IsActivated");
                ActivateStatusConverter converter = new ActivateStatusConverter();
                if (col != null)
                    (col.Binding as Binding).Converter = converter;
            }

            // Create Short Name Header
            var att = propDesc.Attributes[typeof(ColumnNameAttribute)] as ColumnNameAttribute;
            // A ColumnNameAttribute on a property overrides the generated header; properties
            // without one keep their property name.
            if (att != null)
            {
                e.Column.Header = att.Name;
            }
            // OldId is kept on each row for comparisons but gets no grid column.
            if (propDesc.Name == "OldId")
            {
                e.Cancel = true;
            }
        }

        private void AddDecoder(object sender, DeviceProfileEventArgs e)
        {
            // Detection events that arrive while another wizard page is shown are dropped and
            // those decoders are not added.
            if (DecoderSetupContext.MainWin.GetCurrentPageIndex() != (int)Pages.PageIndex.DecodePage)
                return;

            // The ID is the next row number as two digits; with three rows already listed, the new
            // decoder gets "04". An update below keeps the existing row's ID instead.
            DecoderProperty dec = new DecoderProperty()
            {
                ID = (Decoders.Count + 1).ToString("00"),
                DeviceType = e.Profile.DeviceModel,
                IPv4 = e.Profile.IPv4Address,
                Port = e.Profile.Port,
                SoftwareVersion = e.Profile.FirmwareVersion,
                SerialNumber = e.Profile.DeviceId,
                IPv4Gateway = e.Profile.IPv4Gateway,
                SubnetIp = e.Profile.IPv4SubnetMask,
                Mac = e.Profile.MacAddress.ToUpper(),
                IsActivated = e.Profile.IsActivated,
                OldId = e.Profile.OldDeviceId,
            };

            // Update if found
            for (int i = 0; i < Decoders.Count; i++)
            {
                // Rows match on IPv4, ignoring letter case. A decoder that reports a new address
                // therefore becomes a new row, and its old row stays.
                if (Decoders[i].IPv4.ToLower() == e.Profile.IPv4Address.ToLower())
                {
                    dec.ID = Decoders[i].ID;
                    // The new profile is compared only after taking the existing ID. An unchanged
                    // device then compares equal and the grid is not rebuilt.
                    if (dec.CompareTo(Decoders[i]) == 0)
                    {
                        // No changes... Do nothing
                        return;
                    }
                    // Replacing the item and then rebinding through UpdateDecoderList refreshes
                    // the displayed values and restores the selection.
                    Decoders[i] = dec;
                    UpdateDecoderList();
                    return;
                }
            }

            // Otherwise add and select this one
            Decoders.Add(dec);
            // New rows are selected as they arrive, so the most recently detected decoder ends up
            // selected.
            DecodersGrid.SelectedIndex = Decoders.Count - 1;
            DecodersGrid.UpdateLayout();
            DecodersGrid.Focus();
        }

        public bool Verify()
        {
            // An existing session skips the whole login flow. DecodersGrid_SelectionChanged
            // releases that session whenever the selection changes.
            if (DecoderSetupContext.Decoder.IsLogged())
                return true;

            // Verify Connectivity and Credentials
            if (DecodersGrid.SelectedItems.Count > 1 || DecodersGrid.SelectedItems.Count == 0)
                return false;

            // The selection check above ensures exactly one row here, so GetSelectedDecoder cannot
            // return null.
            if (!GetSelectedDecoder().IsActivated)
                return true; //Ignore checking login info if not activated

            string errorText = "Unable to load settings from the decoder. " +
                "Please verify that the decoder is on the same network range as the system the MELBENO Decoder Setup Utility is being run on and try again. If you continue to experience problems please contact your technical support representative.";
            string password = DefaultPassword, username = DefaultUsername;
            LoadDecoderCredentials();

            var dec = (DecoderProperty)DecodersGrid.SelectedItems[0];

            // Only this device model gets the default-password check and the lookup of stored
            // credentials.
            if (dec.DeviceType.Equals("VH-DECODER-4K"))
            {
                // For NSIB, Check if Default Credentials are the same... Show Msg
                if (IsDefaultCreds(dec.IPv4))
                {
                    // Only Yes is handled. Answering No leaves username and password at the
                    // defaults without a message.
                    switch (CustomMessageBox.Show("You are using the default password, do you want to change it?",
                        "Default Credentials",
                        MessageBoxButton.YesNo, MessageBoxImage.Warning))
                    {
                        case MessageBoxResult.Yes:
                            LoginWindow loginWindow = new LoginWindow()
                            {
                                Owner = Application.Current.MainWindow,
                                Title = "MELBENO Decoder Login"
                            };

                            loginWindow.ChangeOkButtonCaption("Change");
                            // The username stays fixed at the default and only a new password is
                            // entered, because the change below logs in with the default pair.
                            loginWindow.SetPredefineData(DefaultUsername, "");
                            loginWindow.TxtboxUsername.IsEnabled = false;
                            loginWindow.TxtboxPassword.Focus();

                            if (loginWindow.ShowDialog() == true)
                            {
                                // Logs in with the default pair before changing the password. Only
                                // a successful change replaces the defaults used for the login
                                // loop.
                                DorlezoHelper.Instance.Init(dec.IPv4, DefaultUsername, DefaultPassword, dec.DeviceType);

                                if (DorlezoHelper.Instance.ChangePassword(loginWindow.LoginName, loginWindow.LoginPsd))
                                {
                                    CustomMessageBox.Show("Password changed",
                                    "Password Change",
                                    MessageBoxButton.OK, MessageBoxImage.Information);

                                    // Update new username and pass
                                    username = loginWindow.LoginName;
                                    password = loginWindow.LoginPsd;
                                }
                                else
                                {
                                    CustomMessageBox.Show("Password change failed",
                                    "Password Change",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                            }
                            else
                            {
                                CustomMessageBox.Show("Password change canceled, you will login with default user and password",
                                    "Password Change",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            break;
                    }
                }
                else
                {
                    SearchCreds(dec.IPv4, ref username, ref password);
                }
            }

            // Whatever pair was chosen above is saved before the loop, so it is stored even if the
            // user cancels the login dialog.
            UpdateDecoderCreds(dec.IPv4, username, password);
            // Each pass shows a new login dialog prefilled with the last pair entered. The loop
            // ends on cancel, on a failed profile load, or returns true on success.
            for (; ; )
            {
                var loginWindow = new LoginWindow()
                {
                    Owner = Application.Current.MainWindow,
                    Title = "MELBENO Decoder Login"
                };
                loginWindow.SetPredefineData(username, password);

                if (loginWindow.ShowDialog() != true)
                {
                    // user cancel login
                    break;
                }
                else
                {
                    {
                        // On success the typed pair is saved, replacing the stored entry, and the
                        // profile is loaded. HandleLocalDvrCase then runs on the cameras page
                        // before the wizard may move on.
                        if (DecoderSetupContext.Decoder.VerifyLoginInfo(dec.IPv4, dec.Port, loginWindow.LoginName, loginWindow.LoginPsd, dec))
                        {
                            UpdateDecoderCreds(dec.IPv4, loginWindow.LoginName, loginWindow.LoginPsd);
                            if (DecoderSetupContext.Decoder.LoadDecoderProfile(dec))
                            {
                                DecoderSetupContext.MainWin.GetCamerasSettingsPage().HandleLocalDvrCase();
                                return true;
                            }
                            else
                            {
                                // Error: Unable to Load Data
                                CustomMessageBox.Show(errorText, "Load Settings Failed",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                                // Releasing the connection after a failed load means a later
                                // Verify does not find a logged-in session and starts a fresh
                                // login.
                                DecoderSetupContext.Decoder.ReleaseResource();
                                break;
                            }
                        }
                        else
                        {
                            // On failure the same values are checked a second time before an error
                            // is shown.
                            if (DecoderSetupContext.Decoder.VerifyLoginInfo(dec.IPv4, dec.Port, loginWindow.LoginName, loginWindow.LoginPsd, dec))
                            {
                                UpdateDecoderCreds(dec.IPv4, loginWindow.LoginName, loginWindow.LoginPsd);
                                if (DecoderSetupContext.Decoder.LoadDecoderProfile(dec))
                                {
                                    DecoderSetupContext.MainWin.GetCamerasSettingsPage().HandleLocalDvrCase();
                                    return true;
                                }
                                else
                                {
                                    // Error: Unable to Load Data
                                    CustomMessageBox.Show(errorText, "Load Settings Failed",
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                                    DecoderSetupContext.Decoder.ReleaseResource();
                                    break;
                                }
                            }
                            else
                            {
                                // An error code of 1 selects the login-failed text and any other
                                // code the network-error text.
                                CustomMessageBox.Show((DecoderSetupContext.Decoder.GetLastErrorCode() == 1) ?
                                    Class.ConstantStrings.LoginDvrFailedMessage :
                                    Class.ConstantStrings.NetworkErrorFailedMessage,
                                    Class.ConstantStrings.LoginFailedTitle,
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                                loginWindow.SetPredefineData(loginWindow.LoginName, loginWindow.LoginPsd);
                                // Keeps the rejected pair so the next dialog opens with what the
                                // user typed rather than the saved values.
                                username = loginWindow.LoginName;
                                password = loginWindow.LoginPsd;
                            }
                        }

                    }
                }
            }
            return false;
        }

        public string GetTitleLabel()
        {
            return "Decoder Setup";
        }

        public void Reset()
        {
        }

        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            RefreshDecoderList(true);
            e.Handled = true;
        }

        private void RefreshDecoderList(bool bForceDelay)
        {
            Logger.Info("RefreshDecoderList");
            AutoWaitCursor.Show();
            RefreshBtn.IsEnabled = false;
            // The grid is emptied and repainted before detection restarts, so devices from the
            // previous scan do not stay listed while new results arrive.
            Decoders.Clear();
            WpfApplication.DoEvents();
            // The manual Refresh button passes true and waits 200 ms first; the refresh after an
            // IP change passes false.
            if (bForceDelay)
                Thread.Sleep(200);
            // To avoid showing old devices, we send to refresh device list in background process
            DecoderSetupContext.DevManager.RestartDecoderDetection(new WindowInteropHelper(Application.Current.MainWindow).Handle, true);

            // Rebinding after the restart selects the last row, or none when no decoders have been
            // reported yet.
            UpdateDecoderList();
            RefreshBtn.IsEnabled = true;
        }

        private void IpSetup_Click(object sender, RoutedEventArgs e)
        {
            if (DecodersGrid.SelectedItems.Count > 1 || DecodersGrid.SelectedItems.Count == 0)
                return;

            DecoderProperty pref = (DecoderProperty)DecodersGrid.SelectedItems[0];
            // Network settings can only be opened for an activated decoder; otherwise the user
            // gets a warning and nothing changes.
            if (!pref.IsActivated)
            {
                CustomMessageBox.Show("The decoder is not activated, please activate the decoder and try again.",
                    GetTitleLabel(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var nicSettingsWin = new NicSettings
            {
                Owner = Application.Current.MainWindow,
                Value = { Ipv4 = pref.IPv4, Subnet = pref.SubnetIp, Gateway = pref.IPv4Gateway },
                DecoderConfig = pref
            };
            // Only a confirmed dialog triggers a rescan, since the decoder may now report a
            // different address.
            if (nicSettingsWin.ShowDialog().GetValueOrDefault())
            {
                Application.Current.MainWindow.UpdateLayout();
                RefreshDecoderList(false);
            }
            else
            {
                Application.Current.MainWindow.UpdateLayout();
            }

            e.Handled = true;
        }

        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DecodersGrid.SelectedItems.Count > 1 || DecodersGrid.SelectedItems.Count == 0)
                return;
            // Moves on only with exactly one row selected. Unlike the Enter key, a double-click on
            // an empty or multiple selection does nothing.
            DecoderSetupContext.MainWin.NextPage(false);
        }

        private void DecodersGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Marking Enter as handled stops the grid's default move to the next row before
                // the page changes. No selection check is made here.
                e.Handled = true;
                DecoderSetupContext.MainWin.NextPage(false);
            }
        }

        public DecoderProperty GetSelectedDecoder()
        {
            // Returns null unless exactly one decoder is selected, so callers must check the
            // result or the selection first.
            if (DecodersGrid.SelectedItems.Count > 1 || DecodersGrid.SelectedItems.Count == 0)
                return null;

            return (DecoderProperty)DecodersGrid.SelectedItems[0];
        }

        public void UpdateDecoderList()
        {
            // Rebinding forces the grid to redraw replaced items. The old index is kept only if it
            // lies before the last row; otherwise the last row is selected. With 5 rows, index 2
            // stays 2 and -1 becomes 4; with no rows the result is -1.
            int selectedIndex = DecodersGrid.SelectedIndex;
            DecodersGrid.ItemsSource = null;
            DecodersGrid.ItemsSource = Decoders;
            DecodersGrid.SelectedIndex = (selectedIndex > -1 && selectedIndex < (Decoders.Count - 1))
                ? selectedIndex : Decoders.Count - 1;
            WpfApplication.DoEvents();
        }

        /// <summary>
        /// Activation is left to the next page, so this only advances the wizard.
        /// </summary>
        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            DecoderSetupContext.MainWin.NextPage(false);
            e.Handled = true;
        }

        private void DecodersGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every selection change drops any decoder session and resets the main window, so
            // moving to another row always needs a new login in Verify.
            DecoderSetupContext.Decoder.ReleaseResource();
            DecoderSetupContext.MainWin.Reset();

            if (DecodersGrid.SelectedItems.Count > 1 || DecodersGrid.SelectedItems.Count == 0)
            {
                // With zero or several rows selected, Activate is turned off but IpSetup keeps its
                // current state; IpSetup_Click checks the selection itself.
                ActivateButton.IsEnabled = false;
                return;
            }

            IpSetup.IsEnabled = true;
            DecoderProperty pref = (DecoderProperty)DecodersGrid.SelectedItems[0];
            // Activate is offered only for a decoder that reports itself as not yet activated.
            ActivateButton.IsEnabled = !pref.IsActivated;
        }
    }
}
