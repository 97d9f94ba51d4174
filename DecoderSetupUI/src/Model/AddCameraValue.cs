/*
 * Holds the fields of a camera being added: name, IPv4 address, RTSP port, main and sub stream
 * URLs, and credentials. All of them are strings. Each setter stores its value and then raises
 * PropertyChanged under the property's own name, so bound views refresh. It raises the event even
 * when the new value equals the old one. Two instances are equal only when all seven values match,
 * and the hash is built from the address alone.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DecoderSetup.UI.Annotations;

namespace DecoderSetup.UI.Model
{
    public class AddCameraValue:INotifyPropertyChanged
    {
        
        private string _cameraName;
        private string _ipv4;
        private string _rtspPort;
        private string _mUrl;
        private string _subUrl;
        private string _username;
        private string _password;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local first, so a handler that unsubscribes between the
            // null check and the call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Public Properties

        public string Ipv4
        {
            get { return _ipv4; }
            set
            {
                _ipv4 = value;
                OnPropertyChanged("Ipv4");
            }
        }

        public string CameraName
        {
            get { return _cameraName;}
            set
            {
                _cameraName = value; 
                OnPropertyChanged("CameraName");
            }
        }

        /// <summary>
        /// The port is stored as text, and no numeric range is checked here.
        /// </summary>
        public string RTSPPort
        {
            get { return _rtspPort; }
            set
            {
                _rtspPort = value;
                OnPropertyChanged("RTSPPort");
            }
        }

        public string MainUrl
        {
            get { return _mUrl; }
            set
            {
                _mUrl = value;
                OnPropertyChanged("MainUrl");
            }
        }

        public string SubUrl
        {
            get { return _subUrl; }
            set
            {
                _subUrl = value;
                OnPropertyChanged("SubUrl");
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                OnPropertyChanged("Username");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        #endregion Public Properties

        #region Equality members

        /// <summary>
        /// Strings are compared with ordinal equality, and two nulls count as equal. For example,
        /// two entries that differ only in Password are not equal. Anything that is not an
        /// AddCameraValue returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var itemObj = obj as AddCameraValue;
            if (itemObj == null)
                return false;
            else
                return CameraName == itemObj.CameraName && Ipv4 == itemObj.Ipv4 &&
                    RTSPPort == itemObj.RTSPPort && MainUrl == itemObj.MainUrl &&
                    SubUrl == itemObj.SubUrl && Username == itemObj.Username && Password == itemObj.Password;
        }
        /// <summary>
        /// Only the address feeds the hash. This is consistent with Equals, because equal objects
        /// always share Ipv4. A null address hashes to 0. The hash changes whenever Ipv4 is set.
        /// </summary>
        public override int GetHashCode()
        {
            //important or it will not work
            return _ipv4 == null ? 0 : _ipv4.GetHashCode();
        }

        #endregion Equality members
    }
}
