/*
 * A settings page where the user picks a display output channel, a resolution or video format for
 * it, and a screen layout. Each choice is written into the LayoutSettingsValue passed to the
 * constructor. On first load, Page_Loaded fills the output list, then the resolutions, then the
 * layout tiles, and does so again only after Reset clears the flag. Changing the output reloads
 * the resolutions and layouts, picking a resolution records it with a video format byte, and
 * clicking a tile records its mode. All device data is read from DecoderSetupContext.Decoder.
 */
using DecoderSetup.UI.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Melbeno.WpfCommon.UI.Controls;

namespace DecoderSetup.UI
{
    public partial class LayoutSettings : Page, IPageFunction
    {
        /// <summary>
        /// Guards Page_Loaded, because Loaded can fire again each time the page re-enters the
        /// visual tree.
        /// </summary>
        bool _bLoaded = false;
        LayoutSettingsValue _values = null;

        public LayoutSettings(LayoutSettingsValue values)
        {
            _values = values;
            InitializeComponent();
        }

        /// <summary>
        /// Refills OutputTypes from the decoder, skipping null or empty names, and selects a
        /// channel whose name contains the active channel name; when several match, the last one
        /// wins. Example: active "HDMI" with channels "HDMI1","VGA" selects index 0.
        /// </summary>
        private void InitializeOutputTypes()
        {
            _values.OutputTypes.Clear();
            // Binding before filling works because the ObservableCollection notifies the box of
            // each add.
            OutputTypesBox.ItemsSource = _values.OutputTypes;
            string strOutputType = DecoderSetupContext.Decoder.GetActiveDisplayChannel();
            foreach (string outputType in DecoderSetupContext.Decoder.GetAllDisplayChannel())
            {
                if (!string.IsNullOrEmpty(outputType))
                    _values.OutputTypes.Add(outputType);

                // Count - 1 is the item just added, since a name containing a non-empty string is
                // itself non-empty and so was added above.
                if ((!string.IsNullOrEmpty(strOutputType)) && outputType != null && outputType.Contains(strOutputType))
                    OutputTypesBox.SelectedIndex = _values.OutputTypes.Count - 1;
            }

            // Setting SelectedIndex above already raised OutputTypesBox_SelectionChanged, which
            // reloads resolutions and layouts before Page_Loaded does so again.
            _values.SelectedOutputType = OutputTypesBox.SelectionBoxItem.ToString();
        }

        /// <summary>
        /// With no output selected the Dorlezo path runs; a name containing "BNC" in any letter
        /// case gets the NTSC/PAL list; anything else takes the HDMI/VGA path.
        /// </summary>
        public void LoadResolutions()
        {
            if (OutputTypesBox.SelectedIndex < 0)
            {
                LoadResolutionForDorlezo();
                return;
            }

            string line = OutputTypesBox.SelectedValue.ToString();
            if (line.ToUpper().Contains("BNC"))
                LoadResolutionForBnc();
            else
                LoadResolutionsForHdmiVga();
        }

        /// <summary>
        /// Lists the resolutions the decoder reports for an empty channel name, keeping
        /// NOT_AVAILABLE entries, and selects the current Dorlezo resolution, falling back to the
        /// first entry when it is absent.
        /// </summary>
        private void LoadResolutionForDorlezo()
        {
            ResolutionLabel.Content = "Resolution:";

            _values.Resolutions.Clear();
            // A new collection is assigned after clearing the old one, and the box is rebound to
            // it below.
            _values.Resolutions = new ObservableCollection<string>();
            string selectedResolution = DecoderSetupContext.Decoder.GetResolutionForDorlezo();
            int selectedIndex = -1;

            var resolutions = DecoderSetupContext.Decoder.GetSupportedResolutions("");
            foreach (string resolution in resolutions)
                _values.Resolutions.Add(resolution);

            selectedIndex = _values.Resolutions.IndexOf(selectedResolution);
            ResolutionsBox.ItemsSource = _values.Resolutions;
            // An empty list leaves -1, so nothing is selected.
            ResolutionsBox.SelectedIndex = ((selectedIndex < 0) && (ResolutionsBox.Items.Count > 0)) ? 0 : selectedIndex;
        }

        private void LoadResolutionForBnc()
        {
            ResolutionLabel.Content = "Video Format:";

            _values.Resolutions.Clear();
            // The decoder value is one-based here: 1 maps to NTSC at 0 and 2 to PAL at 1, while 0
            // or less gives -1 and falls back to NTSC.
            int selectedIndex = DecoderSetupContext.Decoder.GetVideoFormatByDisplayChannel(OutputTypesBox.SelectedValue.ToString()) -1;
            _values.Resolutions.Add("NTSC");
            _values.Resolutions.Add("PAL");

            ResolutionsBox.ItemsSource = _values.Resolutions;
            ResolutionsBox.SelectedIndex = ((selectedIndex < 0) && (ResolutionsBox.Items.Count > 0)) ? 0 : selectedIndex;
        }

        /// <summary>
        /// NOT_AVAILABLE entries are dropped, and the index is taken after the add so it matches
        /// the filtered list. Example: raw [A, NOT_AVAILABLE, B] with current B gives [A, B] and
        /// index 1.
        /// </summary>
        private void LoadResolutionsForHdmiVga()
        {
            ResolutionLabel.Content = "Resolution:";

            string selectedResolution;
            _values.Resolutions.Clear();
            selectedResolution = DecoderSetupContext.Decoder.GetResolutionByDisplayChannel(OutputTypesBox.SelectedValue.ToString());
            int selectedIndex = -1;

            _values.Resolutions = new ObservableCollection<string>();
            var resolutions = DecoderSetupContext.Decoder.GetSupportedResolutions(OutputTypesBox.SelectedValue.ToString());
            foreach (string resolution in resolutions)
            {
                if (resolution != DecoderLib.General.NOT_AVAILABLE)
                {
                    _values.Resolutions.Add(resolution);
                    if (resolution == selectedResolution)
                        selectedIndex = _values.Resolutions.IndexOf(resolution);
                }
            }

            ResolutionsBox.ItemsSource = _values.Resolutions;
            ResolutionsBox.SelectedIndex = ((selectedIndex < 0) && (ResolutionsBox.Items.Count > 0)) ? 0 : selectedIndex;

            // An empty list leaves SelectedResolution unchanged.
            if (ResolutionsBox.SelectedItem != null)
                _values.SelectedResolution = ResolutionsBox.SelectedItem.ToString();
        }

        /// <summary>
        /// Unselected counts as valid here and GenerateLayouts turns it into Layout1.
        /// </summary>
        private bool IsValidLayout(LayoutMode layout)
        {
            return layout == LayoutMode.Layout1
                || layout == LayoutMode.Layout2
                || layout == LayoutMode.Layout4
                || layout == LayoutMode.Layout6
                || layout == LayoutMode.Layout8Withprimary
                || layout == LayoutMode.Layout9WithPrimary
                || layout == LayoutMode.Layout10
                || layout == LayoutMode.Layout12
                || layout == LayoutMode.Layout13
                || layout == LayoutMode.Layout16
                || layout == LayoutMode.Unselected;
        }

        /// <summary>
        /// A Dorlezo decoder reads its mode from channel "0" through IsValidLayout; otherwise the
        /// selected channel's mode is used, or Layout1 when nothing is selected.
        /// </summary>
        private void GenerateLayouts()
        {
            LayoutMode layout = LayoutMode.Layout1;
            if (DecoderSetupContext.Decoder.IsDorlezo)
            {
                LayoutMode dorlezoLayout = (LayoutMode)DecoderSetupContext.Decoder.GetLayoutModeByDisplayChannel("0");
                layout = IsValidLayout(dorlezoLayout) ? dorlezoLayout : LayoutMode.Layout1;
            }

            _values.SelectedLayoutMode = DecoderSetupContext.Decoder.IsDorlezo ? layout :
                (OutputTypesBox.SelectedIndex < 0) ? LayoutMode.Layout1 : (LayoutMode)DecoderSetupContext.Decoder.GetLayoutModeByDisplayChannel(OutputTypesBox.SelectedItem.ToString());

            if (_values.SelectedLayoutMode == LayoutMode.Unselected)
                _values.SelectedLayoutMode = LayoutMode.Layout1;

            // Required because this runs on every output change; otherwise tiles would pile up.
            parentPanel.Children.Clear();
            parentPanel.Children.Add(new Layout(LayoutMode.Layout1));

            // The two-pane tile appears only when the decoder profile supports it.
            if (DecoderSetupContext.Decoder.DecoderProfile.Support1X2Mode)
                parentPanel.Children.Add(new Layout(LayoutMode.Layout2));

            parentPanel.Children.Add(new Layout(LayoutMode.Layout4));
            parentPanel.Children.Add(new Layout(LayoutMode.Layout6));
            parentPanel.Children.Add(new Layout(LayoutMode.Layout8Withprimary));
            parentPanel.Children.Add(new Layout(LayoutMode.Layout9WithPrimary));
            parentPanel.Children.Add(new Layout(LayoutMode.Layout12));
            parentPanel.Children.Add(new Layout(LayoutMode.Layout16));

            // Hooks each tile's click and highlights the one matching the chosen mode; a mode with
            // no tile leaves none highlighted.
            foreach (Layout l in parentPanel.Children)
            {
                l.Margin = new Thickness(0);
                l.BorderThickness = new Thickness(2);
                l.MouseLeftButtonDown += new System.EventHandler(Layout_MouseLeftButtonDown);
                if (l.Mode == _values.SelectedLayoutMode)
                    l.Selected = true;
            }

            parentPanel.Margin = new Thickness(0);
        }

        private void Layout_MouseLeftButtonDown(object sender, EventArgs e)
        {
            // Single selection: every tile is cleared before the clicked one is marked.
            foreach (Layout l in parentPanel.Children)
                l.Selected = false;

            if (sender is Layout)
            {
                Layout l = (Layout)sender;
                l.Selected = true;
                _values.SelectedLayoutMode = l.Mode;
                // UpdateLayout is the page's inherited WPF layout pass, run so the changed
                // highlights are redrawn at once.
                UpdateLayout();
            }
        }

        private void OutputTypesBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
                _values.SelectedOutputType = e.AddedItems[0].ToString();

            // Resolutions are reloaded before layouts, both for the newly selected channel.
            LoadResolutions();
            GenerateLayouts();
        }

        private void ResolutionsBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection cleared by reloading the list adds nothing, so the previous
            // SelectedResolution stays.
            if (e.AddedItems.Count > 0)
            {
                _values.SelectedResolution = e.AddedItems[0].ToString();
                // For BNC the 0-based box position: 0 for NTSC and 1 for PAL. Other outputs keep
                // their video format (CopySettings stores this value plus one).
                _values.SelectedVideoFormat = OutputTypesBox.SelectedValue?.ToString().ToUpper().Contains("BNC") == true
                    ? (byte)ResolutionsBox.SelectedIndex
                    : (byte)(DecoderSetupContext.Decoder.GetVideoFormatByDisplayChannel(OutputTypesBox.SelectedValue?.ToString()) - 1);
            }
        }

        #region IPageFunction Members

        public bool Verify()
        {
            // Always reports the page as valid.
            return true;
        }

        public string GetTitleLabel()
        {
            return "Layout Settings";
        }
        public  void Reset() {
            // Only the flag is cleared, so the next Loaded rebuilds all three lists from the
            // decoder.
            _bLoaded = false;
        }
        #endregion

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_bLoaded)
            {
                // Output types must come first because both following steps read OutputTypesBox's
                // selection.
                InitializeOutputTypes();
                LoadResolutions();
                GenerateLayouts();
                _bLoaded = true;
            }
        }
    }
}
