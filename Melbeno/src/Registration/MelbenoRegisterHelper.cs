/*
 * Wraps MelbenoRegister in one-call static checks: each method builds and initializes a register
 * for the given module and serial number. It then reduces that state to a bool, a count, a day
 * count, status text or a warning dialog. UnRegister alone bypasses MelbenoRegister and calls the
 * native layer directly.
 */
using System.Windows.Forms;
using Melbeno.Gui;
using Melbeno.Localization;
using Melbeno.PInvoke;

namespace Melbeno.Registration
{
    /// <summary>
    /// Every method builds a fresh MelbenoRegister, so each call queries the native side again;
    /// nothing is cached between calls.
    /// </summary>
    public static class MelbenoRegisterHelper
    {
        public static bool IsModuleUsable(int nModuleID, string serialNumber)
        {
            MelbenoRegister Register = new MelbenoRegister();
            Register.InitializeRegister(nModuleID, serialNumber);
            // True when the module is registered or is a trial with days left; e.g. no serial
            // number on a machine where IsNeedUSBKey is false gives a trial with 0 days, so this
            // returns false.
            return (Register.IsRegistered() || (Register.IsTrialVersion && Register.NumberOfTrialDaysRemaining > 0));
        }

        public static int RegisterLicenseCount(int nModuleID, string serialNumber)
        {
            int nCount = 0;
            MelbenoRegister Register = new MelbenoRegister();
            Register.InitializeRegister(nModuleID, serialNumber);
            if (Register.IsRegistered())
            {
                nCount = Register.LicenseCount;
                // A negative count from a registered module becomes 1000; an unregistered trial
                // with days left also gets 1000, and every other case returns 0.
                if (nCount < 0)
                    nCount = 1000;
            }
            else if (Register.IsTrialVersion && Register.NumberOfTrialDaysRemaining > 0)
                nCount = 1000;
            return nCount;
        }

        public static bool IsRegistered(int nModuleID, string serialNumber)
        {
            MelbenoRegister Register = new MelbenoRegister();
            Register.InitializeRegister(nModuleID, serialNumber);
            return Register.IsRegistered();
        }

        public static int TrialDaysRemaining(int nModuleID, string serialNumber)
        {
            MelbenoRegister Register = new MelbenoRegister();
            Register.InitializeRegister(nModuleID, serialNumber);
            if (Register.IsRegistered())
            {
                // -1 marks a registered module, which keeps it apart from an unregistered one
                // whose trial days are 0.
                return -1;
            }
            return Register.NumberOfTrialDaysRemaining;
        }

        public static void ShowRegisterMessage(int nModuleID, string serialNumber)
        {
            MelbenoRegister Register = new MelbenoRegister();
            Register.InitializeRegister(nModuleID, serialNumber);
            if (Register.IsRegistered() == false)
            {
                int days = Register.NumberOfTrialDaysRemaining;
                var strMsg = string.Empty;
                string sModuleDescription = MelbenoRegisterContants.GetRegisterModuleString(nModuleID);
                if (days > 0)
                {
                    // The localized templates use %s for the module name and %d for the day count,
                    // and Replace swaps every occurrence of each.
                    strMsg = Languages.GetLanString("IDS_UNREGISTERED_MODULE").Replace("%s", sModuleDescription);
                    strMsg = strMsg.Replace("%d", days.ToString());
                }
                else
                {
                    // Reached when days are 0 or below, so an expired trial and a machine that
                    // never had trial days show the same message.
                    strMsg = Languages.GetLanString("IDS_MODULE_EXPIRED").Replace("%s", sModuleDescription);
                }
                MelbenoMessageBox.Show(strMsg, Languages.GetLanString("IDS_MODULE_UNREGISTERED"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public static string GetRegisterStatus(int nModuleID, string serialNumber)
        {
            var strStatus = string.Empty;
            MelbenoRegister Register = new MelbenoRegister();
            Register.InitializeRegister(nModuleID, serialNumber);
            if (Register.IsRegistered() == false)
            {
                if (Register.NumberOfTrialDaysRemaining > 0)
                {
                    strStatus = Languages.GetLanString("IDS_REGTRIALVERSION") + ": " + Register.NumberOfTrialDaysRemaining.ToString() + " " + Languages.GetLanString("IDS_REGDAYSREMAIN");
                }
                else
                {
                    strStatus = Languages.GetLanString("IDS_OPTIONAL") + " " + Languages.GetLanString("IDS_LICENSE") + " " + Languages.GetLanString("IDS_REQUIRED");
                }
            }
            else
            {
                string strLicCount = string.Empty;
                // LicenseCount queries the native layer on each read, so this branch can make two
                // native calls; a negative count is shown as the unlimited text.
                if (Register.LicenseCount < 0)
                    strLicCount = Languages.GetLanString("IDS_UNLIMITED");
                else
                    strLicCount = Register.LicenseCount.ToString();
                strStatus = Languages.GetLanString("IDS_REGVALID") + ": " + strLicCount + " " + Languages.GetLanString("IDS_MONITOR");
            }
            return strStatus;
        }

        public static void UnRegister(int moduleId, string serialNumber)
        {
            // No MelbenoRegister is built here, so neither the initialization check nor the
            // serial-number check applies, and the arguments go straight to UnregisterModule.
            string cRegParm = MelbenoRegisterContants.REGISTER_UNREGISTER_PARM;
            melbeno.UnregisterModule(moduleId, serialNumber, cRegParm);
        }
    }
}
