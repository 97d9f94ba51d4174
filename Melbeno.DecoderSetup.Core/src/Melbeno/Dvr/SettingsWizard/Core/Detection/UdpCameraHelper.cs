/*
 * Holds a username and password pair, plus static helpers for a fixed super-user login and for
 * camera model strings. ConvertDeviceModel maps four model substrings to other names, and
 * IsBranded reports whether a model contains any of them.
 */
using System;

namespace Melbeno.Dvr.SettingsWizard.Core.Detection
{
    public class LogonInfo
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public LogonInfo(string username, string password) => (Username, Password) = (username, password);
    }
    public class UdpCameraHelper
    {
        public static LogonInfo GetSuperUser() => new LogonInfo("root", "<super-user-password>");
        /// <summary>
        /// Both the username and the password are compared against GetSuperUser with ordinal,
        /// case-insensitive matching.
        /// </summary>
        public static bool IsSuperUser(LogonInfo userInfo)
        {
            var superUserInfo = GetSuperUser();
            if (string.Equals(superUserInfo.Username, userInfo.Username, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(superUserInfo.Password, userInfo.Password, StringComparison.OrdinalIgnoreCase))
                return true;
            return false;
        }
        public static string ConvertDeviceModel(string deviceModel)
        {
            if (string.IsNullOrEmpty(deviceModel))
                return deviceModel;
            // Order matters: "IPN6702HD-6311" also contains "IPN6702HD", so it is tested first;
            // otherwise it would map to "VX-2A-B-IWD".
            if (deviceModel.Contains("IPN6702HD-6311"))
                return "VX-2A-B-RIWD";
            if (deviceModel.Contains("IPN352HD"))
                return "VX-2AD3-IWD";
            if(deviceModel.Contains("IPN6702HD"))
                return "VX-2A-B-IWD";
            if (deviceModel.Contains("IPN302HD"))
                return "VX-2A-IMD-X";
            return deviceModel;
        }
        /// <summary>
        /// Checks the same four substrings as ConvertDeviceModel; with no null check, a null model
        /// throws NullReferenceException.
        /// </summary>
        public static bool IsBranded(string deviceModel)
        {
            if(deviceModel.Contains("IPN6702HD-6311"))
                return true;
            if (deviceModel.Contains("IPN352HD"))
                return true;
            if (deviceModel.Contains("IPN6702HD"))
                return true;
            if (deviceModel.Contains("IPN302HD"))
                return true;
            return false;
        }
    }
}
