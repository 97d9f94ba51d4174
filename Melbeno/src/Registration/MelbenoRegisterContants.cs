/*
 * Holds the module catalogue for licensing: each module has a display description and a numeric
 * ID. Two switch methods translate between descriptions and IDs, and a third lists every
 * description. The file also carries the parameter strings that MelbenoRegister and
 * MelbenoRegisterHelper pass as the last argument of each native melbeno call, plus sentinel and
 * version values. The 45 descriptions in the list and the 45 cases of each switch cover the same
 * modules, so any listed description converts to an ID and back to the same text. Adding a module
 * means touching the description, the ID, the list and both switches; missing one leaves a lookup
 * that silently returns 0 or an empty string.
 */
using System.Collections.Generic;

namespace Melbeno.Registration
{
    /// <summary>
    /// Made only of constants and pure lookups, so it holds no state and every method returns the
    /// same result for the same argument.
    /// </summary>
    public static class MelbenoRegisterContants
    {
        /// <summary>
        /// Each description is both display text and the key that GetRegisterModuleID switches on,
        /// matched by exact, case-sensitive comparison; changing the wording changes which strings
        /// convert to an ID, and text saved elsewhere in the old wording would then map to 0.
        /// </summary>
        public const string MELBENO_DVR_BASE_MODULE_DESCRIPTION = "MELBENO DVR Base Module";
        public const string POS_MODULE_DESCRIPTION = "Point of Sale Module";
        public const string HEALTH_MONITOR_MODULE_DESCRIPTION = "Health Monitor Module";
        public const string ADVANCED_ALARM_HANDLING_MODULE_DESCRIPTION = "Advanced Alarm Handling Module";
        public const string CAMERA_CONTROL_MODULE_DESCRIPTION = "Camera Control Module";
        public const string JOYSTICK_MODULE_DESCRIPTION = "Joystick Module";
        public const string AUDIO_MODULE_DESCRIPTION = "Audio Module";
        /// <summary>
        /// Although it names a trial extension rather than a feature, it is listed and mapped like
        /// any module, to ID 1000.
        /// </summary>
        public const string EXTEND_TRIAL_PERIOD = "Extend Trial Period";
        public const string SANYO_DVR_DESCRIPTION = "Sanyo DVR";
        public const string HD_VIEWER_DESCRIPTION = "MELBENO HD Viewer";
        public const string SPECIAL_FEATURE_1_DESCRIPTION = "Special Feature 1";
        /// <summary>
        /// GetRegisterModuleString(2002) returns "Special Feature 2", the value here, and only that
        /// exact text maps back to 2002.
        /// </summary>
        public const string CAR_RENTAL_WEB_DESCRIPTION = "Special Feature 2";
        public const string CAR_RENTAL_ANPR_DESCRIPTION = "ANPR Utility";
        public const string TRENDS_VCM_DESCRIPTION = "MELBENO Trends VCM";
        public const string TRENDS_DVR_DESCRIPTION = "MELBENO Trends DVR";
        public const string PEOPLE_COUNTING_MODULE_DESCRIPTION = "People Counting";
        public const string GATEKEEPER_MODULE_DESCRIPTION = "Gatekeeper";
        public const string GATEKEEPER_VS_MODULE_DESCRIPTION = "Gatekeeper VS";
        public const string VCM_MODULE_DESCRIPTION = "VCM (MELBENO Servers)";
        public const string VCM_MODULE_EXTERNAL_DESCRIPTION = "VCM (Third-party Devices)";
        public const string IP_CAMERAS_MODULE_DESCRIPTION = "Network Cameras";
        public const string AL_CAMERAS_MODULE_DESCRIPTION = "Analog Cameras";
        public const string VFS_MODULE_DESCRIPTION = "VFS";
        public const string VPOS_MODULE_DESCRIPTION = "VPOS";
        public const string VRM_MODULE_DESCRIPTION = "MELBENO VRM";
        public const string VIDEO_ANALYTICS_MODULE_DESCRIPTION = "Video Analytics Module";
        public const string MELBENO_EASY_VIEW = "MELBENO Easy View";
        /// <summary>
        /// Both switches and the description list refer to this constant by this exact identifier,
        /// so renaming it means updating all three places.
        /// </summary>
        public const string CLIENT_MONITOIR_OUTPUT_DESCRIPTION = "Client Monitor Output";
        public const string PANO_DEWARPING_MODULE_DESCRIPTION = "360 Dewarping Module";
        public const string HARD_DRIVER_MODULE_DESCRIPTION = "Media Drive Module";
        public const string MONITOR_RELAY_DESCRIPTION = "Monitor Relay";
        public const string HYBRID_CAMERAS_MODULE_DESCRIPTION = "Hybrid Cameras";
        public const string VDS_MODULE_DESCRIPTION = "MELBENO Display Matrix";
        public const string SWEEPLOG_MODULE_DESCRIPTION = "MELBENO Sweep Log";
        public const string THERMAL_COUNTER_DESCRIPTION = "VSX Thermal Counter";
        public const string SERVICE_UPDATE_PLAN_DESCRIPTION = "Service Update Plan";
        public const string RELAY_SERVER_DESCRIPTION = "MELBENO Relay Server";
        public const string MELBENO_EDGE_DEVICE = "MELBENO All-in-One Software";
        public const string CENTRAL_STATION_CHANNEL = "Alarm Station Channel";
        public const string DETECT_MOTION_ON_SUBSTREAM = "Substream Motion Detection";
        public const string AUDIO_ANALYTICS_IMPACT_AUDIO = "Audio Analytics - Impact Audio";
        public const string AUDIO_ANALYTICS_GLASS_BREAK = "Audio Analytics - Glass Break";
        public const string CAMERA_AS_STANDALONE_PANEL = "Camera as Standalone Panel";
        public const string MELBENO_SDK_MODULE_DESCRIPTION = "MELBENO SDK";
        public const string FACIAL_RECOGNITION_MODULE_DESCRIPTION = "MELBENO Facial Recognition";

        /// <summary>
        /// IDs form a low block from 1 to 20 and a set of values from 1000 upward; 12 is not
        /// defined, so GetRegisterModuleString(12) returns an empty string. No ID is 0, which lets
        /// GetRegisterModuleID use 0 as its not-found result.
        /// </summary>
        public const int MODULE_MELBENO_BASE_ID = 1;
        public const int MODULE_POS_ID = 2;
        public const int MODULE_HEALTH_MONITOR_ID = 3;
        public const int MODULE_ALARM_HANDLING_ID = 4;
        public const int MODULE_CAMERA_CONTROL_ID = 5;
        public const int MODULE_JOYSTICK_ID = 6;
        public const int MODULE_AUDIO_ID = 7;
        public const int MODULE_PEOPLE_COUNTING_ID = 8;
        public const int MODULE_IP_CAMERAS_ID = 9;
        public const int MODULE_VIDEO_ANALYTICS_ID = 10;
        public const int MODULE_PANO_DEWARPING_ID = 11;
        public const int MODULE_HARD_DRIVER_ID = 13;
        public const int MODULE_AL_CAMERAS_ID = 14;
        public const int MODULE_HYBRID_CAMERAS_ID = 15;
        public const int MODULE_SERVICE_UPDATE_PLAN_ID = 16;
        public const int MODULE_RELAY_SERVER_ID = 17;
        public const int MODULE_CENTRAL_STATION_ID = 18;					    //	GetLicenseCount() == 0 - central station can't be used
        //  GetLicenseCount() == number - # of stations that can be shown
        //	GetLicenseCount() == -1 - any number of stations can be shown
        public const int MODULE_EXTEND_TRIAL_ID = 1000;
        public const int MODULE_SANYO_DVR_ID = 1100;
        public const int MODULE_HD_VIEWER_ID = 1200;
        public const int MODULE_MONITOR_RELAY_ID = 1201;
        public const int MODULE_GATEKEEPER_ID = 1300;
        public const int MODULE_VDS_ID = 1350;
        public const int MODULE_VCM_ID = 1400;
        public const int MODULE_VCM_EXTERNAL_ID = 1410;
        public const int MODULE_VPOS_ID = 1500;
        public const int MODULE_VFS_ID = 1600;
        public const int MODULE_EASY_VIEW_ID = 1700;
        public const int MODULE_GATEKEEPER_VS_ID = 1800;
        public const int MODULE_VRM_ID = 1900;
        /// <summary>
        /// 2001 to 2006 are consecutive, but 2006 is declared after the low IDs 19 and 20 rather
        /// than beside 2005, so read the values rather than the declaration order when looking for
        /// a free ID.
        /// </summary>
        public const int MODULE_SPECIAL_FEATURE_1_ID = 2001;
        public const int MODULE_CAR_RENTAL_WEB_ID = 2002;
        public const int MODULE_CAR_RENTAL_ANPR_ID = 2003;
        public const int MODULE_TRENDS_VCM_ID = 2004;
        public const int MODULE_TRENDS_DVR_ID = 2005;
        /// <summary>
        /// 19 and 20 continue the low block that runs 1 to 18 with 12 absent, and 20 equals
        /// REGISTER_MAX_MODULE_MELBENO.
        /// </summary>
        public const int MODULE_MELBENO_SDK_ID = 19;
        public const int MODULE_DETECT_MOTION_ON_SUBSTREAM = 20;
        public const int MODULE_FACIAL_RECOGNITION_ID = 2006;
        public const int MODULE_CLIENT_MONITOR_OUTPUT_ID = 3000;
        public const int MODULE_SWEEPLOG_ID = 4000;
        public const int MODULE_THERMAL_COUNTER_ID = 5000;
        /// <summary>
        /// 7000 to 7003 are consecutive.
        /// </summary>
        public const int MODULE_EDGE_DEVICE = 7000;
        public const int MODULE_AA_IMPACT_AUDIO = 7001;
        public const int MODULE_AA_GLASS_BREAK = 7002;
        public const int MODULE_CAMERA_AS_STANDALONE_PANEL = 7003;
        /// <summary>
        /// MelbenoRegister treats an empty serial number as meaning no network card was found and
        /// takes its no-serial path.
        /// </summary>
        public const string UNINITIALIZED_SERIAL_NUMBER = "";
        /// <summary>
        /// Matches the -1 that MelbenoRegister uses to mark an uninitialized instance.
        /// </summary>
        public const int UNINITIALIZED_MODULE_ID = -1;
        /// <summary>
        /// Equal to the highest ID in the low block; no method here checks IDs against it.
        /// </summary>
        public const int REGISTER_MAX_MODULE_MELBENO = 20;
        /// <summary>
        /// -1 is below every numbered version, which runs 14, 30, 40, 43, 50, 60 in increasing
        /// order, so an ordering comparison treats it as older than VERSION_V14 unless it is tested
        /// for first.
        /// </summary>
        public const int VERSION_CURRENT = -1;
        public const int VERSION_V14 = 14;
        public const int VERSION_V30 = 30;
        public const int VERSION_V40 = 40;
        public const int VERSION_V43 = 43;
        public const int VERSION_V50 = 50;
        public const int VERSION_V60 = 60;

        /// <summary>
        /// These opaque strings are passed unchanged as the last argument of native calls.
        /// REGISTER_REGISTER_PARM goes to RegisterModule, ISREGISTERED to IsModuleRegistered,
        /// DAYLEFT to both TrialDayLeft and DaysElapsedSinceInstallation, GETLICENSECOUNT to
        /// GetLicenseCount, and UNREGISTER to UnregisterModule. Changing a value changes what the
        /// native layer receives.
        /// </summary>
        public const string REGISTER_REGISTER_PARM = "3844D61E-8BAD-4386-B3E0-C84F797211A5";
        public const string REGISTER_ISREGISTERED_PARM = "19A77CD7-63EE-456c-8F1E-DBAE2A86EE8D";
        public const string REGISTER_DAYLEFT_PARM = "EF7221CC-8298-492f-8B5D-91D2CFC8981E";
        public const string REGISTER_GENERATEKEY_PARM = "1A7745BE-8002-4506-8015-5887802BB48C";
        public const string REGISTER_GETLICENSECOUNT_PARM = "F44E3DE8-9DAB-476c-B711-C28D891B5197";
        public const string REGISTER_UNREGISTER_PARM = "28D45C5E-ADE6-47ff-975F-C2324AE9F4B0";
        public const string REGISTER_ADDRESSLIST_PARM = "B34E46B3-BA49-45ee-B202-7A660B9AC084";

        /// <summary>
        /// Builds a new list on every call. The order is a display order set here, not ID order;
        /// for example, the health monitor (ID 3) comes after audio (ID 7). An index into the
        /// result is therefore not a module ID, so convert entries with GetRegisterModuleID.
        /// </summary>
        public static string[] GetRegisterModuleDescriptions()
        {
            List<string> listDescriptions = new List<string>() { MELBENO_DVR_BASE_MODULE_DESCRIPTION, POS_MODULE_DESCRIPTION,
                        ADVANCED_ALARM_HANDLING_MODULE_DESCRIPTION, CAMERA_CONTROL_MODULE_DESCRIPTION, 
                        JOYSTICK_MODULE_DESCRIPTION, AUDIO_MODULE_DESCRIPTION, HEALTH_MONITOR_MODULE_DESCRIPTION, 
						EXTEND_TRIAL_PERIOD, SANYO_DVR_DESCRIPTION, 
                        HD_VIEWER_DESCRIPTION, SPECIAL_FEATURE_1_DESCRIPTION,
						PEOPLE_COUNTING_MODULE_DESCRIPTION, GATEKEEPER_MODULE_DESCRIPTION, VCM_MODULE_DESCRIPTION,
                        VCM_MODULE_EXTERNAL_DESCRIPTION,IP_CAMERAS_MODULE_DESCRIPTION, VFS_MODULE_DESCRIPTION,
						VPOS_MODULE_DESCRIPTION, VIDEO_ANALYTICS_MODULE_DESCRIPTION, MELBENO_EASY_VIEW, 
						CLIENT_MONITOIR_OUTPUT_DESCRIPTION, GATEKEEPER_VS_MODULE_DESCRIPTION, 
                        PANO_DEWARPING_MODULE_DESCRIPTION, VRM_MODULE_DESCRIPTION, 
						HARD_DRIVER_MODULE_DESCRIPTION, AL_CAMERAS_MODULE_DESCRIPTION, MONITOR_RELAY_DESCRIPTION, HYBRID_CAMERAS_MODULE_DESCRIPTION,
                        VDS_MODULE_DESCRIPTION, SWEEPLOG_MODULE_DESCRIPTION, THERMAL_COUNTER_DESCRIPTION,
                        CAR_RENTAL_WEB_DESCRIPTION, CAR_RENTAL_ANPR_DESCRIPTION, TRENDS_VCM_DESCRIPTION, TRENDS_DVR_DESCRIPTION,
                        SERVICE_UPDATE_PLAN_DESCRIPTION, RELAY_SERVER_DESCRIPTION, MELBENO_EDGE_DEVICE,
                        CENTRAL_STATION_CHANNEL,DETECT_MOTION_ON_SUBSTREAM,AUDIO_ANALYTICS_IMPACT_AUDIO,AUDIO_ANALYTICS_GLASS_BREAK,CAMERA_AS_STANDALONE_PANEL,MELBENO_SDK_MODULE_DESCRIPTION,FACIAL_RECOGNITION_MODULE_DESCRIPTION
					};
            // ToArray copies the list, so callers may change the array without affecting later
            // calls.
            return listDescriptions.ToArray();
        }

        /// <summary>
        /// Unknown, empty or differently cased text matches no case and returns 0; e.g. "Audio
        /// Module" returns 7 but "audio module" returns 0. A null argument also returns 0, because
        /// a switch on a null string matches no constant case.
        /// </summary>
        public static int GetRegisterModuleID(string sDescription)
        {
            // 0 is the not-found value because no module constant uses it.
            int nModuleID = 0;
            switch (sDescription)
            {
                // Cases are keyed by the constant values, so two descriptions with identical text
                // would be rejected at compile time.
                case MELBENO_DVR_BASE_MODULE_DESCRIPTION: nModuleID = MODULE_MELBENO_BASE_ID; break;
                case POS_MODULE_DESCRIPTION: nModuleID = MODULE_POS_ID; break;
                case HEALTH_MONITOR_MODULE_DESCRIPTION: nModuleID = MODULE_HEALTH_MONITOR_ID; break;
                case ADVANCED_ALARM_HANDLING_MODULE_DESCRIPTION: nModuleID = MODULE_ALARM_HANDLING_ID; break;
                case CAMERA_CONTROL_MODULE_DESCRIPTION: nModuleID = MODULE_CAMERA_CONTROL_ID; break;
                case JOYSTICK_MODULE_DESCRIPTION: nModuleID = MODULE_JOYSTICK_ID; break;
                case AUDIO_MODULE_DESCRIPTION: nModuleID = MODULE_AUDIO_ID; break;
                case EXTEND_TRIAL_PERIOD: nModuleID = MODULE_EXTEND_TRIAL_ID; break;
                case SANYO_DVR_DESCRIPTION: nModuleID = MODULE_SANYO_DVR_ID; break;
                case HD_VIEWER_DESCRIPTION: nModuleID = MODULE_HD_VIEWER_ID; break;
                case MONITOR_RELAY_DESCRIPTION: nModuleID = MODULE_MONITOR_RELAY_ID; break;
                case SPECIAL_FEATURE_1_DESCRIPTION: nModuleID = MODULE_SPECIAL_FEATURE_1_ID; break;
                case CAR_RENTAL_WEB_DESCRIPTION: nModuleID = MODULE_CAR_RENTAL_WEB_ID; break;
                case CAR_RENTAL_ANPR_DESCRIPTION: nModuleID = MODULE_CAR_RENTAL_ANPR_ID; break;
                case PEOPLE_COUNTING_MODULE_DESCRIPTION: nModuleID = MODULE_PEOPLE_COUNTING_ID; break;
                case GATEKEEPER_MODULE_DESCRIPTION: nModuleID = MODULE_GATEKEEPER_ID; break;
                case GATEKEEPER_VS_MODULE_DESCRIPTION: nModuleID = MODULE_GATEKEEPER_VS_ID; break;
                case VCM_MODULE_DESCRIPTION: nModuleID = MODULE_VCM_ID; break;
                case VCM_MODULE_EXTERNAL_DESCRIPTION: nModuleID = MODULE_VCM_EXTERNAL_ID; break;
                case IP_CAMERAS_MODULE_DESCRIPTION: nModuleID = MODULE_IP_CAMERAS_ID; break;
                case VFS_MODULE_DESCRIPTION: nModuleID = MODULE_VFS_ID; break;
                case VPOS_MODULE_DESCRIPTION: nModuleID = MODULE_VPOS_ID; break;
                case VIDEO_ANALYTICS_MODULE_DESCRIPTION: nModuleID = MODULE_VIDEO_ANALYTICS_ID; break;
                case MELBENO_EASY_VIEW: nModuleID = MODULE_EASY_VIEW_ID; break;
                case CLIENT_MONITOIR_OUTPUT_DESCRIPTION: nModuleID = MODULE_CLIENT_MONITOR_OUTPUT_ID; break;
                case PANO_DEWARPING_MODULE_DESCRIPTION: nModuleID = MODULE_PANO_DEWARPING_ID; break;
                case VRM_MODULE_DESCRIPTION: nModuleID = MODULE_VRM_ID; break;
                case HARD_DRIVER_MODULE_DESCRIPTION: nModuleID = MODULE_HARD_DRIVER_ID; break;
                case AL_CAMERAS_MODULE_DESCRIPTION: nModuleID = MODULE_AL_CAMERAS_ID; break;
                case HYBRID_CAMERAS_MODULE_DESCRIPTION: nModuleID = MODULE_HYBRID_CAMERAS_ID; break;
                case VDS_MODULE_DESCRIPTION: nModuleID = MODULE_VDS_ID; break;
                case SWEEPLOG_MODULE_DESCRIPTION: nModuleID = MODULE_SWEEPLOG_ID; break;
                case THERMAL_COUNTER_DESCRIPTION: nModuleID = MODULE_THERMAL_COUNTER_ID; break;
                case TRENDS_VCM_DESCRIPTION: nModuleID = MODULE_TRENDS_VCM_ID; break;
                case TRENDS_DVR_DESCRIPTION: nModuleID = MODULE_TRENDS_DVR_ID; break;
                case SERVICE_UPDATE_PLAN_DESCRIPTION: nModuleID = MODULE_SERVICE_UPDATE_PLAN_ID; break;
                case RELAY_SERVER_DESCRIPTION: nModuleID = MODULE_RELAY_SERVER_ID; break;
                case MELBENO_EDGE_DEVICE: nModuleID = MODULE_EDGE_DEVICE; break;
                case CENTRAL_STATION_CHANNEL: nModuleID = MODULE_CENTRAL_STATION_ID; break;
                case DETECT_MOTION_ON_SUBSTREAM: nModuleID = MODULE_DETECT_MOTION_ON_SUBSTREAM; break;
                case AUDIO_ANALYTICS_IMPACT_AUDIO: nModuleID = MODULE_AA_IMPACT_AUDIO; break;
                case AUDIO_ANALYTICS_GLASS_BREAK: nModuleID = MODULE_AA_GLASS_BREAK; break;
                case CAMERA_AS_STANDALONE_PANEL: nModuleID = MODULE_CAMERA_AS_STANDALONE_PANEL; break;
                case MELBENO_SDK_MODULE_DESCRIPTION: nModuleID = MODULE_MELBENO_SDK_ID; break;
                case FACIAL_RECOGNITION_MODULE_DESCRIPTION: nModuleID = MODULE_FACIAL_RECOGNITION_ID; break;
            }

            return nModuleID;
        }

        /// <summary>
        /// The reverse of GetRegisterModuleID: an ID with no case, such as 0, 12 or -1, returns an
        /// empty string. ShowRegisterMessage substitutes this result into its text, so an unmapped
        /// ID gives a message with no module name.
        /// </summary>
        public static string GetRegisterModuleString(int nID)
        {
            string sDescription = string.Empty;
            switch (nID)
            {
                // Duplicate ID values would be rejected here at compile time, which keeps every
                // module ID distinct.
                case MODULE_MELBENO_BASE_ID: sDescription = MELBENO_DVR_BASE_MODULE_DESCRIPTION; break;
                case MODULE_POS_ID: sDescription = POS_MODULE_DESCRIPTION; break;
                case MODULE_HEALTH_MONITOR_ID: sDescription = HEALTH_MONITOR_MODULE_DESCRIPTION; break;
                case MODULE_ALARM_HANDLING_ID: sDescription = ADVANCED_ALARM_HANDLING_MODULE_DESCRIPTION; break;
                case MODULE_CAMERA_CONTROL_ID: sDescription = CAMERA_CONTROL_MODULE_DESCRIPTION; break;
                case MODULE_JOYSTICK_ID: sDescription = JOYSTICK_MODULE_DESCRIPTION; break;
                case MODULE_AUDIO_ID: sDescription = AUDIO_MODULE_DESCRIPTION; break;
                case MODULE_EXTEND_TRIAL_ID: sDescription = EXTEND_TRIAL_PERIOD; break;
                case MODULE_SANYO_DVR_ID: sDescription = SANYO_DVR_DESCRIPTION; break;
                case MODULE_HD_VIEWER_ID: sDescription = HD_VIEWER_DESCRIPTION; break;
                case MODULE_MONITOR_RELAY_ID: sDescription = MONITOR_RELAY_DESCRIPTION; break;
                case MODULE_SPECIAL_FEATURE_1_ID: sDescription = SPECIAL_FEATURE_1_DESCRIPTION; break;
                case MODULE_CAR_RENTAL_WEB_ID: sDescription = CAR_RENTAL_WEB_DESCRIPTION; break;
                case MODULE_CAR_RENTAL_ANPR_ID: sDescription = CAR_RENTAL_ANPR_DESCRIPTION; break;
                case MODULE_PEOPLE_COUNTING_ID: sDescription = PEOPLE_COUNTING_MODULE_DESCRIPTION; break;
                case MODULE_GATEKEEPER_ID: sDescription = GATEKEEPER_MODULE_DESCRIPTION; break;
                case MODULE_GATEKEEPER_VS_ID: sDescription = GATEKEEPER_VS_MODULE_DESCRIPTION; break;
                case MODULE_VCM_ID: sDescription = VCM_MODULE_DESCRIPTION; break;
                case MODULE_VCM_EXTERNAL_ID: sDescription = VCM_MODULE_EXTERNAL_DESCRIPTION; break;
                case MODULE_IP_CAMERAS_ID: sDescription = IP_CAMERAS_MODULE_DESCRIPTION; break;
                case MODULE_VFS_ID: sDescription = VFS_MODULE_DESCRIPTION; break;
                case MODULE_VPOS_ID: sDescription = VPOS_MODULE_DESCRIPTION; break;
                case MODULE_VRM_ID: sDescription = VRM_MODULE_DESCRIPTION; break;
                case MODULE_VIDEO_ANALYTICS_ID: sDescription = VIDEO_ANALYTICS_MODULE_DESCRIPTION; break;
                case MODULE_EASY_VIEW_ID: sDescription = MELBENO_EASY_VIEW; break;
                case MODULE_CLIENT_MONITOR_OUTPUT_ID: sDescription = CLIENT_MONITOIR_OUTPUT_DESCRIPTION; break;
                case MODULE_PANO_DEWARPING_ID: sDescription = PANO_DEWARPING_MODULE_DESCRIPTION; break;
                case MODULE_HARD_DRIVER_ID: sDescription = HARD_DRIVER_MODULE_DESCRIPTION; break;
                case MODULE_AL_CAMERAS_ID: sDescription = AL_CAMERAS_MODULE_DESCRIPTION; break;
                case MODULE_HYBRID_CAMERAS_ID: sDescription = HYBRID_CAMERAS_MODULE_DESCRIPTION; break;
                case MODULE_VDS_ID: sDescription = VDS_MODULE_DESCRIPTION; break;
                case MODULE_SWEEPLOG_ID: sDescription = SWEEPLOG_MODULE_DESCRIPTION; break;
                case MODULE_THERMAL_COUNTER_ID: sDescription = THERMAL_COUNTER_DESCRIPTION; break;
                case MODULE_TRENDS_VCM_ID: sDescription = TRENDS_VCM_DESCRIPTION; break;
                case MODULE_TRENDS_DVR_ID: sDescription = TRENDS_DVR_DESCRIPTION; break;
                case MODULE_SERVICE_UPDATE_PLAN_ID: sDescription = SERVICE_UPDATE_PLAN_DESCRIPTION; break;
                case MODULE_RELAY_SERVER_ID: sDescription = RELAY_SERVER_DESCRIPTION; break;
                case MODULE_EDGE_DEVICE: sDescription = MELBENO_EDGE_DEVICE; break;
                case MODULE_CENTRAL_STATION_ID: sDescription = CENTRAL_STATION_CHANNEL; break;
                case MODULE_DETECT_MOTION_ON_SUBSTREAM: sDescription = DETECT_MOTION_ON_SUBSTREAM; break;
                case MODULE_AA_IMPACT_AUDIO: sDescription = AUDIO_ANALYTICS_IMPACT_AUDIO; break;
                case MODULE_AA_GLASS_BREAK: sDescription = AUDIO_ANALYTICS_GLASS_BREAK; break;
                case MODULE_CAMERA_AS_STANDALONE_PANEL: sDescription = CAMERA_AS_STANDALONE_PANEL; break;
                case MODULE_MELBENO_SDK_ID: sDescription = MELBENO_SDK_MODULE_DESCRIPTION; break;
                case MODULE_FACIAL_RECOGNITION_ID: sDescription = FACIAL_RECOGNITION_MODULE_DESCRIPTION; break;
            }

            return sDescription;
        }
    }
}
