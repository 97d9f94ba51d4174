/*
 * Builds a grid of camera cells for a decoder screen layout and tracks which cell is selected.
 * Setting a mode rebuilds the grid. Each cell gets a sequential id starting at 1, and when
 * ShowText is on, that id is used to read the decoder's channel config into a SuperBorderValue.
 * Those values are cached in a static map keyed by id, so they survive rebuilds until Reset is
 * called. When a LayoutValue has been set before the mode, every text-showing cell's value is also
 * appended to its SelectedCameras list, in creation order.
 */
using DecoderLib;
using DecoderSetup.UI.Model;
using Melbeno.DecoderSetup.Core;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Melbeno.Log;

namespace DecoderSetup.UI
{
    /// <summary>
    /// Layout.xaml 的交互逻辑
    /// </summary>
    public partial class Layout : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// One logger shared by every Layout; only CreateBorder writes to it, when a channel config
        /// cannot be read.
        /// </summary>
        private static readonly ILogger Logger = LogService.GetLogger();

        private bool _selected;
        private LayoutMode _mode;
        private LayoutValue _value;

        public event EventHandler MouseLeftButtonDown;

        /// <summary>
        /// Cache of cell values keyed by cell id, shared by all Layout instances. A rebuilt cell
        /// with an id already present gets the stored value back instead of re-reading the channel
        /// config.
        /// </summary>
        private static Dictionary<uint, SuperBorderValue> SuperBorderList = new Dictionary<uint, SuperBorderValue>();

        /// <summary>
        /// Id of the last cell created. Each Generate* method sets it back to 0, and CreateBorder
        /// increments it before use, so cells are numbered 1..N in creation order.
        /// </summary>
        private static uint _idCount = 0;

        public LayoutValue Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        public Layout()
        {
            this.InitializeComponent();
            // Insert code required on object creation below this point.
            BorderThicknessValue = 1;
            this.ShowText = false;
        }

        /// <summary>
        /// Empties the static cache, so the next cells built re-read their channel configs from the
        /// decoder.
        /// </summary>
        public static void Reset()
        {
            SuperBorderList.Clear();
        }

        public Layout(LayoutMode mode)
        {
            this.InitializeComponent();
            // Insert code required on object creation below this point.
            BorderThicknessValue = 1;
            this.Mode = mode;
        }

        /// <summary>
        /// Must be called before SetLayout for the cells' values to be collected, because
        /// CreateBorder adds to SelectedCameras only when this field is non-null.
        /// </summary>
        public void SetValue(LayoutValue value)
        {
            _value = value;
        }

        public double BorderThicknessValue { get; set; }

        /// <summary>
        /// Get or set the Layout mode
        /// </summary>
        public LayoutMode Mode
        {
            get { return _mode; }
            // A mode equal to the current one leaves the grid as it is; any other mode clears and
            // rebuilds all cells.
            private set
            {
                if (value != _mode)
                {
                    _mode = value;
                    GenerateLayout();
                }
            }
        }

        public bool ShowText { get; set; }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                // The border and the background use the same blue, fully opaque on the border and
                // faint on the background; deselecting makes both transparent.
                SelectedBorder.BorderBrush = value
                                                 ? new SolidColorBrush(Color.FromArgb(250, 35, 122, 174))
                                                 : new SolidColorBrush(Colors.Transparent);
                Background = value
                                 ? new SolidColorBrush(Color.FromArgb(25, 35, 122, 174))
                                 : new SolidColorBrush(Colors.Transparent);
            }
        }


        public void AddImage(BitmapImage image, Guid cameraId)
        {
            foreach (Border iBorder in BordersContainer.Children)
            {
                if (iBorder.Child == null)
                {
                    Image img = new Image { Source = image, Tag = cameraId };
                    iBorder.Child = img;
                }
            }
        }

        /// <summary>
        /// Clears every cell whose image is tagged with this camera id, not just the first. Cells
        /// without an Image or without a Guid tag are skipped.
        /// </summary>
        public void RemoveImage(Guid cameraId)
        {
            foreach (Border iBorder in BordersContainer.Children)
            {
                Image img = iBorder.Child as Image;
                if (img == null || !(img.Tag is Guid))
                {
                    continue;
                }
                Guid cid = (Guid)img.Tag;
                if (cid == cameraId)
                {
                    iBorder.Child = null;
                }
            }
        }

        public void SetLayout(LayoutMode mode)
        {
            Mode = mode;
        }

        private void GenerateLayout()
        {
            BordersContainer.Children.Clear();
            // The frame draws the outer edge only on the right and bottom, and each cell draws
            // only its left and top, so shared grid lines are never drawn twice. A single cell has
            // no edges of its own, so the frame draws all four.
            FrameBorder.BorderThickness = Mode == LayoutMode.Layout1
                                              ? new Thickness(BorderThicknessValue)
                                              : new Thickness(0, 0, BorderThicknessValue, BorderThicknessValue);
            switch (Mode)
            {
                // 1
                case LayoutMode.Layout1:
                    DefineRowsAndColumns(1, 1);
                    GenerateBorders(1, 1);
                    break;

                // 2
                case LayoutMode.Layout2:
                    DefineRowsAndColumns(1, 2);
                    GenerateBorders(1, 2);
                    break;

                // 4
                case LayoutMode.Layout4:
                    DefineRowsAndColumns(2, 2);
                    GenerateBorders(2, 2);
                    break;

                // 9
                case LayoutMode.Layout9WithPrimary:
                    // The 3x3 grid is passed withPrimary false, so all nine cells are equal.
                    DefineRowsAndColumns(3, 3);
                    GenerateBorders(3, 3, false);
                    break;

                // 16
                case LayoutMode.Layout16:
                    DefineRowsAndColumns(4, 4);
                    GenerateBorders(4, 4);
                    break;

                // 6
                case LayoutMode.Layout6:
                    // With a primary cell: the 2x2 top-left area plus the five cells of the last
                    // row and last column, 6 cells in all.
                    DefineRowsAndColumns(3, 3);
                    GenerateBorders(3, 3, true);
                    break;

                // 8
                case LayoutMode.Layout8Withprimary:
                    // Primary cell spanning 3x3, plus the seven cells of the last row and last
                    // column, 8 cells in all.
                    DefineRowsAndColumns(4, 4);
                    GenerateBorders(4, 4, true);
                    break;

                // 12
                case LayoutMode.Layout12:
                    DefineRowsAndColumns(3, 4);
                    GenerateBorders(3, 4);
                    break;

                // 10
                case LayoutMode.Layout10:
                    DefineRowsAndColumns(4, 4);
                    // Two 2x2 cells fill the top half, and eight single cells fill the bottom two
                    // rows.
                    GenerateBordersLayout10(4, 4);
                    break;

                case LayoutMode.Layout13:
                    DefineRowsAndColumns(4, 4);
                    // One 2x2 cell at the top left plus the twelve remaining single cells, 13 in
                    // all.
                    GenerateBordersLayout13(4, 4);
                    break;
            }
        }

        /// <summary>
        /// Replaces, rather than adds to, the grid's rows and columns. Every row and column gets a
        /// default definition, so they share the space equally.
        /// </summary>
        private void DefineRowsAndColumns(int row, int column)
        {
            BordersContainer.RowDefinitions.Clear();
            for (int i = 0; i < row; i++)
            {
                BordersContainer.RowDefinitions.Add(new RowDefinition());
            }

            BordersContainer.ColumnDefinitions.Clear();
            for (int i = 0; i < column; i++)
            {
                BordersContainer.ColumnDefinitions.Add(new ColumnDefinition());
            }
        }

        /// <summary>
        /// Without ShowText, a cell is a plain Border. It still uses up an id, but it reads no
        /// config and is not added to SelectedCameras.
        /// </summary>
        private UIElement CreateBorder(bool isFirstCell)
        {
            _idCount++;
            var ipAddress = string.Empty;
            var subUrl = string.Empty;
            var thickness = isFirstCell
                                ? new Thickness(0)
                                : new Thickness(BorderThicknessValue, BorderThicknessValue, 0, 0);
            if (!ShowText)
            {
                return new Border()
                {
                    BorderThickness = thickness,
                };
            }

            // The channel is looked up by the cell's id, so cell 1 shows channel 1, cell 2 shows
            // channel 2, and so on.
            CameraChannelConfigBase channelConfig = DecoderSetupContext.Decoder.GetCameraChannelConfig(_idCount);
            StreamModeType streamMode =
                channelConfig != null
                    ? channelConfig.StreamMode()
                    : StreamModeType.Invalid;
            switch (streamMode)
            {
                case StreamModeType.IP:
                    CameraChannelConfigIpMode ipConfig =
                        (CameraChannelConfigIpMode)channelConfig;
                    ipAddress = ipConfig.IpAddress == "0.0.0.0" ? string.Empty : ipConfig.IpAddress;
                    break;
                case StreamModeType.URL:
                    CameraChannelConfigUrlMode urlConfig =
                        (CameraChannelConfigUrlMode)channelConfig;
                    ipAddress = urlConfig.Url;
                    subUrl = urlConfig.SubUrl;
                    break;
                // A null config also ends up here, because streamMode is set to Invalid when no
                // config is found. The cell is still built, with an empty address.
                case StreamModeType.Invalid:
                    Layout.Logger.ErrorFormat("GetCameraChannelConfig is error, _idCount is {0}()", _idCount);
                    break;
            }

            SuperBorder border = new SuperBorder();
            SuperBorderValue superBorder = null;
            // A cached value is used as it is, so changes to the decoder config after the first
            // build are not picked up until Reset.
            if (SuperBorderList.ContainsKey(_idCount))
            {
                superBorder = SuperBorderList[_idCount];
                border.DataContext = superBorder;
            }

            else
            {
                superBorder = new SuperBorderValue
                                  {
                                      IsMainStream = true,
                                      IpOrUrl = ipAddress,
                                      SubStreamUrl = subUrl, 
                                      ShowText = (ShowText && !string.IsNullOrEmpty(ipAddress)),
                                      Id = _idCount,
                                      StreamMode = streamMode,
                                      CameraTypeFriendlyText = DecoderSetupContext.DevManager.GetCameraType(streamMode, ipAddress),
                                      ServerName = DecoderSetupContext.DevManager.GetServerName(streamMode, ipAddress),
                                      CameraName = SettingManager.GetInstance().ThirdPageSettings.GetCameraName(streamMode, ipAddress) is string dvrCameraName && dvrCameraName.Length > 0
                                          ? dvrCameraName : channelConfig?.Cam ?? string.Empty
                                  };
                // The rest of an IP channel's camera, so CopySettings writes it back unchanged.
                if (channelConfig is CameraChannelConfigIpMode ipChannel)
                {
                    superBorder.Port = ipChannel.Port;
                    superBorder.Username = ipChannel.Username;
                    superBorder.Password = ipChannel.Password;
                    // A channel number that does not parse as an int is stored as 0.
                    superBorder.ChannelNumberInCamera = int.TryParse(ipChannel.ChannelNumberInCamera, out int channelInCamera) ? channelInCamera : 0;
                }
                // The preview image path is the current directory plus the id, for example cell 3
                // gives "<current dir>\3.jpg".
                var  lastFile = System.IO.Directory.GetCurrentDirectory()+"\\"+_idCount.ToString()+".jpg";
                superBorder.ShowPreviewFromFile = lastFile;
                SuperBorderList.Add(_idCount, superBorder);
            }
            border.DataContext = superBorder;

            border.BorderThickness = thickness;
            border.BorderBrush = LayoutRoot.Foreground;
            border.Background = LayoutRoot.Background;
            // Added on every build, including cached values. The Generate* methods clear the list
            // first, so it ends up holding one entry per text-showing cell, in id order.
            if(_value!=null)
            {
                _value.SelectedCameras.Add(superBorder);                
            }

            return border;
        }

        /// <summary>
        /// Non-primary cells are placed row by row, left to right. With withPrimary, the big cell
        /// is created first and gets id 1, and spans all rows and columns except the last one. Only
        /// cells in the last row or last column are then added. For example, at 3x3 those are
        /// (0,2), (1,2), (2,0), (2,1) and (2,2).
        /// </summary>
        private void GenerateBorders(int row, int column, bool withPrimary = false)
        {
            _idCount = 0;

            if (_value != null && _value.SelectedCameras!=null)
            {
                _value.SelectedCameras.Clear();
            }

            // A single cell uses zero thickness, so only the frame's border shows.
            if (row == 1 && column == 1)
            {
                BordersContainer.Children.Add(CreateBorder(true));
                return;
            }

            if (withPrimary)
            {
                UIElement border = CreateBorder(false);
                Grid.SetRowSpan(border, row - 1);
                Grid.SetColumnSpan(border, column - 1);
                BordersContainer.Children.Add(border);
            }

            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < column; j++)
                {
                    if (withPrimary)
                    {
                        if (j + 1 == column || i + 1 == row)
                        {
                            UIElement border = CreateBorder(false);
                            Grid.SetRow(border, i);
                            Grid.SetColumn(border, j);
                            BordersContainer.Children.Add(border);
                        }
                    }
                    else
                    {
                        UIElement border = CreateBorder(false);
                        Grid.SetRow(border, i);
                        Grid.SetColumn(border, j);
                        BordersContainer.Children.Add(border);
                    }
                }
            }
        }

        /// <summary>
        /// Id 1 is the left 2x2 block, id 2 is the right 2x2 block starting at column 2, and ids 3
        /// to 10 fill rows 2 and 3.
        /// </summary>
        private void GenerateBordersLayout10(int row, int column)
        {
            _idCount = 0;

            if (_value != null && _value.SelectedCameras!=null)
            {
                _value.SelectedCameras.Clear();
            }

            UIElement border = CreateBorder(false);
            Grid.SetRowSpan(border, 2);
            Grid.SetColumnSpan(border, 2);
            BordersContainer.Children.Add(border);

            UIElement border1 = CreateBorder(false);
            Grid.SetRowSpan(border1, 2);
            Grid.SetColumnSpan(border1, 2);
            Grid.SetRow(border1, 0);
            Grid.SetColumn(border1, 2);
            BordersContainer.Children.Add(border1);

            for (int i = 2; i < row; i++)
            {
                for (int j = 0; j < column; j++)
                {
                    UIElement border3 = CreateBorder(false);
                    Grid.SetRow(border3, i);
                    Grid.SetColumn(border3, j);
                    BordersContainer.Children.Add(border3);
                }
            }
        }

        /// <summary>
        /// Id 1 is the 2x2 block at the top left. The loop skips the four positions it covers, so
        /// ids 2 to 13 fill the rest in row order.
        /// </summary>
        private void GenerateBordersLayout13(int row, int column)
        {
            _idCount = 0;

            if (_value != null && _value.SelectedCameras!=null)
            {
                _value.SelectedCameras.Clear();
            }

            UIElement border = CreateBorder(false);
            Grid.SetRowSpan(border, 2);
            Grid.SetColumnSpan(border, 2);
            BordersContainer.Children.Add(border);

            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < column; j++)
                {
                    if (i <= 1 && j <= 1)
                    {
                        continue; // first is border
                    }
                    UIElement border1 = CreateBorder(false);
                    Grid.SetRow(border1, i);
                    Grid.SetColumn(border1, j);
                    BordersContainer.Children.Add(border1);
                }
            }
        }

        /// <summary>
        /// Raises the control's own MouseLeftButtonDown with this Layout as the sender, so
        /// subscribers see the Layout and not the inner frame.
        /// </summary>
        private void FrameBorder_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseLeftButtonDown != null)
            {
                MouseLeftButtonDown(this, e);
            }
        }

        /// <summary>
        /// Gives the node to the first SuperBorder whose value has ShowText off, meaning no address
        /// is being shown, and then stops. If every cell shows an address, the node is dropped.
        /// </summary>
        public void AddCameraNode(CameraNode cameraNode)
        {
            foreach (var container in BordersContainer.Children)
            {
                if (container is SuperBorder && !((SuperBorderValue)((SuperBorder)container).DataContext).ShowText)
                {
                    ((SuperBorder)container).SetCameraNode(cameraNode);
                    return;
                }
            }
        }

        /// <summary>
        /// Clicking only selects; deselecting is left to whoever sets Selected to false.
        /// </summary>
        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Selected = true;
        }
    }
}
