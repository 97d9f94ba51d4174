/*
 * Holds one face snapshot capture: the image path, capture and local times, the device IP and two
 * icon-visibility flags. Each of these raises PropertyChanged on set, so bound views refresh. Only
 * Id is a plain auto-property without notification.
 */
using System;
using System.ComponentModel;

namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
    public class FaceSnapEvent : INotifyPropertyChanged
    {
        private string _faceImagePath;
        private DateTime _alarmTime;
        private string _deviceIp;
        private DateTime _localTime;
        private bool _showAddIcon;
        private bool _showAddCloudIcon;

        public string Id { get; set; }

        /// <summary>
        /// Defaults to false, and this class never sets it, so the owner decides when the add icon
        /// appears.
        /// </summary>
        public bool ShowAddIcon
        {
            get { return _showAddIcon; }
            set
            {
                _showAddIcon = value;
                OnPropertyChanged("ShowAddIcon");
            }
        }

        public bool ShowAddCloudIcon
        {
            get { return _showAddCloudIcon; }
            set
            {
                _showAddCloudIcon = value;
                OnPropertyChanged("ShowAddCloudIcon");
            }
        }

        public string FaceImagePath
        {
            get { return _faceImagePath; }
            set 
            { 
                _faceImagePath = value;
                OnPropertyChanged("FaceImagePath");
            }
        }

        /// <summary>
        /// Independent of AlarmTime; both stay DateTime.MinValue until assigned.
        /// </summary>
        public DateTime LocalTime
        {
            get { return _localTime; }
            set
            {
                _localTime = value;
                OnPropertyChanged("LocalTime");
            }
        }

        /// <summary>
        ///  采集时间, BCT
        /// </summary>
        public DateTime AlarmTime
        {
            get { return _alarmTime; }
            set 
            { 
                _alarmTime = value;
                OnPropertyChanged("AlarmTime");
            }
        }

        public string DeviceIp
        {
            get { return _deviceIp; }
            set
            {
                _deviceIp = value;
                OnPropertyChanged("DeviceIp");
            }
        }

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises only when a handler is subscribed, passing the property name as given.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
