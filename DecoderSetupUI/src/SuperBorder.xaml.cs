/*
 * A camera tile that accepts a dragged CameraNode and copies its address, stream URLs, credentials
 * and names into the SuperBorderValue held as BorderGrid's DataContext. For IP-mode nodes the user
 * confirms credentials before the node is applied. Applying a node also tries to save a JPEG
 * snapshot, named by the tile's Id, in the current directory. The delete button hides the tile's
 * text and preview and removes that snapshot file.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using DecoderSetup.UI.Model;
using Melbeno.DecoderSetup.Core;
using Melbeno.DecoderSetup.Core.CustomMessageBox;

namespace DecoderSetup.UI
{
    /// <summary>
    /// SuperBorder.xaml 的交互逻辑
    /// </summary>
    public partial class SuperBorder : UserControl
    {
        /// <summary>
        /// Hold the last applied node's address, port and credentials, which are used for the
        /// snapshot login.
        /// </summary>
        public string m_sIP { get; set; }
        public int m_nPort { get; set; }
        public string m_sUsername { get; set; }
        public string m_sPassword { get; set; }

        public SuperBorder()
        {
            InitializeComponent();
            // Every handler casts DataContext to SuperBorderValue, so it must stay that type.
            BorderGrid.DataContext = new SuperBorderValue() { IpOrUrl = "", ShowText = false };
        }

        private void InnerBorder_Drop(object sender, DragEventArgs e)
        {
            //取得拖曳進來的資料
            if (e.Data.GetDataPresent("CameraNode"))
            {
                // Data of any other type comes back as null through "as", and the drop is then
                // ignored.
                var cameraNode = e.Data.GetData("CameraNode", true) as CameraNode;
                
                if (cameraNode != null)
                {
                    // Only IP-mode nodes prompt for credentials. If the prompt is cancelled, the
                    // tile keeps its previous contents.
                    if (cameraNode.IsIp == DecoderLib.StreamModeType.IP)
                    {
                        //是IP输入，给予用户提示，输入登录验证
                        LoginWindow window = new LoginWindow
                        {
                            Owner = Application.Current.MainWindow,
                            Title = "Camera Login"
                        };
                        window.SetPredefineData(cameraNode.Username, cameraNode.Password);
                        if (window.ShowDialog() == true)
                        {
                            // The confirmed credentials are written back into the dropped node
                            // object itself before it is applied.
                            cameraNode.Username = window.LoginName;
                            cameraNode.Password = window.LoginPsd;

                            SetCameraNode(cameraNode);
                        }
                    }
                    else
                    {
                        SetCameraNode(cameraNode);
                    }
                }
            }
        }

        private bool StringStartsWithTwoDigits(string input)
        {
            // Matches a name that starts with exactly two digits followed by " - ". SetCameraNode
            // then strips those five characters, so "07 - Lobby" is shown as "Lobby". Name must
            // not be null, because both this match and the Length test need a string.
            const string pattern = @"^\d{2} - ";
            return Regex.IsMatch(input, pattern);
        }

        public void SetCameraNode(CameraNode cameraNode)
        {
            // These copies feed the snapshot login further down.
            m_sIP = cameraNode.UrlOrIp;
            m_nPort = cameraNode.Port;
            m_sUsername = cameraNode.Username;
            m_sPassword = cameraNode.Password;

            App.Logger.Info(cameraNode.UrlOrIp);

            // When no RTSP URL can be generated, the raw address stands in for it. Mode is IP
            // only for an IP node with no generated URL; everything else is URL.
            string url = UrlHelper.GeneratorRtspUrl(cameraNode);
            // A node's own sub-stream URL is used when present. Otherwise one is derived from the
            // generated URL, or from the raw address when no URL was generated.
            string subStreamUrl = string.IsNullOrEmpty(cameraNode.SubStreamUrl)
                ? UrlHelper.ConvertToSubStream(string.IsNullOrEmpty(url) ? cameraNode.UrlOrIp : url) : cameraNode.SubStreamUrl;
            //赋值
            ((SuperBorderValue)BorderGrid.DataContext).SubStreamUrl = subStreamUrl;
            ((SuperBorderValue)BorderGrid.DataContext).IpOrUrl = string.IsNullOrEmpty(url) ? cameraNode.UrlOrIp : url;
            ((SuperBorderValue)BorderGrid.DataContext).ShowText = cameraNode.Name.Length > 0;
            ((SuperBorderValue)BorderGrid.DataContext).StreamMode =
                string.IsNullOrEmpty(url) && cameraNode.IsIp == DecoderLib.StreamModeType.IP
                    ? DecoderLib.StreamModeType.IP
                    : DecoderLib.StreamModeType.URL;
            ((SuperBorderValue) BorderGrid.DataContext).Port = cameraNode.Port;
            ((SuperBorderValue) BorderGrid.DataContext).Username = cameraNode.Username;
            ((SuperBorderValue) BorderGrid.DataContext).Password = cameraNode.Password;

            ((SuperBorderValue) BorderGrid.DataContext).ChannelNumberInCamera = cameraNode.ChannelNumberInCamera;
            // 新增字段记录原始的 server name (UUID) 
            ((SuperBorderValue) BorderGrid.DataContext).ServerName = cameraNode.ServerInfo;
            ((SuperBorderValue) BorderGrid.DataContext).CameraTypeFriendlyText = cameraNode.DeviceModel;

            ((SuperBorderValue)BorderGrid.DataContext).CameraName = StringStartsWithTwoDigits(cameraNode.Name)
                ? cameraNode.Name.Substring(5)
                : cameraNode.Name;

            //抓拍一张
            string savePath = Directory.GetCurrentDirectory() + "\\" + ((SuperBorderValue)BorderGrid.DataContext).Id.ToString() + ".jpg";
            // The snapshot path is the current directory plus the tile's Id and ".jpg". Logging in
            // with the node's credentials comes first. If capture fails after a good login, the
            // existing preview is left unchanged.
            if (DecoderLib.SdkHelper.CameraInstance.VerifyLoginInfo(m_sIP, m_nPort,
                    m_sUsername, m_sPassword))
            {
                // Only a successful capture points the preview at the saved file.
                if (DecoderLib.SdkHelper.CameraInstance.CaptureJPG(1, 0, savePath))
                {
                    //缓存文件，防止抓拍成功后，文件立马又被删除
                    ((SuperBorderValue)BorderGrid.DataContext).ShowPreviewFromFile = savePath;
                }
            }
            else
            {
                //错误的登录
                File.Delete(savePath);
                ((SuperBorderValue)BorderGrid.DataContext).ShowPreviewFromFile = "";
            }

            // The SDK is released on every path, whether login and capture succeeded or failed.
            DecoderLib.SdkHelper.CameraInstance.SdkRelease();
        }

        /// <summary>
        /// Each click flips between the main stream and the sub stream.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((SuperBorderValue)BorderGrid.DataContext).IsMainStream = !((SuperBorderValue)BorderGrid.DataContext).IsMainStream;
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult rst = CustomMessageBox.Show("Are you sure you want to delete the camera information?",
                                     "Delete Camera",
                                     MessageBoxButton.YesNo,
                                     MessageBoxImage.Question);
            // Only a Yes answer clears the tile. The address, credentials and stream fields stay
            // in the data context.
            if (rst == MessageBoxResult.Yes)
            {
                ((SuperBorderValue)BorderGrid.DataContext).ShowText = false;
                ((SuperBorderValue)BorderGrid.DataContext).ShowPreviewFromFile = "";

                // Rebuilds the same Id-based path SetCameraNode used. File.Delete does not throw
                // when the file is absent.
                string savePath = Directory.GetCurrentDirectory() + "\\" + ((SuperBorderValue)BorderGrid.DataContext).Id.ToString() + ".jpg";
                File.Delete(savePath);
            }
        }
    }
}
