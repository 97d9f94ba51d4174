/*
 * Holds one face library record and raises PropertyChanged on every property set, so bound views
 * refresh. The copy constructor and CopyFrom both assign through the setters, so a copy raises one
 * notification per property; during construction no handler can be attached yet, so there only the
 * assignments matter.
 */
using System;
using System.ComponentModel;

namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
   public class FaceLib : INotifyPropertyChanged
    {
        public FaceLib(FaceLib lib)
        {
            CopyFrom(lib);
        }

        public FaceLib()
        {
        }

        private string _name;
        private int _id;
        private string _fdid;
        private string _remarks;
        private string _customFaceLibId;
        /// <summary>
        /// New instances start with a threshold of 30; CopyFrom overwrites it with the source's
        /// value.
        /// </summary>
        private int _thresholdValue=30;

        public string Remarks
        {
           get { return _remarks; }
           set
           {
              _remarks = value;
               OnPropertyChanged("Remarks");
           }
        }

        public string Name
        {
            get { return _name; }
            set 
            { 
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public int ThresholdValue
        {
            get { return _thresholdValue; }
            set 
            { 
                _thresholdValue = value;
                OnPropertyChanged("ThresholdValue");
            }
        }

        public int Id
        {
            get { return _id; }
            set 
            { 
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public String Fdid
        {
            get { return _fdid; }
            set 
            { 
                _fdid = value;
                OnPropertyChanged("Fdid");
            }
        }

        public String CustomFaceLibId
        {
            get { return _customFaceLibId; }
            set
            {
                _customFaceLibId = value;
                OnPropertyChanged("CustomFaceLibId");
            }
        }

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

       /// <summary>
       /// Raises only when at least one handler is attached; the name passed must match the
       /// property name for bindings to refresh.
       /// </summary>
       protected virtual void OnPropertyChanged(string propertyName)
       {
           if (PropertyChanged != null)
               PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
       }
        #endregion

        /// <summary>
        /// lib must be non-null, because its first property read throws otherwise. Copies six
        /// properties through their setters, so each one raises its own change event; handlers
        /// subscribed on the source are not carried over.
        /// </summary>
        public void CopyFrom(FaceLib lib)
        {
            Remarks = lib.Remarks;
            Name = lib.Name;
            ThresholdValue = lib.ThresholdValue;
            Id = lib.Id;
            Fdid = lib.Fdid;
            CustomFaceLibId = lib.CustomFaceLibId;
        }
    }
}
