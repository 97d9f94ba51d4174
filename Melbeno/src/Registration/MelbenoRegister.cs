/*
 * Works out the license state of one module on this machine by asking the native melbeno layer,
 * and exposes that state through properties. InitializeRegister must run first. It stores the
 * module ID and serial number, then picks one of three paths by whether a serial number is present
 * and by the current culture. It caches the trial flag, the trial days left and the days since
 * installation in fields, which the properties then read. LicenseCount is the exception: it
 * queries the native layer on every read. Register writes a key through the native layer but does
 * not refresh the cached state.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Melbeno.Localization;
using Melbeno.PInvoke;
using Melbeno.Utils;

namespace Melbeno.Registration
{
    public class MelbenoRegister
    {
        /// <summary>
        /// The constructor overwrites this with -1, and CheckInitialization treats -1 as meaning
        /// InitializeRegister has not yet been called.
        /// </summary>
        private int m_nModuleID = 0;
        private string m_strSerialNumber = string.Empty;

        private bool m_bIsTrialVersion = false;
        private int m_nNumberOfTrialDaysRemaining = 0;
        private int m_nDaysElapsedSinceInstallation = 0;
        private bool m_bNicFound = false;

        public MelbenoRegister()
        {
            this.m_nModuleID = -1;
        }

        public void InitializeRegister(int nModuleID, string strSerialNumber)
        {
            this.m_nModuleID = nModuleID;

            this.InitSerialNumber(strSerialNumber);

            if (m_bNicFound == true)
            {
                string cIsRegParm = MelbenoRegisterContants.REGISTER_ISREGISTERED_PARM;

                // The native reply is converted with a default of false, so a reply that does not
                // convert marks the module as trial rather than registered.
                this.m_bIsTrialVersion = !(NoneExceptionConvert.ToBooleanVerboseWithDefault(melbeno.IsModuleRegistered(m_nModuleID, m_strSerialNumber, cIsRegParm), false));

                if (m_bIsTrialVersion == true)
                {
                    string cDayleftParm = MelbenoRegisterContants.REGISTER_DAYLEFT_PARM;

                    m_nNumberOfTrialDaysRemaining = melbeno.TrialDayLeft(m_nModuleID, m_strSerialNumber, cDayleftParm);
                }
                else
                {
                    this.m_nNumberOfTrialDaysRemaining = 0;
                }

                string cInstallDateParm = MelbenoRegisterContants.REGISTER_DAYLEFT_PARM;

                this.m_nDaysElapsedSinceInstallation = melbeno.DaysElapsedSinceInstallation(m_nModuleID, m_strSerialNumber, cInstallDateParm);
            }
            else
            {
                // With no serial number, trial days are queried from the native layer only when
                // IsNeedUSBKey is true, and the query then uses the empty serial number.
                if (IsNeedUSBKey() == true)
                {
                    string cDayleftParm = MelbenoRegisterContants.REGISTER_DAYLEFT_PARM;

                    m_nNumberOfTrialDaysRemaining = melbeno.TrialDayLeft(nModuleID, m_strSerialNumber, cDayleftParm);
                    // The trial flag is set only when days remain; with 0 or fewer days it keeps
                    // whatever value it already had, and days since installation is reset to 0.
                    if (this.m_nNumberOfTrialDaysRemaining > 0)
                    {
                        this.m_bIsTrialVersion = true;
                        string cInstallDateParm = MelbenoRegisterContants.REGISTER_DAYLEFT_PARM;

                        this.m_nDaysElapsedSinceInstallation = melbeno.DaysElapsedSinceInstallation(m_nModuleID, m_strSerialNumber, cInstallDateParm);
                    }
                    else
                    {
                        m_nDaysElapsedSinceInstallation = 0;
                    }

                }
                else
                {
                    //setting m_bIsTrialVersion true when no NIC card is found. otherwise will block LPR server from working.
                    this.m_bIsTrialVersion = true;
                    this.m_nNumberOfTrialDaysRemaining = 0;
                    this.m_nDaysElapsedSinceInstallation = 0;
                }
            }
        }

        private void CheckInitialization()
        {
            // -1 is the constructor's value, so every property guarded here throws until
            // InitializeRegister has run; the message text comes from the localized string table.
            if (this.m_nModuleID == -1)
            {
                throw new Exception("CRegister, " + Languages.GetLanString("IDS_ERRREGISTERCLS"));
            }
        }

        public bool IsRegistered()
        {
            return (!this.m_bIsTrialVersion);
        }

        private bool CheckHash()
        {
            int nHash;
            int nPass;
            int nValue;

            nHash = 0;
            nValue = System.Environment.TickCount;

            if (nValue == 0)
            {
                nValue++;
            }

            using (MD5 md5Hash = new MD5CryptoServiceProvider())
            {
                byte[] hash = md5Hash.ComputeHash(Encoding.Default.GetBytes(nValue.ToString()));
                // convert byte array to integer result
                nHash = BitConverter.ToInt32(hash, 0);
            }

            nPass = melbeno.FindPass(nValue);
            return (nPass == nHash);
        }

        /// <summary>
        /// A null or empty argument leaves the stored serial number unchanged, so a fresh instance
        /// keeps an empty serial and a reused one keeps its previous serial; e.g.
        /// InitializeRegister(5, "ABC") followed by InitializeRegister(5, null) still uses "ABC".
        /// </summary>
        private void InitSerialNumber(string strSerialNumber)
        {
            if (!string.IsNullOrEmpty(strSerialNumber))
            {
                this.m_strSerialNumber = strSerialNumber;
            }
            // This flag reflects only whether a serial number is stored; it selects the
            // native-query path in InitializeRegister and is the only gate checked in Register.
            this.m_bNicFound = m_strSerialNumber.Length > 0 ? true : false;
        }

        public bool Register(string sKey)
        {
            bool bRet = false;
            // This runs before the try block, so an uninitialized instance throws to the caller
            // instead of returning false.
            CheckInitialization();

            try
            {

                // Without a serial number no native call is made and the method returns false.
                if (m_bNicFound)
                {
                    string cRegParm = MelbenoRegisterContants.REGISTER_REGISTER_PARM;
                    // A reply that does not convert to a boolean counts as failure; the cached
                    // trial fields are not updated, so InitializeRegister has to run again before
                    // the properties show the new status.
                    bRet = NoneExceptionConvert.ToBooleanVerboseWithDefault(melbeno.RegisterModule(m_nModuleID, m_strSerialNumber, sKey, cRegParm), false);
                }

            }
            catch (Exception e)
            {
                // Any exception from the native call is written to the console and swallowed,
                // leaving the result false.
                Console.Write(e.Message);
            }
            return bRet;
        }

        public bool IsNetCard
        {
            get
            {
                // This is the same test as the cached network-card flag, but it reads the stored
                // serial each time and does not check initialization.
                bool bIsNetCard = m_strSerialNumber.Length > 0;
                return bIsNetCard;
            }
        }

        public bool IsTrialVersion
        {
            get
            {
                CheckInitialization();
                return (this.m_bIsTrialVersion);
            }
        }

        public int NumberOfTrialDaysRemaining
        {
            get
            {
                CheckInitialization();
                return this.m_nNumberOfTrialDaysRemaining;
            }
        }

        public int LicenseCount
        {
            get
            {
                CheckInitialization();
                string cRegParm = MelbenoRegisterContants.REGISTER_GETLICENSECOUNT_PARM;
                // Not cached: every read goes to the native layer with the license-count parameter
                // string.
                return melbeno.GetLicenseCount(m_nModuleID, m_strSerialNumber, cRegParm);
            }
        }

        public int DaysSinceInstallation
        {
            get
            {
                CheckInitialization();
                return m_nDaysElapsedSinceInstallation;
            }
        }

        /// <summary>
        /// Used only on InitializeRegister's no-serial path to decide whether trial days are still
        /// queried; the result depends solely on the current culture's LCID, so it can differ if
        /// the thread culture changes between calls.
        /// </summary>
        public bool IsNeedUSBKey()
        {
            return CultureInfo.CurrentCulture.LCID == 0x0804;
        }
    }
}
