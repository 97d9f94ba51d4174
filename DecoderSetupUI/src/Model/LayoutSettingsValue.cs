using System.Collections.ObjectModel;
using DecoderLib;
using DecoderSetup.UI.Class;

namespace DecoderSetup.UI.Model
{
    /// <summary>
    /// Selections from the layout page. SelectedOutputType must equal a display channel's
    /// ChannelName to take effect, and SelectedVideoFormat is zero-based.
    /// </summary>
    public class LayoutSettingsValue
    {
        #region Public Properties

        public ObservableCollection<string> OutputTypes { get; set; }

        public ObservableCollection<string> Resolutions { get; set; }

        /// <summary>
        /// Defaults to Unselected (0) until the page sets it.
        /// </summary>
        public LayoutMode SelectedLayoutMode { get; set; }

        public string SelectedResolution { get; set; }

        public string SelectedOutputType { get; set; }

        public byte SelectedVideoFormat { get; set; }

        #endregion Public Properties

        #region Constructors

        public LayoutSettingsValue()
        {
            OutputTypes = new ObservableCollection<string>();
            Resolutions = new ObservableCollection<string>();
        }

        #endregion Constructors
    }
}
