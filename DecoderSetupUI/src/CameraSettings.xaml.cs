/*
 * Builds the camera page of the setup wizard: a tree of camera sources beside a grid of the
 * decoder's channels. Cameras and recorder servers reported by the device manager's events are
 * kept in _foundNodes and added to the shared CameraSettingsValue tree. Typed-in cameras, and the
 * cameras of servers the user logs into, join the same tree. Cameras reach the grid by drag and
 * drop or by double click, always as clones. The hosted LayoutSettings page picks the grid's
 * layout mode, and the grid is rebuilt each time the page loads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DecoderLib;
using DecoderSetup.UI.Model;
using Melbeno.DecoderSetup.Core;
using Melbeno.DecoderSetup.Core.CustomMessageBox;
using Melbeno.DecoderSetup.Core.Imported;
using Melbeno.Log;

namespace DecoderSetup.UI
{
    /// <summary>
    /// Page 2: output, resolution and layout (the hosted LayoutSettings page), the decoder's channel
    /// grid, and the cameras to drop on its cells: cameras found on the network, the cameras of
    /// recorder servers, and cameras typed in.
    /// </summary>
    public partial class CameraSettings : Page, IPageFunction
    {
        private static readonly ILogger Logger = LogService.GetLogger();

        /// <summary>
        /// The settings values passed in. This page reads them and adds to them, and Reset clears
        /// their camera lists.
        /// </summary>
        private readonly LayoutSettingsValue _layoutSettings;
        private readonly CameraSettingsValue _cameraSettings;
        private readonly LayoutSettings _layoutSettingsPage;
        /// <summary>
        /// Every server and camera the device manager reported, kept apart from the tree.
        /// Page_Loaded uses it to put them back after Reset clears the tree, and HandleLocalDvrCase
        /// searches only these for a server on this PC.
        /// </summary>
        private readonly List<CameraNode> _foundNodes = new List<CameraNode>();
        /// <summary>
        /// Null until the page first loads; the layout handler and double click both check for
        /// that.
        /// </summary>
        private Layout _channelLayout;
        /// <summary>
        /// Where the left button went down, relative to the window, so a later move can be measured
        /// against the system's minimum drag distance.
        /// </summary>
        private Point _dragStart;

        public CameraSettings(LayoutSettingsValue layoutSettings, CameraSettingsValue cameraSettings)
        {
            InitializeComponent();
            _layoutSettings = layoutSettings;
            _cameraSettings = cameraSettings;
            // The tree is bound to this collection once, so it must exist before binding. Later
            // code adds to it and clears it but never replaces it.
            _cameraSettings.CameraNodes = _cameraSettings.CameraNodes ?? new ObservableCollection<CameraNode>();
            CameraTree.ItemsSource = _cameraSettings.CameraNodes;

            _layoutSettingsPage = new LayoutSettings(layoutSettings);
            _layoutSettingsPage.LayoutUpdated += LayoutSettingsPage_LayoutUpdated;
            // A tile click changes only brushes, which may raise no LayoutUpdated.
            _layoutSettingsPage.MouseLeftButtonUp += LayoutSettingsPage_LayoutUpdated;
            LayoutSettingsFrame.Navigate(_layoutSettingsPage);

            DecoderSetupContext.DevManager.AddCamera += DevManager_AddCamera;
            DecoderSetupContext.DevManager.AddDvr += DevManager_AddDvr;
        }

        private void DevManager_AddCamera(object sender, DeviceProfileEventArgs e)
        {
            AddFoundNode(new CameraNode
            {
                Name = e.Profile.DeviceModel + " (" + e.Profile.IPv4Address + ")",
                Type = NodeTypeConverter.ToType(e.Profile.DeviceTypeString),
                IsIp = StreamModeType.IP,
                UrlOrIp = e.Profile.IPv4Address,
                Port = e.Profile.Port,
                Username = e.Profile.DefaultUsername,
                Password = e.Profile.DefaultPassword,
                DeviceModel = e.Profile.DeviceModel,
                Children = new ObservableCollection<CameraNode>()
            });
        }

        private void DevManager_AddDvr(object sender, DeviceProfileEventArgs e)
        {
            // A server is named by its device id and keeps that id in ServerInfo, which each of
            // its cameras later copies. Its Children stay empty until a double click logs in.
            AddFoundNode(new CameraNode
            {
                Name = e.Profile.DeviceId + " (" + e.Profile.IPv4Address + ")",
                Type = NodeType.Server,
                IsIp = StreamModeType.URL,
                UrlOrIp = e.Profile.IPv4Address,
                Port = e.Profile.Port,
                ServerInfo = e.Profile.DeviceId,
                Children = new ObservableCollection<CameraNode>()
            });
        }

        private void AddFoundNode(CameraNode node)
        {
            _foundNodes.Add(node);
            _cameraSettings.CameraNodes.Add(node);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts back any found node missing from the tree, such as after Reset cleared it,
            // without adding one that is still there.
            foreach (var node in _foundNodes.Where(n => !_cameraSettings.CameraNodes.Contains(n)))
            {
                _cameraSettings.CameraNodes.Add(node);
            }
            // Rebuilt on every load, so coming back to the page shows the current layout mode and
            // the saved cameras.
            BuildChannelGrid();
        }

        /// <summary>
        /// A new grid of the selected layout; each cell shows the channel's camera, or the camera
        /// dropped on it before, and fills Layout.SelectedCameras.
        /// </summary>
        private void BuildChannelGrid()
        {
            _channelLayout = new Layout { ShowText = true };
            _channelLayout.SetValue(_cameraSettings.Layout);
            // Unselected falls back to Layout1, so a grid is shown even before the user picks a
            // layout.
            _channelLayout.SetLayout(_layoutSettings.SelectedLayoutMode == LayoutMode.Unselected ? LayoutMode.Layout1 : _layoutSettings.SelectedLayoutMode);
            ChannelGridHost.Content = _channelLayout;
        }

        private void LayoutSettingsPage_LayoutUpdated(object sender, EventArgs e)
        {
            // Acts only when the grid exists, a mode is chosen and that mode differs from the
            // grid's. WPF raises LayoutUpdated on every layout pass, so skipping an equal mode
            // keeps the grid from being rebuilt each time.
            if (_channelLayout != null && _layoutSettings.SelectedLayoutMode != LayoutMode.Unselected
                && _channelLayout.Mode != _layoutSettings.SelectedLayoutMode)
            {
                _channelLayout.SetLayout(_layoutSettings.SelectedLayoutMode);
            }
        }

        private void CameraTree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(null);
        }

        private void CameraTree_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Vector moved = _dragStart - e.GetPosition(null);
            // A drag starts only with the left button down and a move past the minimum distance on
            // either axis. With a minimum of 4 pixels, a 3 by 3 move does nothing, while a 5 by 0
            // move starts a drag.
            if (e.LeftButton != MouseButtonState.Pressed
                || (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance))
            {
                return;
            }
            // Servers cannot be dragged. A camera travels as a clone, under the format name
            // "CameraNode", which a drop target must ask for.
            if (CameraTree.SelectedItem is CameraNode node && node.Type != NodeType.Server)
            {
                DragDrop.DoDragDrop(CameraTree, new DataObject("CameraNode", node.Clone()), DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// On a recorder server: log in and list its cameras under it. On a camera: place it on the
        /// first empty cell.
        /// </summary>
        private void CameraTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(CameraTree.SelectedItem is CameraNode node))
            {
                return;
            }
            if (node.Type != NodeType.Server)
            {
                // The grid gets a clone of the camera; with no grid yet, nothing happens.
                _channelLayout?.AddCameraNode((CameraNode)node.Clone());
                return;
            }
            // A server that has listed its cameras once is not asked again, so its children are
            // not added twice.
            if (node.Loaded)
            {
                return;
            }

            var loginWindow = new LoginWindow { Owner = Application.Current.MainWindow, Title = "Server Login" };
            if (loginWindow.ShowDialog() != true)
            {
                return;
            }
            // A failed login stops here and leaves Loaded false, so the next double click tries
            // again.
            if (!DvrHelper.LoginDvr(loginWindow.LoginName, loginWindow.LoginPsd, node.UrlOrIp, node.Port))
            {
                CustomMessageBox.Show(Class.ConstantStrings.LoginDvrFailedMessage, Class.ConstantStrings.LoginFailedTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var decoder = DecoderSetupContext.MainWin.GetDecoderSettingsPage().GetSelectedDecoder();
            // A camera the server reports as Disable (NodeType.Unknow) gets no connection and no URL.
            foreach (var camera in DvrHelper.GetCamerasFromDVR(decoder, loginWindow.LoginName, node.UrlOrIp, node.Port)
                         .Where(camera => camera.Type != NodeType.Unknow))
            {
                node.Children.Add(new CameraNode
                {
                    Name = camera.CameraName,
                    Type = camera.Type,
                    IsIp = StreamModeType.URL,
                    UrlOrIp = camera.Url,
                    SubStreamUrl = camera.SubStreamUrl,
                    Username = camera.Username,
                    Password = camera.Password,
                    ServerInfo = node.ServerInfo,
                    Children = new ObservableCollection<CameraNode>()
                });
            }
            // Set only after the listing finishes; an exception from DvrHelper leaves it false.
            node.Loaded = true;
        }

        private void AddCameraMenu_Click(object sender, RoutedEventArgs e)
        {
            var window = new AddCamera { Owner = Application.Current.MainWindow };
            if (window.ShowDialog() != true)
            {
                return;
            }
            var value = window.CamValue;
            // The credentials are appended to the URLs as text. User "a" with password "b" adds
            // "?username=a?password=b". An empty SubUrl stays empty rather than getting the
            // credentials alone.
            string credentials = "?username=" + value.Username + "?password=" + value.Password;
            // A port that does not parse as an int falls back to 554, the standard RTSP port.
            _cameraSettings.CameraNodes.Add(new CameraNode
            {
                Name = value.CameraName,
                Type = NodeType.Unknow,
                IsIp = StreamModeType.URL,
                UrlOrIp = value.MainUrl + credentials,
                SubStreamUrl = string.IsNullOrEmpty(value.SubUrl) ? "" : value.SubUrl + credentials,
                Port = int.TryParse(value.RTSPPort, out int port) ? port : 554,
                Username = value.Username,
                Password = value.Password,
                ManuallyAdded = true,
                Children = new ObservableCollection<CameraNode>()
            });
        }

        public void ClosePopUpMenu()
        {
            CameraMenu.IsOpen = false;
        }

        /// <summary>
        /// A recorder server on this PC is known to the decoder by this PC's address in the
        /// decoder's subnet: its cameras are listed under that address, so cells pointing at this PC
        /// show camera names.
        /// </summary>
        public void HandleLocalDvrCase()
        {
            try
            {
                var decoder = DecoderSetupContext.MainWin.GetDecoderSettingsPage().GetSelectedDecoder();
                var localIPs = DecoderSetupContext.DevManager.LocalIPs;
                var dvrList = DecoderSetupContext.DevManager.DvrList;
                if (decoder == null || dvrList == null)
                {
                    return;
                }
                // The first local address that NetworkUtility.CheckIPIsInner places in the
                // decoder's subnet, using that interface's mask. It is null when no interface
                // qualifies.
                var pcAddress = localIPs.FirstOrDefault(info => NetworkUtility.CheckIPIsInner(info.IpAddress, decoder.IPv4, info.SubMask))?.IpAddress;
                var localDvr = _foundNodes
                    .Where(node => node.Type == NodeType.Server)
                    .Select(node => dvrList.GetDeviceProfileExByIP(node.UrlOrIp))
                    .FirstOrDefault(dvr => dvr != null && (dvr.IPv4Address == "127.0.0.1" || localIPs.Any(info => info.IpAddress == dvr.IPv4Address)));
                // Unless there is both a local server and an address the decoder can reach, the
                // camera list is left as it was.
                if (localDvr == null || pcAddress == null)
                {
                    return;
                }

                var cameras = DvrHelper.GetCamerasInfoFromDvr(localDvr.IPv4Address, localDvr.Port);
                // Every camera's Url becomes pcAddress, the address at which the decoder reaches
                // this PC, and the old list is then replaced, not merged.
                cameras.ForEach(camera => camera.Url = pcAddress);
                _cameraSettings.ClearCameraList();
                _cameraSettings.AddNewList(cameras);
            }
            catch (Exception ex)
            {
                // Any failure is only logged, not shown to the user.
                Logger.Error("HandleLocalDvrCase " + ex.Message);
            }
        }

        #region IPageFunction Members

        public bool Verify()
        {
            // This page sets no condition for moving on.
            return true;
        }

        public string GetTitleLabel()
        {
            return "Camera Settings";
        }

        public void Reset()
        {
            Layout.Reset();
            // Clears the saved cell cameras, the tree and the camera list. Found servers and
            // cameras come back from _foundNodes on the next Page_Loaded.
            _cameraSettings.Layout.SelectedCameras.Clear();
            _cameraSettings.CameraNodes.Clear();
            _cameraSettings.ClearCameraList();
            _layoutSettingsPage.Reset();
        }

        #endregion
    }
}
