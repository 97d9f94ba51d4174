/*
 * Holds one person entry of a face library, with notifying properties for display and binding,
 * plus plain auto-properties for identifiers, modeling status and pending operation.
 * IsImageNotExist is computed from PicturePath and ImageLoadFailed, so the setters of both also
 * raise its change notification. ColumnName attributes attach display labels to three properties,
 * and that attribute class is declared at the end of the file. The parameterless constructor fills
 * defaults, while the copy constructor relies solely on CopyFrom.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
    public class FaceLibPerson : INotifyPropertyChanged
    {
        #region 属性字段
        private string _name;
        private string _picPath;
        private GenderType _genderType;
        private string _notes;
        private int _level;
        private DateTime _birthday;
        private string _province;
        private string _city;
        private CertificateType _idType;
        private string _idNo;
        private int _group;
        private bool _imageLoadFailed; // 图片加载失败标记

        /// <summary>
        /// These identifier and status auto-properties raise no PropertyChanged, so bindings on
        /// them do not refresh after a change.
        /// </summary>
        public string LibId { get; set; }
        public string Id { get; set; }

        public String CustomFaceId { get; set; }
        public String LibCustomId { get; set; }

        public ModelingStatusType ModelingStatus { get; set; }

        public OperationType Operation { get; set; }

        public string PicturePath
        {
            get { return _picPath; }
            set 
            { 
                _picPath = value;
                OnPropertyChanged("PicturePath");
                // IsImageNotExist reads this path, so it is notified too; without this line a view
                // would keep showing stale state.
                OnPropertyChanged("IsImageNotExist");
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

        public int Level
        {
            get { return _level; }
            set 
            { 
                _level = value;
                OnPropertyChanged("Level");
            }
        }

        public GenderType Gender
        {
            get { return _genderType; }
            set
            {
                _genderType = value;
                OnPropertyChanged("Gender");
            }
        }

        [ColumnName("Birth Day")]
        public DateTime BirthDay
        {
            get { return _birthday; }
            set
            {
                _birthday = value;
                OnPropertyChanged("BirthDay");
            }
        }

        [ColumnName("Id Type")]
        public CertificateType IdType
        {
            get { return _idType; }
            set
            {
                _idType = value;
                OnPropertyChanged("IdType");
            }
        }

        [ColumnName("Id No.")]
        public string IdNo
        {
            get { return _idNo; }
            set
            {
                _idNo = value;
                OnPropertyChanged("IdNo");
            }
        }

        public string City
        {
            get { return _city; }
            set
            {
                _city = value;
                OnPropertyChanged("City");
            }

        }

        public string Province
        {
            get { return _province; }
            set
            {
                _province = value;
                OnPropertyChanged("Province");
            }
        }

        public string Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                OnPropertyChanged("Notes");
            }
        }

        public int Group
        {
            get { return _group; }
            set
            {
                _group = value;
                OnPropertyChanged("Group");
            }
        }

        /// <summary>
        /// 检查图片文件是否存在
        /// </summary>
        public bool IsImageNotExist
        {
            get
            {
                try
                {
                    // True only when the file is missing and no load failure has been flagged. A
                    // missing file with ImageLoadFailed false gives true, but with ImageLoadFailed
                    // true it gives false. A null or empty path makes File.Exists return false.
                    return !File.Exists(PicturePath) && !ImageLoadFailed;
                }
                catch
                {
                    // Any exception from the file check is reported as the image not existing.
                    return true;
                }
            }
        }

        /// <summary>
        /// 图片加载失败标记
        /// </summary>
        public bool ImageLoadFailed
        {
            get { return _imageLoadFailed; }
            set
            {
                _imageLoadFailed = value;
                OnPropertyChanged("ImageLoadFailed");
                // IsImageNotExist reads this flag, so it is re-notified as well.
                OnPropertyChanged("IsImageNotExist");
            }
        }
        #endregion 属性字段

        public FaceLibPerson()
        {
            // Defaults are a fixed birthday, the ID document type, Unknown gender, level 5, empty
            // notes and the Edit operation. PicturePath stays null and ImageLoadFailed stays
            // false, so IsImageNotExist is true until a path is set.
            BirthDay = new DateTime(2001, 1, 1);
            IdType = CertificateType.ID;
            Gender = GenderType.Unknown;
            Level = 5;
            Notes = "";
            Operation = OperationType.Edit;
 
        }

        /// <summary>
        /// Skips the defaults of the parameterless constructor; every copied value comes from
        /// oldPerson, which must be non-null.
        /// </summary>
        public FaceLibPerson(FaceLibPerson oldPerson)
        {
            CopyFrom(oldPerson);
        }

        /// <summary>
        /// Copies 16 properties. ModelingStatus and ImageLoadFailed are not copied, so the target
        /// keeps its own values; in a fresh copy these are success (the enum's zero value) and
        /// false. Notifying setters fire one at a time in this order.
        /// </summary>
        public void CopyFrom(FaceLibPerson old)
        {
            LibId = old.LibId;
            Id = old.Id;
            IdType = old.IdType;
            IdNo = old.IdNo;
            City = old.City;
            Province = old.Province;
            BirthDay = old.BirthDay;
            Level = old.Level;
            PicturePath = old.PicturePath;
            Name = old.Name;
            Gender = old.Gender;
            Notes = old.Notes;
            CustomFaceId = old.CustomFaceId;
            LibCustomId = old.LibCustomId;
            Group = old.Group;
            Operation = old.Operation;
        }

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }

    /// <summary>
    /// Display label attached to a property, stored as given with no validation and changeable
    /// through its setter.
    /// </summary>
    public class ColumnNameAttribute : Attribute
    {
        public ColumnNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
