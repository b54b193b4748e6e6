/*
 * Holds default values for app preferences, DMX light settings, alarm options and firmware server
 * folders, plus two routines that write preferences. ResetPrefs puts a fixed set of prefs back to
 * defaults, mixing these constants with literal values, and finishes by resetting TapSyncHelper.
 * Not every constant here is written by ResetPrefs. UpgradePrefs adjusts prefs according to the
 * version being upgraded from.
 */
namespace JaldaLin
{
    public static class SelmerelDefaults
    {
        public const int APP_BUILD = 0;
        public const int RADIO_PIN = 0;
        public const int POWER_SCHEME = 2;
        public const RadioFreqRegion RF_REGION = RadioFreqRegion.Auto;
        public const bool TALKBACK_PLUS = true;
        public const bool AUTO_UPDATE = true;
        public const bool SCREEN_KEEP_ALIVE = false;
        public const bool EXPERT_MODE = false;
        public const bool SCENE_DELETES_TARGET_SELECTION = false;
        public const bool NO_AUTO_BPM = false;
        public const int STANDBY_ON_MODE = 0;
        public const int STANDBY_ON_HOUR = 20;
        public const int STANDBY_ON_MINUTE = 0;
        public const int STANDBY_OFF_MODE = 0;
        public const int STANDBY_OFF_HOUR = 20;
        public const int STANDBY_OFF_MINUTE = 0;
        public const int DMX_LIGHT_MODEL = 0;
        /// <summary>
        /// Enum-typed defaults are declared const, so their values are compiled into every place
        /// that reads them.
        /// </summary>
        public const DmxDimmerCurve DMX_DIMMER_CURVE = DmxDimmerCurve.Square;
        public const DmxTable DMX_TABLE = DmxTable.Table01;
        public const DmxStrobe DMX_STROBE = DmxStrobe.Condition256slow;
        public const int DMX_ADDRESS = 1;
        public const int DMX_INPUTSELECT = 10;
        public const DmxFailure DMX_DMXFAILURE = DmxFailure.OffAfter10Sec;
        public const DmxAcFailure DMX_ACFAILURE = DmxAcFailure.Ignore;
        public const DmxPixels DMX_PIXELS = DmxPixels.SingleColor;
        public const int ALARM_SIREN = 2;
        public const int ALARM_SENSITIVITY = 3;
        public const bool ALARM_PERMANENT = true;
        public const bool ALARM_BLINK = true;
        public const bool ALARM_ARMED = false;
        public const float ANTIFLICKER_FPS = 0f;
        public const float ANTIFLICKER_FREQ = 599.4f;
        public const int PROGRAMS_CURRENT_PAGE = 0;
        /// <summary>
        /// Folder names on the firmware server, with a separate name for beta firmware.
        /// </summary>
        public const string SERVER_FIRMWARES_FOLDER = "firmwares";
        public const string SERVER_FIRMWARES_BETA_FOLDER = "firmwares_beta";

        public static void ResetPrefs()
        {
            // LastUsedTargetId, TargetsCurrentPage and flags such as OfflineMode, AutoUpdate,
            // NamePages, LockButtons and FlashButtons are set from literals here, not from the
            // constants above.
            SelmerelPref.LastUsedTargetId = 1;
            SelmerelPref.DmxLightModel = SelmerelDefaults.DMX_LIGHT_MODEL;
            SelmerelPref.DmxAddress = SelmerelDefaults.DMX_ADDRESS;
            SelmerelPref.DmxTable = SelmerelDefaults.DMX_TABLE;
            SelmerelPref.DmxInputSelect = SelmerelDefaults.DMX_INPUTSELECT;
            SelmerelPref.DmxFailure = SelmerelDefaults.DMX_DMXFAILURE;
            SelmerelPref.DmxAcFailure = SelmerelDefaults.DMX_ACFAILURE;
            SelmerelPref.DmxStrobe = SelmerelDefaults.DMX_STROBE;
            SelmerelPref.DmxPixels = SelmerelDefaults.DMX_PIXELS;
            SelmerelPref.AlarmSensitivity = SelmerelDefaults.ALARM_SENSITIVITY;
            SelmerelPref.AlarmSiren = SelmerelDefaults.ALARM_SIREN;
            SelmerelPref.AlarmPermanent = SelmerelDefaults.ALARM_PERMANENT;
            SelmerelPref.AlarmBlink = SelmerelDefaults.ALARM_BLINK;
            SelmerelPref.AlarmArmed = SelmerelDefaults.ALARM_ARMED;
            SelmerelPref.NoAutoBpm = SelmerelDefaults.NO_AUTO_BPM;
            // ResetCrmx and ResetLights are set to true, while the other on/off flags in this
            // block are given fixed values or defaults.
            SelmerelPref.ResetCrmx = true;
            SelmerelPref.ResetLights = true;
            SelmerelPref.LightsListOpened = false;
            SelmerelPref.OfflineMode = false;
            SelmerelPref.AutoUpdate = true;
            SelmerelPref.NamePages = false;
            SelmerelPref.SceneDeletesTargetSelection = SelmerelDefaults.SCENE_DELETES_TARGET_SELECTION;
            SelmerelPref.TargetsCurrentPage = 0;
            SelmerelPref.ProgramsCurrentPage = SelmerelDefaults.PROGRAMS_CURRENT_PAGE;
            SelmerelPref.LockButtons = false;
            SelmerelPref.FlashButtons = false;
            // Tap-sync state is reset only after all prefs above have been written.
            TapSyncHelper.Reset();
        }

        public static void UpgradePrefs(int oldVersion)
        {
            // Only upgrades from versions below 55 turn NamePages on. For example, an oldVersion
            // of 54 sets it to true, while 55 or later leaves it as it is. The inner check skips
            // the write when it is already true.
            if (oldVersion < 55)
            {
                if (!SelmerelPref.NamePages)
                {
                    SelmerelPref.NamePages = true;
                }
            }
        }
    }
}
