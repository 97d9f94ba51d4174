/*
 * A dialog for changing a decoder's IPv4 address, subnet mask and gateway. Clicking OK first
 * pushes the three text boxes into the bound Value, then validates them. If anything differs from
 * DecoderConfig, it checks that a new IP is free and asks the user to log in. If no local adapter
 * shares the decoder's network, it gives the first local adapter a temporary address on that
 * network. It then verifies the login against the decoder's current address and sends the new
 * settings. The first adapter's own address is restored afterwards.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DecoderLib;
using DecoderSetup.UI.Model;
using Melbeno.CameraCommon;
using Melbeno.CameraCommon.CameraHelper;
using Melbeno.DecoderSetup.Core;
using Melbeno.DecoderSetup.Core.CustomMessageBox;
using Melbeno.DecoderSetup.Core.Imported;

namespace DecoderSetup.UI
{
    /// <summary>
    /// NicSettings.xaml 的交互逻辑
    /// </summary>
    public partial class NicSettings : Window
    {
        /// <summary>
        /// Binding source for MainGrid. After CommitBindings its Ipv4, Subnet and Gateway hold the
        /// typed text, and the change check compares them with DecoderConfig.
        /// </summary>
        public NICSettingsValue Value { get; set; }
        /// <summary>
        /// Must be set by the caller before OK is clicked. OkBtn_Click reads its IPv4, SubnetIp,
        /// IPv4Gateway and Port without a null check.
        /// </summary>
        public DecoderProperty DecoderConfig { get; set; }

        public NicSettings()
        {
            InitializeComponent();
            Value = new NICSettingsValue();
            // Only MainGrid's subtree binds to Value, so the three text boxes must sit inside
            // MainGrid to reach it.
            MainGrid.DataContext = Value;
        }

        public static bool IsValidIPAddress(object obj)
        {
            string realVal = Convert.ToString(obj);
            // One octet: 250-255, 200-249, any three digits starting with 0 or 1 (so "010" is
            // accepted), or one or two digits without a leading zero.
            const string ValidIpAddressRegex = "(25[0-5]|2[0-4]\\d|[0-1]\\d{2}|[1-9]?\\d)";
            return Regex.IsMatch(realVal, "^"
             + ValidIpAddressRegex + "\\."
             + ValidIpAddressRegex + "\\."
             + ValidIpAddressRegex + "\\."
             + ValidIpAddressRegex + "$");
        }

        private void CommitBindings(DependencyObject element)
        {
            // Walks only the properties set locally on the element and calls UpdateSource on each
            // data-bound one. This writes the control's current value to its source no matter what
            // update trigger the binding uses.
            LocalValueEnumerator localValues = element.GetLocalValueEnumerator();
            while (localValues.MoveNext())
            {
                LocalValueEntry entry = localValues.Current;
                if (BindingOperations.IsDataBound(element, entry.Property))
                {
                    // The cast requires each bound property to carry a single Binding's
                    // BindingExpression.
                    BindingExpression bindingExpression = (BindingExpression)entry.Value;
                    bindingExpression.UpdateSource();
                }
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Committing first makes Value match the text being validated, because the change test
            // and the saved config read Value rather than the text boxes.
            CommitBindings(txtIp);
            CommitBindings(txtSubnet);
            CommitBindings(txtGateway);

            //检查参数设置是否正确
            IPAddress address;
            // The address must pass the octet pattern and IPAddress.TryParse, and must not be
            // 0.0.0.0. The same three tests are repeated for the subnet and the gateway.
            if (!IsValidIPAddress(txtIp.Text) || 
                !IPAddress.TryParse(txtIp.Text , out address) ||
                txtIp.Text == "0.0.0.0")
            {
                CustomMessageBox.Show(
                    Class.ConstantStrings.InvalidIpAddressMessage,
                    "Invalid IP Address",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                txtIp.Focus();
                txtIp.SelectAll();
                // Marking the event handled and returning leaves DialogResult unset, so the window
                // stays open with the bad field selected for editing.
                e.Handled = true;
                return;
            }
            if (!IsValidIPAddress(txtSubnet.Text) ||
                !IPAddress.TryParse(txtSubnet.Text, out address) ||
                txtSubnet.Text == "0.0.0.0")
            {
                CustomMessageBox.Show(
                    Class.ConstantStrings.InvalidIpAddressMessage,
                    "Invalid IP Address",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                txtSubnet.Focus();
                txtSubnet.SelectAll();
                e.Handled = true;
                return;
            }
            // The subnet is checked as a mask only after it has passed as an address.
            if (!NetworkUtility.CheckIpIsValidSubnetMask(txtSubnet.Text))
            {
                CustomMessageBox.Show(
                    "Incorrect subnet mask.",
                    this.Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                txtSubnet.Focus();
                txtSubnet.SelectAll();
                e.Handled = true;
                return;
            }
            if (!IsValidIPAddress(txtGateway.Text) ||
               !IPAddress.TryParse(txtGateway.Text, out address) ||
               txtGateway.Text == "0.0.0.0")
            {
                CustomMessageBox.Show(
                    Class.ConstantStrings.InvalidIpAddressMessage,
                    "Invalid IP Address",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                txtGateway.Focus();
                txtGateway.SelectAll();
                e.Handled = true;
                return;
            }

            // Only a change to at least one of the three values leads to the login and save
            // sequence. Otherwise the dialog closes with DialogResult false.
            if (Value.Ipv4 != DecoderConfig.IPv4 || Value.Subnet != DecoderConfig.SubnetIp || Value.Gateway != DecoderConfig.IPv4Gateway)
            {
                //检查新的IP是否已经被使用
                if (Value.Ipv4 != DecoderConfig.IPv4)
                {
                    // Only a changed IP is probed for being in use. Keeping the decoder's current
                    // address skips the probe.
                    bool bInUsed = IPValidChecker.IsIPAddressInUseSync(Value.Ipv4);
                    if (bInUsed)
                    {
                        CustomMessageBox.Show(
                            string.Format("The IP ({0}) is already in use. Please select a different IP.", Value.Ipv4),
                            "Invalid IP Address",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        txtIp.Focus();
                        txtIp.SelectAll();
                        return;
                    }
                }
                //modify the decoder the network settings
                //login to decoder
                string loginName = "ADMIN";
                string loginPassword = "1234";
                LoginWindow window = new LoginWindow
                {
                    Title = "MELBENO Decoder Login"
                };
                // The login window opens pre-filled with fixed default credentials, and the user
                // may edit them before confirming.
                window.SetPredefineData(loginName, loginPassword);
                window.Owner = this;
                // If the login dialog is cancelled, nothing is sent and the flow drops to the
                // final return, so this dialog stays open.
                if (window.ShowDialog() == true)
                {
                    //配置decoder
                    NetworkConfigure config = new NetworkConfigure();

                    config.IpAddressV4 = Value.Ipv4;
                    config.GatewayV4 = Value.Gateway;
                    config.SubnetMaskV4 = Value.Subnet;
                    // The decoder's port is narrowed to ushort here and widened back to int for
                    // the login call.
                    config.Port = (ushort)DecoderConfig.Port;

                    bool bInNameWork = false;
                    // 检查 decoder 的 IP 是否在当前 PC 某个网口同网段
                    foreach (NetworkAdapterInfo info in DecoderSetupContext.DevManager.LocalIPs)
                    {
                        // Each local adapter is tested against the decoder's current address (not
                        // the new one), using the newly entered subnet mask. The first match skips
                        // the temporary-address step.
                        if (NetworkUtility.CheckIPIsInner(info.IpAddress, DecoderConfig.IPv4, config.SubnetMaskV4))
                        {
                            bInNameWork = true;
                            break;
                        }
                    }
                    // 如果不在，则把种一个额外的 IP 给 PC (可能出现过的问题)
                    if (!bInNameWork && DecoderSetupContext.DevManager.LocalIPs.Count > 0)
                    {
                        // 计算出同 decoder 同网段的，一个随机的可能的 IP
                        string fakeIp = NetworkUtility.FindAFakeIPInSameNetwork(DecoderConfig.IPv4);
                        // The first local adapter, chosen by physical address, takes the temporary
                        // address with its existing mask and DHCP off. If that fails, the method
                        // returns before any login attempt.
                        if (!NetworkUtility.ChangeLocalIPAddress(
                            DecoderSetupContext.DevManager.LocalIPs[0].PhysicalAddress,
                            fakeIp,
                            DecoderSetupContext.DevManager.LocalIPs[0].SubMask,
                            false))
                        {
                            CustomMessageBox.Show("Failed to save network settings.", "Save Settings");
                            return;
                        }

                        //等待1秒,要不然马上登录失败，确保新的IP起作用了
                        Thread.Sleep(1000);
                    }

                    int loginRetryCount = 0;
                    //要去一个起的作用后，再配置IP参数
                    bool bLoginOk = false;
                    // With no adapter on the decoder's network, this tries up to three times.
                    // Otherwise it runs once. Every attempt, including a successful one, is
                    // followed by a one-second sleep. For example, three failures after a
                    // temporary address cost about four seconds in total, counting the earlier
                    // one-second wait.
                    do
                    {
                        bLoginOk = DecoderSetupContext.Decoder.VerifyLoginInfo(DecoderConfig.IPv4, (int)config.Port , window.LoginName, window.LoginPsd,DecoderConfig);

                        Thread.Sleep(1000);
                        loginRetryCount++;
                    } while (!bInNameWork && !bLoginOk && loginRetryCount < 3);

                    if (!bLoginOk)
                    {
                        // The decoder's error code is read before the local address is restored,
                        // so the adapter change cannot affect what is reported.
                        uint errorCode = DecoderSetupContext.Decoder.GetLastErrorCode();
                        //还原IP 
                        if (!bInNameWork && DecoderSetupContext.DevManager.LocalIPs.Count > 0)
                        {
                            NetworkUtility.ChangeLocalIPAddress(
                                DecoderSetupContext.DevManager.LocalIPs[0].PhysicalAddress,
                                DecoderSetupContext.DevManager.LocalIPs[0].IpAddress,
                                DecoderSetupContext.DevManager.LocalIPs[0].SubMask,
                                DecoderSetupContext.DevManager.LocalIPs[0].DhcpEnabled);
                        }
                        // Error code 1 gets the login-failed message. Every other code is reported
                        // as a network error.
                        if (errorCode == 1)
                        {
                            CustomMessageBox.Show(
                            Class.ConstantStrings.LoginDvrFailedMessage,
                            Class.ConstantStrings.LoginFailedTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        }
                        else
                        {
                            CustomMessageBox.Show(
                            Class.ConstantStrings.NetworkErrorFailedMessage,
                            Class.ConstantStrings.LoginFailedTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        }

                        return;
                    } else
                    {
                        // 保存系统设置
                        DecoderNetworkConfig newConfig = new DecoderNetworkConfig()
                        {
                            Dns = config.MainDns,
                            IpV4 = config.IpAddressV4,
                            Gateway = config.GatewayV4,
                            SubnetIp = config.SubnetMaskV4,
                            UseDhcp = config.DhcpEnabled
                        };
                        // The new settings are sent with the credentials from the login window,
                        // and the decoder is located through DecoderConfig.
                        if (DecoderAccesser.GetInstance().SetDecoderNetworkSetting(newConfig, window.LoginName, window.LoginPsd, DecoderConfig))
                        {
                            CustomMessageBox.Show(
                                "Network settings successfully changed.",
                                "Save Settings");
                            // Setting DialogResult closes the window, but execution continues, so
                            // the local address is still restored below.
                            DialogResult = true;
                            e.Handled = true;
                        } else
                        {
                            // The failure message is queued on the dispatcher, so it appears after
                            // this handler has restored the local address and returned. The window
                            // stays open.
                            App.Current.Dispatcher.BeginInvoke(
                                System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(()=>
                                {
                                    CustomMessageBox.Show("Failed to save network settings.", "Save Settings");
                                    return;
                                })
                                );
                        }
                    }

                    //还原IP ,两种情况下都还原，要不然连接不上设备
                    if (!bInNameWork && DecoderSetupContext.DevManager.LocalIPs.Count > 0)
                    {
                        // Runs after both a successful and a failed save. It restores the first
                        // adapter's recorded address, mask and DHCP flag.
                        NetworkUtility.ChangeLocalIPAddress(
                            DecoderSetupContext.DevManager.LocalIPs[0].PhysicalAddress,
                            DecoderSetupContext.DevManager.LocalIPs[0].IpAddress,
                            DecoderSetupContext.DevManager.LocalIPs[0].SubMask,
                            DecoderSetupContext.DevManager.LocalIPs[0].DhcpEnabled);
                    }
                }

                // otherwise, don't hide the dialog box.
                this.UpdateLayout();
                // This return leaves DialogResult untouched on every path except a successful
                // save.
                return;
            }
            // Nothing changed, so the dialog closes with false.
            DialogResult = false;
            e.Handled = true;
        }

        private void CancelBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with false. Nothing is committed or sent.
            DialogResult = false;
        }

        private void txtIp_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Selecting all text on focus means the next typed characters replace the whole
            // address. The subnet and gateway handlers below do the same.
            txtIp.SelectAll();
        }

        private void txtSubnet_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            txtSubnet.SelectAll();
        }

        private void txtGateway_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            txtGateway.SelectAll();
        }
    }
}
