/*
 * Holds one cell of the camera layout: the text it shows, its stream source and its connection
 * details. Several properties are computed from others, so each setter also raises PropertyChanged
 * for the computed names it affects. Examples are ShowText affecting CameraName and MoreInfo, and
 * IsMainStream or SubStreamUrl affecting IpOrUrl. SettingManager.CopySettings reads Id, ShowText,
 * StreamMode, IpOrUrl and the credentials to fill the decoder profile.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DecoderLib;
using DecoderSetup.UI.Annotations;

namespace DecoderSetup.UI.Model
{
    public class SuperBorderValue : INotifyPropertyChanged
    {
        #region Public Properties

        /// <summary>
        /// IpOrUrl is announced as well, because it returns this value whenever the cell is not on
        /// the main stream.
        /// </summary>
        public string SubStreamUrl
        {
            get { return _subStreamUrl; }
            set
            {
                _subStreamUrl = value;
                OnPropertyChanged("SubStreamUrl");
                OnPropertyChanged("CanSwitchStream");
                OnPropertyChanged("ShowPreview");
                OnPropertyChanged("IpOrUrl");
            }
        }

        /// <summary>
        /// The getter picks by stream: it returns the stored address on the main stream and
        /// SubStreamUrl otherwise. The setter only stores the main address. For example, with
        /// IsMainStream false, setting "x" and reading back returns SubStreamUrl.
        /// </summary>
        public string IpOrUrl
        {
            get
            {
                return IsMainStream ? _ipOrUrl : SubStreamUrl;
            }
            set
            {
                _ipOrUrl = value;
                OnPropertyChanged("IpOrUrl");
            }
        }


        /// <summary>
        /// This flag hides CameraName and MoreInfo and drives ShowPreview, so all of them are
        /// announced when it changes.
        /// </summary>
        public bool ShowText
        {
            get { return _bShowText; }
            set
            {
                _bShowText = value;
                OnPropertyChanged("ShowText");
                OnPropertyChanged("CameraName");
                OnPropertyChanged("MoreInfo");
                OnPropertyChanged("CanSwitchStream");
                OnPropertyChanged("ShowPreview");
            }
        }



        public uint Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public StreamModeType StreamMode
        {
            get { return _streamMode; }
            set
            {
                _streamMode = value;
                OnPropertyChanged("StreamMode");
            }
        }

        public string ServerName
        {
            get
            {
                // The label is added only for non-empty names, e.g. "A" reads as "MELBENO Server:
                // A"; null or empty passes through unchanged.
                return string.IsNullOrEmpty(_serverName) ? _serverName : "MELBENO Server: " + _serverName;
            }
            set
            {
                _serverName = value;
                OnPropertyChanged("ServerName");
                OnPropertyChanged("MoreInfo");
            }
        }

        /// <summary>
        /// Returns an empty string while ShowText is false; otherwise the name gets a label prefix,
        /// e.g. "Lobby" reads as "Camera Name: Lobby". A null or empty name passes through
        /// unchanged.
        /// </summary>
        public string CameraName
        {
            get
            {
                return ShowText ? (string.IsNullOrEmpty(_cameraName) ? _cameraName : "Camera Name: " + _cameraName) : "";
            }
            set
            {
                _cameraName = value;
                OnPropertyChanged("CameraName");
            }
        }

        /// <summary>
        /// The order is: empty when hidden, then the server text, then the model text, then empty.
        /// The setter ignores its value and only raises the change.
        /// </summary>
        public string MoreInfo
        {
            get
            {
                if (!ShowText) return "";
                if (!string.IsNullOrEmpty(ServerName))
                {
                    return ServerName;
                }
                return string.IsNullOrEmpty(CameraTypeFriendlyText) ? "" : CameraTypeFriendlyText;
            }
            set { OnPropertyChanged("MoreInfo"); }
        }

        /// <summary>
        /// A non-empty type gets a label prefix, e.g. "X1" reads as "Model: X1".
        /// </summary>
        public string CameraTypeFriendlyText
        {
            get { return string.IsNullOrEmpty(_cameraType) ? _cameraType : ("Model: " + _cameraType); }
            set
            {
                _cameraType = value;
                OnPropertyChanged("CameraTypeFriendlyText");
                OnPropertyChanged("MoreInfo");
            }
        }

        /// <summary>
        /// The field starts false, so IpOrUrl returns SubStreamUrl until this is set to true.
        /// </summary>
        public bool IsMainStream
        {
            get { return _bIsMainStream; }
            set
            {
                _bIsMainStream = value;
                OnPropertyChanged("IsMainStream");
                OnPropertyChanged("IpOrUrl");
            }             
        }



        /// <summary>
        /// This holds a string despite its field's name, and it is stored without checks.
        /// </summary>
        public string ShowPreviewFromFile
        {
            get
            {
                return _bShowPreviewFromFile;
            }
            set
            {
                _bShowPreviewFromFile = value;
                OnPropertyChanged("ShowPreviewFromFile");
            }
        }

        /// <summary>
        /// This always returns false, although other setters still announce it.
        /// </summary>
        public bool CanSwitchStream
        {
            get
            {
                return false;
            }
        }

        public bool ShowPreview
        {
            get
            {
                return ShowText;
            }
        }

        /// <summary>
        /// These plain properties raise no change notification, so bound views do not refresh when
        /// they are set.
        /// </summary>
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int ChannelNumberInCamera { get; set; }
        #endregion Public Properties

        #region Private Datamembers

        private string _ipOrUrl;
        private string _subStreamUrl;
        private bool _bShowText;
        private uint _id;
        private StreamModeType _streamMode;
        private string _serverName;
        private string _cameraName;
        private string _cameraType;

        private bool _bIsMainStream;

        private string _bShowPreviewFromFile;

        #endregion Private Datamembers

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local first, so it cannot become null between the check
            // and the call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Members
    }
}
