using System;
using System.Configuration;
using System.Reflection;

namespace Ixtevik.DTV_X.Config
{
    /// <summary>
    /// Product-variant settings, read from the appSettings of the running program's App.config.
    /// A key that is missing or does not parse gives the default written beside it.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>Destination of this build.</summary>
        public static AppDestination AppDestination
        {
            get { return GetEnum("AppDestination", AppDestination.Retail); }
        }

        /// <summary>True for the Pelvitia destination.</summary>
        public static bool IsPelvitiaDest
        {
            get { return AppDestination == AppDestination.Pelvitia; }
        }

        /// <summary>True for the retail destination.</summary>
        public static bool IsRetailDest
        {
            get { return AppDestination == AppDestination.Retail; }
        }

        /// <summary>Name the program shows.</summary>
        public static string AppName
        {
            get { return GetString("AppName", DB.DBManager.APPLI_NAME); }
        }

        /// <summary>Version the program shows; the program's assembly version when not set.</summary>
        public static string AppVersion
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                return GetString("AppVersion", entry != null ? entry.GetName().Version.ToString() : string.Empty);
            }
        }

        /// <summary>Remote reservation through iEPG is offered.</summary>
        public static bool IsIEPG
        {
            get { return GetBool("IsIEPG", false); }
        }

        /// <summary>The tuner is a wireless one.</summary>
        public static bool IsWirelessTuner
        {
            get { return GetBool("IsWirelessTuner", false); }
        }

        /// <summary>DR recording is offered on a wireless tuner too.</summary>
        public static bool IsEnableDRModeInWirelessTuner
        {
            get { return GetBool("IsEnableDRModeInWirelessTuner", false); }
        }

        /// <summary>Recording while the program is closed is offered.</summary>
        public static bool IsEnableOfflineRecord
        {
            get { return GetBool("IsEnableOfflineRecord", false); }
        }

        /// <summary>Recording while watching (foreground recording) is offered.</summary>
        public static bool CanRecordForeground
        {
            get { return GetBool("CanRecordForeground", true); }
        }

        /// <summary>Automatic (keyword) reservation is offered.</summary>
        public static bool IsAutoReservationEnable
        {
            get { return GetBool("IsAutoReservationEnable", false); }
        }

        /// <summary>Record modes left out of the choice.</summary>
        public static DisabledRecMode GetDisabledRecMode
        {
            get { return GetEnum("DisabledRecMode", DisabledRecMode.None); }
        }

        /// <summary>Record mode used while the user has stored none.</summary>
        public static DefaultRecordMode GetDefaultRecordMode
        {
            get { return GetEnum("DefaultRecordMode", DefaultRecordMode.AVC_H); }
        }

        /// <summary>Real-time extraction is on while the user has stored nothing.</summary>
        public static bool GetDefaultRealtimeExtractEnabled
        {
            get { return GetBool("DefaultRealtimeExtractEnabled", false); }
        }

        /// <summary>Play positions closer than this (ms) to the start or the end are not resumed.</summary>
        public static uint ResumePositionLimit
        {
            get
            {
                uint value;
                return uint.TryParse(ConfigurationManager.AppSettings["ResumePositionLimit"], out value) ? value : 0;
            }
        }

        /// <summary>Older capture devices are supported.</summary>
        public static bool SupportLegacyCaptureDevice
        {
            get { return GetBool("SupportLegacyCaptureDevice", false); }
        }

        /// <summary>The remote-control mode setting is offered.</summary>
        public static bool IsRemoconModeEnabled
        {
            get { return GetBool("IsRemoconModeEnabled", false); }
        }

        /// <summary>Transcoding records use the Imsdk transcoder.</summary>
        public static bool UseImsdkForTranscodeRecord
        {
            get { return GetBool("UseImsdkForTranscodeRecord", false); }
        }

        /// <summary>The receiver collects schedule information.</summary>
        public static bool IsScheduleInfoCollect
        {
            get { return GetBool("IsScheduleInfoCollect", true); }
        }

        /// <summary>Programme scans are restricted.</summary>
        public static bool IsProgramScanRestrict
        {
            get { return GetBool("IsProgramScanRestrict", false); }
        }

        /// <summary>The audio is downmixed (the version page shows the matching licence text).</summary>
        public static bool IsMoveAudioDownmixMode
        {
            get { return GetBool("IsMoveAudioDownmixMode", false); }
        }

        private static string GetString(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        private static bool GetBool(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
        }

        private static T GetEnum<T>(string key, T defaultValue) where T : struct
        {
            T value;
            string text = ConfigurationManager.AppSettings[key];
            return (text != null && Enum.TryParse(text, true, out value) && Enum.IsDefined(typeof(T), value)) ? value : defaultValue;
        }
    }
}
