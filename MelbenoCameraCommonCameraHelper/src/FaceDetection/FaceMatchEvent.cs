/*
 * Carries one face comparison alarm: snapshot and matched image paths, similarity, device and
 * local times, and person, library and camera names, for display through bindings. Displayed
 * fields raise PropertyChanged on set, while the identifier fields DeviceIp, Id, FaceLibId and
 * FaceId are plain auto-properties that do not notify. SimilarityString is derived from
 * Similarity, so the Similarity setter notifies both.
 */
using System;
using System.ComponentModel;

namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
    public class FaceMatchEvent : INotifyPropertyChanged
    {
        private string _faceImagePath;
        private string _matchedPersonImagePath;
        private DateTime _alarmTime;
        private DateTime _localTime;
        private float _similarity;
        private string _personName;
        private string _faceLibName;
        private string _camName;

        public string DeviceIp { get; set; }

        public string Id { get; set; }

        public string FaceLibId { get; set; }

        /// <summary>
        /// faceId是人脸库中的人ID
        /// </summary>
        public string FaceId { get; set; }

        /// <summary>
        /// 接口返回 人脸库名称
        /// </summary>
        public string FaceLibName
        {
            get { return _faceLibName; }
            set
            {
                _faceLibName = value;
                OnPropertyChanged("FaceLibName");
            }
        }

        /// <summary>
        /// 两个图像的相似程度。取值0到100。
        /// </summary>
        public float Similarity
        {
            get { return _similarity; }
            set
            {
                _similarity = value;
                OnPropertyChanged("Similarity");
                // SimilarityString has no setter and is computed from Similarity, so it is
                // notified here to refresh its bindings.
                OnPropertyChanged("SimilarityString");
            }
        }

        public String SimilarityString
        {
            // Formats with the current culture and default float formatting: 87.5 gives "87.5%",
            // or "87,5%" under a comma-decimal culture. No range check is applied, so values
            // outside 0 to 100 are shown as they are.
            get { return string.Format("{0}%", Similarity); }
        }

        /// <summary>
        /// 接口返回 相机名称 比对上的人脸图片归属相机名称
        /// </summary>
        public String CameraName
        {
            get { return _camName; }
            set
            {
                _camName = value;
                OnPropertyChanged("CameraName");
            }
        }

        /// <summary>
        /// 抓拍到的人脸图片存储路径
        /// </summary>
        public string SnappedFaceImagePath
        {
            get { return _faceImagePath; }
            set
            {
                _faceImagePath = value;
                OnPropertyChanged("SnappedFaceImagePath");
            }
        }

        /// <summary>
        /// 比对上的人脸图片存储路径
        /// </summary>
        public string MatchedPersonImagePath
        {
            get { return _matchedPersonImagePath; }
            set
            {
                _matchedPersonImagePath = value;
                OnPropertyChanged("MatchedPersonImagePath");
            }
        }

        /// <summary>
        /// 设备时间; For sign, it's BCT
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

        /// <summary>
        /// Stored separately from AlarmTime; this class never converts between the two or fills
        /// either one.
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

        public String PersonName
        {
            get { return _personName; }
            set
            {
                _personName = value;
                OnPropertyChanged("PersonName");
            }
        }

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises only when a handler is attached; the names passed must match property names for
        /// bindings to update.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
