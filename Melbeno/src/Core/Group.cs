/*
 * Holds a named group's permissions in a dictionary keyed by permission ID, where assigning a
 * permission with the same ID replaces the old one. Permission checks look up the ID, and the
 * group named exactly "Administrators" passes every check. Camera permission IDs are derived from
 * the camera number.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

namespace Melbeno.Core
{
    public class Group
    {
        #region Fields

        private readonly Dictionary<int, Permission> _mDictionaryPermissions;

        #endregion Fields

        #region Constructor

        public Group()
        {
            _mDictionaryPermissions = new Dictionary<int, Permission>();
        }

        #endregion Constructor

        #region Public Methods

        public Group Clone()
        {
            // MemberwiseClone copies the reference to the permission dictionary, so the clone and
            // the original share one dictionary and changes through either show in both.
            return (Group)MemberwiseClone();
        }

        #endregion Public Methods

        #region Members

        public string GroupName { get; set; }

        public bool Initialized { get; set; }

        #endregion Members

        #region Public Functions

        public void AssignPermission(Permission perm)
        {
            if (perm == null) return;
            _mDictionaryPermissions[perm.PermID] = perm;
        }

        public void RemovePermission(Permission perm)
        {
            if (perm == null) return;
            _mDictionaryPermissions.Remove(perm.PermID);
        }

        public bool HasPermission(int nPermId)
        {
            // The "Administrators" name check is an exact, case-sensitive match and does not
            // depend on any assigned permissions.
            return (_mDictionaryPermissions.ContainsKey(nPermId) || GroupName == "Administrators");
        }

        public bool HasPermissionToCamera(int nCamera)
        {
            if (nCamera < 32)
            {
                // Cameras below 32 use 100 + n*100, so camera 0 checks 100 and camera 5 checks
                // 600; from camera 32 on, 1003300 + (n-32)*100 is used, so camera 32 checks
                // 1003300 and camera 33 checks 1003400.
                return HasPermission(100 + (nCamera * 100));
            }
            return HasPermission(1003300 + ((nCamera - 32) * 100));
        }

        public Permission GetPermission(int nPermId)
        {
            Permission result = null;
            if (_mDictionaryPermissions.ContainsKey(nPermId))
            {
                result = _mDictionaryPermissions[nPermId];
            }
            return result;
        }

        public Dictionary<int, Permission> GetPermissionsByGroup()
        {
            // Returns the live dictionary, so changes made by callers change this group's
            // permissions.
            return _mDictionaryPermissions;
        }

        public int GetPermissionCount()
        {
            return _mDictionaryPermissions.Count;
        }

        public bool HasPermissions()
        {
            // Checks only the first entry in the dictionary's order; true needs at least one
            // permission whose first entry has a PermID above 0.
            return (_mDictionaryPermissions.Count > 0 && _mDictionaryPermissions.ElementAt(0).Value.PermID > 0);
        }

        #endregion Public Groups
    }
}
