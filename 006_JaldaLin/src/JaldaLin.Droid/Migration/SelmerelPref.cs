using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
	public static partial class SelmerelPref
	{
		static class Keys
		{
			/* Essentials Preferences.Set */
			public const string APP_BUILD                       = "app_build";
			public const string RADIOPIN                        = "sp_radiopin";
			public const string RF_REGION                       = "sp_rf_region";
			public const string TALKBACKPLUS                    = "talkbackplus";
			public const string TAP_SYNC_INTERVAL               = "sp_tap_sync_interval";
			public const string LAST_USED_TARGET_ID             = "sp_last_used_target_id";
			public const string EXPERT_MODE                     = "sp_expert_mode";
			public const string AUTO_UPDATE                     = "sp_auto_update";
            public const string AUTO_DOWNLOAD_FIRMWARES         = "auto_download_firmwares";
			public const string SCREEN_KEEPALIVE                = "screen_keepalive";
            public const string SCENE_DELETES_TARGET_SELECTION  = "scene_deletes_target_selection";
			public const string POWER_SCHEME                    = "power_scheme";
			public const string RUNTIME                         = "runtime";
			public const string SEAMLESS_RUNTIME                = "seamless_runtime";
			public const string STANDBY_ON_MODE                 = "standby_on_mode";
			public const string PROGRAMS_PAGE_COUNT             = "programs_page_count";
			public const string TARGETS_PAGE_COUNT              = "targets_page_count";
			public const string PROGRAMS_CURRENT_PAGE           = "programs_current_page";
			public const string TARGETS_CURRENT_PAGE            = "targets_current_page";
			public const string STANDBY_ON_HOUR                 = "standby_on_hour";
			public const string STANDBY_ON_MINUTE               = "standby_on_minute";
			public const string STANDBY_OFF_MODE                = "standby_off_mode";
			public const string STANDBY_OFF_HOUR                = "standby_off_hour";
			public const string STANDBY_OFF_MINUTE              = "standby_off_minute";
			public const string STANDBY_TO_ALL_LIGHTS           = "standby_to_all_lights";
			public const string OFFLINE_MODE                    = "offline_mode";
			public const string ALARM_SIREN                     = "alarm_siren_state";
			public const string ALARM_SENSITIVITY               = "alarm_sensitivity";
			public const string ALARM_PERMANENT                 = "alarm_permanent";
			public const string ALARM_BLINK                     = "alarm_blink";
			public const string ALARM_ARMED                     = "alarm_armed";
			public const string ANTIFLICKER_PWM                 = "antiflicker_pwm";
			public const string ANTIFLICKER_FPS                 = "antiflicker_fps";
			public const string MASTER_BRIGHTNESS               = "sp_master_brightness";
			public const string MASTER_LOCKED                   = "master_locked";
			public const string DMX_LIGHT_MODEL                 = "dmx_light_model";
			public const string DMX_DIMMER_CURVE                = "dmx_dimmer_curve";
			public const string DMX_TABLE                       = "dmx_table";
			public const string DMX_STROBE                      = "dmx_strobe";
			public const string DMX_ADDRESS                     = "dmx_address";
			public const string DMX_INPUTSELECT                 = "dmx_inputselect";
			public const string DMX_DMXFAILURE                  = "dmx_failure";
			public const string DMX_ACFAILURE                   = "ac_failure";
			public const string CUSTOM_FIRMWARE_CODE            = "custom_firmware_code";
			public const string DMX_PIXELS                      = "dmx_pixels";
			public const string NO_AUTO_BPM                     = "no_auto_bpm";
			public const string RESET_LIGHTS                    = "reset_lights";
			public const string RESET_CRMX                      = "reset_crmx";
			public const string RESET_BLUETOOTH                 = "reset_bluetooth";
			public const string LIGHTS_LIST_OPENED              = "lights_list_opened";
			public const string LAST_CONNECTED_ID               = "last_connected_id";
			public const string LAST_CONNECTED_NAME             = "last_connected_name";
			public const string LAST_SELECTED_LANGUAGE          = "last_selected_language";
			public const string TEM                             = "targets_tem";
			public const string LOCK_ORIENTATION                = "lock_orientation";
			public const string CURRENT_SETUP_WAS_RECEIVED      = "current_setup_was_received";
			public const string DEVICE_IDIOM                    = "device_idiom";
			public const string RUNTIME_SEND_TO_ALL             = "runtime_send_to_all";
			public const string PWM_HIGH_SPEED                  = "pwm_high_speed";
            public static string SERVER_FIRMWARES_FOLDER        = "server_firmwares_folder";
			public static string LAST_AUTOBACKUP_TIMESTAMP      = "last_autobackup_timestamp";
			public static string REMIND_BOX_UPDATE_TIMESTAMP    = "remind_box_update_timestamp";
            public static string BLE_CONTROLLER                 = "ble_controller";
            public static string PAIRED_DEVICES                 = "paired_devices";
            public static string COMPATIBILITY_MODE             = "compatibility_mode";
			public static string SMALl_TILES                    = "small-tiles";
            public static string NAME_PAGES                     = "name_pages";
            public static string BETA_FEATURES                  = "beta-features";
            public static string DEV_FEATURES                   = "dev-features";
            public static string REPORTING_FEATURES             = "reporting-features";
            public static string LOCK_BUTTONS                   = "lock_buttons";
            public static string FLASH_BUTTONS                  = "flash_buttons";
		}

		const string FILE_NAME = "selmerel_shared_pref";

		public static int AppBuild
		{
			get => Preferences.Get(Keys.APP_BUILD, 0, FILE_NAME);
			set => Preferences.Set(Keys.APP_BUILD, value, FILE_NAME);
		}

		public static int Radiopin
		{
			get => Preferences.Get(Keys.RADIOPIN, 0, FILE_NAME);
			set => Preferences.Set(Keys.RADIOPIN, value, FILE_NAME);
		}

		public static RadioFreqRegion RfRegion
		{
			get => (RadioFreqRegion)Preferences.Get(Keys.RF_REGION, (int)RadioFreqRegion.NotSet, FILE_NAME);
			set => Preferences.Set(Keys.RF_REGION, (int)value, FILE_NAME);
		}

		public static bool Talkbackplus
		{
			get => Preferences.Get(Keys.TALKBACKPLUS, true, FILE_NAME);
			set => Preferences.Set(Keys.TALKBACKPLUS, value, FILE_NAME);
		}

        public static bool CompatibilityMode
        {
            get => Preferences.Get(Keys.COMPATIBILITY_MODE, false, FILE_NAME);
            set => Preferences.Set(Keys.COMPATIBILITY_MODE, value, FILE_NAME);
        }

		public static int TapSyncInterval
		{
			get => Preferences.Get(Keys.TAP_SYNC_INTERVAL, 950, FILE_NAME);
			set => Preferences.Set(Keys.TAP_SYNC_INTERVAL, value, FILE_NAME);
		}

		public static int LastUsedTargetId
		{
			get => Preferences.Get(Keys.LAST_USED_TARGET_ID, 1, FILE_NAME);
			set => Preferences.Set(Keys.LAST_USED_TARGET_ID, value, FILE_NAME);
		}

		public static string LastSelectedLanguage
		{
			get => Preferences.Get(Keys.LAST_SELECTED_LANGUAGE, "", FILE_NAME);
			set => Preferences.Set(Keys.LAST_SELECTED_LANGUAGE, value, FILE_NAME);
		}

		public static bool ExpertMode
		{
			get => Preferences.Get(Keys.EXPERT_MODE, false, FILE_NAME);
			set => Preferences.Set(Keys.EXPERT_MODE, value, FILE_NAME);
		}

		public static bool AutoUpdate
		{
			get => Preferences.Get(Keys.AUTO_UPDATE, true, FILE_NAME);
			set => Preferences.Set(Keys.AUTO_UPDATE, value, FILE_NAME);
		}

		public static bool ScreenKeepAlive
		{
			get => Preferences.Get(Keys.SCREEN_KEEPALIVE, false, FILE_NAME);
			set => Preferences.Set(Keys.SCREEN_KEEPALIVE, value, FILE_NAME);
		}

        public static bool SceneDeletesTargetSelection
        {
            get => Preferences.Get(Keys.SCENE_DELETES_TARGET_SELECTION, false, FILE_NAME);
            set => Preferences.Set(Keys.SCENE_DELETES_TARGET_SELECTION, value, FILE_NAME);
        }

		public static int PowerScheme
		{
			get => Preferences.Get(Keys.POWER_SCHEME, 2, FILE_NAME);
			set => Preferences.Set(Keys.POWER_SCHEME, value, FILE_NAME);
		}

		public static float Runtime
		{
			get => Preferences.Get(Keys.RUNTIME, PowerSchemeConvert.ToRuntime(PowerScheme), FILE_NAME);
			set => Preferences.Set(Keys.RUNTIME, value, FILE_NAME);
		}

		public static bool SeamlessRuntime
		{
			get => Preferences.Get(Keys.SEAMLESS_RUNTIME, false, FILE_NAME);
			set => Preferences.Set(Keys.SEAMLESS_RUNTIME, value, FILE_NAME);
		}

		public static int StandbyOnMode
		{
			get => Preferences.Get(Keys.STANDBY_ON_MODE, 0, FILE_NAME);
			set => Preferences.Set(Keys.STANDBY_ON_MODE, value, FILE_NAME);
		}

		public static int ProgramsPageCount
		{
			get => Preferences.Get(Keys.PROGRAMS_PAGE_COUNT, 0, FILE_NAME);
			set => Preferences.Set(Keys.PROGRAMS_PAGE_COUNT, value, FILE_NAME);
		}

		public static int TargetsPageCount
		{
			get => Preferences.Get(Keys.TARGETS_PAGE_COUNT, 0, FILE_NAME);
			set => Preferences.Set(Keys.TARGETS_PAGE_COUNT, value, FILE_NAME);
		}

		public static int ProgramsCurrentPage
		{
			get => Preferences.Get(Keys.PROGRAMS_CURRENT_PAGE, 0, FILE_NAME);
			set => Preferences.Set(Keys.PROGRAMS_CURRENT_PAGE, value, FILE_NAME);
		}

		public static int TargetsCurrentPage
		{
			get => Preferences.Get(Keys.TARGETS_CURRENT_PAGE, 0, FILE_NAME);
			set => Preferences.Set(Keys.TARGETS_CURRENT_PAGE, value, FILE_NAME);
		}

		public static int StandbyOnHour
		{
			get => Preferences.Get(Keys.STANDBY_ON_HOUR, 20, FILE_NAME);
			set => Preferences.Set(Keys.STANDBY_ON_HOUR, value, FILE_NAME);
		}

		public static int StandbyOnMinute
		{
			get => Preferences.Get(Keys.STANDBY_ON_MINUTE, 0, FILE_NAME);
			set => Preferences.Set(Keys.STANDBY_ON_MINUTE, value, FILE_NAME);
		}
		
		public static int StandbyOffMode
		{
			get => Preferences.Get(Keys.STANDBY_OFF_MODE, 0, FILE_NAME);
			set => Preferences.Set(Keys.STANDBY_OFF_MODE, value, FILE_NAME);
		}

		public static int StandbyOffHour
		{
			get => Preferences.Get(Keys.STANDBY_OFF_HOUR, 20, FILE_NAME);
			set => Preferences.Set(Keys.STANDBY_OFF_HOUR, value, FILE_NAME);
		}

		public static int StandbyOffMinute
		{
			get => Preferences.Get(Keys.STANDBY_OFF_MINUTE, 0, FILE_NAME);
			set => Preferences.Set(Keys.STANDBY_OFF_MINUTE, value, FILE_NAME);
		}

		public static bool StandbyToAllLights
		{
			get => Preferences.Get(Keys.STANDBY_TO_ALL_LIGHTS, true, FILE_NAME);
			set => Preferences.Set(Keys.STANDBY_TO_ALL_LIGHTS, value, FILE_NAME);
		}

		public static bool OfflineMode
		{
			get => Preferences.Get(Keys.OFFLINE_MODE, true, FILE_NAME);
			set => Preferences.Set(Keys.OFFLINE_MODE, value, FILE_NAME);
		}

		public static int AlarmSiren
		{
			get => Preferences.Get(Keys.ALARM_SIREN, 2, FILE_NAME);
			set => Preferences.Set(Keys.ALARM_SIREN, value, FILE_NAME);
		}

		public static int AlarmSensitivity
		{
			get => Preferences.Get(Keys.ALARM_SENSITIVITY, 3, FILE_NAME);
			set => Preferences.Set(Keys.ALARM_SENSITIVITY, value, FILE_NAME);
		}

		public static bool AlarmPermanent
		{
			get => Preferences.Get(Keys.ALARM_PERMANENT, true, FILE_NAME);
			set => Preferences.Set(Keys.ALARM_PERMANENT, value, FILE_NAME);
		}

		public static bool AlarmBlink
		{
			get => Preferences.Get(Keys.ALARM_BLINK, true, FILE_NAME);
			set => Preferences.Set(Keys.ALARM_BLINK, value, FILE_NAME);
		}

		public static bool AlarmArmed
		{
			get => Preferences.Get(Keys.ALARM_ARMED, false, FILE_NAME);
			set => Preferences.Set(Keys.ALARM_ARMED, value, FILE_NAME);
		}

		public static float AntiflickerPwm
		{
			get => Preferences.Get(Keys.ANTIFLICKER_PWM, 599.4f, FILE_NAME);
			set => Preferences.Set(Keys.ANTIFLICKER_PWM, value, FILE_NAME);
		}

		public static float AntiflickerFps
		{
			get => Preferences.Get(Keys.ANTIFLICKER_FPS, 0f, FILE_NAME);
			set => Preferences.Set(Keys.ANTIFLICKER_FPS, value, FILE_NAME);
		}

		public static float MasterBrightness
		{
			get => Preferences.Get(Keys.MASTER_BRIGHTNESS, 1f, FILE_NAME);
			set => Preferences.Set(Keys.MASTER_BRIGHTNESS, value, FILE_NAME);
		}

		[Obsolete]
		public static bool MasterLocked
		{
			get => Preferences.Get(Keys.MASTER_LOCKED, false, FILE_NAME);
			set => Preferences.Set(Keys.MASTER_LOCKED, value, FILE_NAME);
		}

		public static int DmxLightModel
		{
			get => Preferences.Get(Keys.DMX_LIGHT_MODEL, 0, FILE_NAME);
			set => Preferences.Set(Keys.DMX_LIGHT_MODEL, value, FILE_NAME);
		}

		public static DmxDimmerCurve DmxDimmerCurve
		{
			get => (DmxDimmerCurve)Preferences.Get(Keys.DMX_DIMMER_CURVE, (int)DmxDimmerCurve.Gamma24, FILE_NAME);
			set => Preferences.Set(Keys.DMX_DIMMER_CURVE, (int)value, FILE_NAME);
		}

		public static DmxTable DmxTable
		{
			get => (DmxTable)Preferences.Get(Keys.DMX_TABLE, (int)DmxTable.Unlimited, FILE_NAME);
			set => Preferences.Set(Keys.DMX_TABLE, (int)value, FILE_NAME);
		}

		public static DmxStrobe DmxStrobe
		{
			get => (DmxStrobe)Preferences.Get(Keys.DMX_STROBE, (int)DmxStrobe.Old, FILE_NAME);
			set => Preferences.Set(Keys.DMX_STROBE, (int)value, FILE_NAME);
		}

		public static int DmxAddress
		{
			get => Preferences.Get(Keys.DMX_ADDRESS, 1, FILE_NAME);
			set => Preferences.Set(Keys.DMX_ADDRESS, value, FILE_NAME);
		}

		public static int DmxInputSelect
		{
			get => Preferences.Get(Keys.DMX_INPUTSELECT, 10, FILE_NAME);
			set => Preferences.Set(Keys.DMX_INPUTSELECT, value, FILE_NAME);
		}

		public static DmxFailure DmxFailure
		{
			get => (DmxFailure)Preferences.Get(Keys.DMX_DMXFAILURE, (int)DmxFailure.Off, FILE_NAME);
			set => Preferences.Set(Keys.DMX_DMXFAILURE, (int)value, FILE_NAME);
		}

		public static DmxAcFailure DmxAcFailure
		{
			get => (DmxAcFailure)Preferences.Get(Keys.DMX_ACFAILURE, (int)DmxAcFailure.On, FILE_NAME);
			set => Preferences.Set(Keys.DMX_ACFAILURE, (int)value, FILE_NAME);
		}

		public static int CustomFirmwareCode
		{
			get => Preferences.Get(Keys.CUSTOM_FIRMWARE_CODE, 0, FILE_NAME);
			set => Preferences.Set(Keys.CUSTOM_FIRMWARE_CODE, value, FILE_NAME);
		}

		public static DmxPixels DmxPixels
		{
			get => (DmxPixels)Preferences.Get(Keys.DMX_PIXELS, (int)DmxPixels.StraightLeft, FILE_NAME);
			set => Preferences.Set(Keys.DMX_PIXELS, (int)value, FILE_NAME);
		}

		public static bool NoAutoBpm
		{
			get => Preferences.Get(Keys.NO_AUTO_BPM, false, FILE_NAME);
			set => Preferences.Set(Keys.NO_AUTO_BPM, value, FILE_NAME);
		}

		public static bool ResetLights
		{
			get => Preferences.Get(Keys.RESET_LIGHTS, true, FILE_NAME);
			set => Preferences.Set(Keys.RESET_LIGHTS, value, FILE_NAME);
		}

		public static bool ResetCrmx
		{
			get => Preferences.Get(Keys.RESET_CRMX, true, FILE_NAME);
			set => Preferences.Set(Keys.RESET_CRMX, value, FILE_NAME);
		}

		public static bool ResetBluetooth
		{
			get => Preferences.Get(Keys.RESET_BLUETOOTH, true, FILE_NAME);
			set => Preferences.Set(Keys.RESET_BLUETOOTH, value, FILE_NAME);
		}

		public static bool LightsListOpened
		{
			get => Preferences.Get(Keys.LIGHTS_LIST_OPENED, false, FILE_NAME);
			set => Preferences.Set(Keys.LIGHTS_LIST_OPENED, value, FILE_NAME);
		}

		public static string LastConnectedId
		{
			get => Preferences.Get(Keys.LAST_CONNECTED_ID, string.Empty, FILE_NAME);
			set => Preferences.Set(Keys.LAST_CONNECTED_ID, value, FILE_NAME);
		}

		public static string LastConnectedName
		{
			get => Preferences.Get(Keys.LAST_CONNECTED_NAME, string.Empty, FILE_NAME);
			set => Preferences.Set(Keys.LAST_CONNECTED_NAME, value, FILE_NAME);
		}

		public static SelmerelDeviceIdiom DeviceIdiom
		{
			get => (SelmerelDeviceIdiom)Preferences.Get(Keys.DEVICE_IDIOM, (int)SelmerelDeviceIdiom.Unknown, FILE_NAME);
			set => Preferences.Set(Keys.DEVICE_IDIOM, (int)value, FILE_NAME);
		}

	    public static bool RuntimeSendToAll {
            get => Preferences.Get(Keys.RUNTIME_SEND_TO_ALL, true, FILE_NAME);
            set => Preferences.Set(Keys.RUNTIME_SEND_TO_ALL, value, FILE_NAME);
        }

		public static bool Tem {
			get => Preferences.Get(Keys.TEM, false, FILE_NAME);
			set => Preferences.Set(Keys.TEM, value, FILE_NAME);
		}

		public static bool LockOrientation
		{
			get => Preferences.Get(Keys.LOCK_ORIENTATION, false, FILE_NAME);
			set => Preferences.Set(Keys.LOCK_ORIENTATION, value, FILE_NAME);
		}
        
		public static bool LockButtons
		{
			get => Preferences.Get(Keys.LOCK_BUTTONS, false, FILE_NAME);
			set => Preferences.Set(Keys.LOCK_BUTTONS, value, FILE_NAME);
		}

		public static bool FlashButtons
		{
			get => Preferences.Get(Keys.FLASH_BUTTONS, false, FILE_NAME);
			set => Preferences.Set(Keys.FLASH_BUTTONS, value, FILE_NAME);
		}

        public static bool PwmHighSpeed
        {
            get => Preferences.Get(Keys.PWM_HIGH_SPEED, false, FILE_NAME);
            set => Preferences.Set(Keys.PWM_HIGH_SPEED, value, FILE_NAME);
        }

        public static string ServerFirmwaresFolder
        {
            get => Preferences.Get(Keys.SERVER_FIRMWARES_FOLDER, "firmwares", FILE_NAME);
            set => Preferences.Set(Keys.SERVER_FIRMWARES_FOLDER, value, FILE_NAME);
        }

		public static long LastAutobackupTimestamp
		{
			get => Preferences.Get(Keys.LAST_AUTOBACKUP_TIMESTAMP, 0L, FILE_NAME);
			set => Preferences.Set(Keys.LAST_AUTOBACKUP_TIMESTAMP, value, FILE_NAME);
		}

		public static long RemindBoxUpdateTimestamp
		{
			get => Preferences.Get(Keys.REMIND_BOX_UPDATE_TIMESTAMP, 0L, FILE_NAME);
			set => Preferences.Set(Keys.REMIND_BOX_UPDATE_TIMESTAMP, value, FILE_NAME);
		}

		public static bool CurrentSetupWasReceived
		{
			get => Preferences.Get(Keys.CURRENT_SETUP_WAS_RECEIVED, false, FILE_NAME);
			set => Preferences.Set(Keys.CURRENT_SETUP_WAS_RECEIVED, value, FILE_NAME);
		}

        public static bool BleController
        {
            get => Preferences.Get(Keys.BLE_CONTROLLER, false, FILE_NAME);
            set => Preferences.Set(Keys.BLE_CONTROLLER, value, FILE_NAME);
        }

        public static string PairedPeripherals
        {
            get => Preferences.Get(Keys.PAIRED_DEVICES, string.Empty, FILE_NAME);
            set => Preferences.Set(Keys.PAIRED_DEVICES, value, FILE_NAME);
        }

		public static bool SmallTiles
		{
			get => Preferences.Get(Keys.SMALl_TILES, false, FILE_NAME);
			set => Preferences.Set(Keys.SMALl_TILES, value, FILE_NAME);
		}

		public static bool NamePages
		{
			get => Preferences.Get(Keys.NAME_PAGES, true, FILE_NAME);
			set => Preferences.Set(Keys.NAME_PAGES, value, FILE_NAME);
		}

        public static string BetaFeatures
        {
            get => Preferences.Get(Keys.BETA_FEATURES, string.Empty, FILE_NAME);
            set => Preferences.Set(Keys.BETA_FEATURES, value, FILE_NAME);
        }

        public static string DevFeatures
        {
            get => Preferences.Get(Keys.DEV_FEATURES, string.Empty, FILE_NAME);
            set => Preferences.Set(Keys.DEV_FEATURES, value, FILE_NAME);
        }

        public static string ReportingFeatures
        {
            get => Preferences.Get(Keys.REPORTING_FEATURES, string.Empty, FILE_NAME);
            set => Preferences.Set(Keys.REPORTING_FEATURES, value, FILE_NAME);
        }

		public static void StartMigrationIfNeeded()
		{
			if (Preferences.ContainsKey(Keys.APP_BUILD, FILE_NAME))
				return;

			if (Device.RuntimePlatform == Device.Android)
			{
				return;
			}

			AppBuild = GetSharedPref(Keys.APP_BUILD, 0);
			Radiopin = GetSharedPref(Keys.RADIOPIN, 0);
			RfRegion = (RadioFreqRegion)GetSharedPref(Keys.RF_REGION, (int)RadioFreqRegion.NotSet);
			Talkbackplus = GetSharedPref(Keys.TALKBACKPLUS, true);
			TapSyncInterval = GetSharedPref(Keys.TAP_SYNC_INTERVAL, 950);
			LastUsedTargetId = GetSharedPref(Keys.LAST_USED_TARGET_ID, 1);
			ExpertMode = GetSharedPref(Keys.EXPERT_MODE, false);
			AutoUpdate = GetSharedPref(Keys.AUTO_UPDATE, true);
			ScreenKeepAlive = GetSharedPref(Keys.SCREEN_KEEPALIVE, false);

			PowerScheme = GetSharedPref(Keys.POWER_SCHEME, 2);
			Runtime = GetSharedPref(Keys.RUNTIME, PowerSchemeConvert.ToRuntime(PowerScheme)); 
			SeamlessRuntime = GetSharedPref(Keys.SEAMLESS_RUNTIME, false);
			StandbyOnMode = GetSharedPref(Keys.STANDBY_ON_MODE, 0);
			StandbyOnHour = GetSharedPref(Keys.STANDBY_ON_HOUR, 20);
			StandbyOnMinute = GetSharedPref(Keys.STANDBY_ON_MINUTE, 0);

			StandbyOffMode = GetSharedPref(Keys.STANDBY_OFF_MODE, 0);
			StandbyOffHour = GetSharedPref(Keys.STANDBY_OFF_HOUR, 20);
			StandbyOffMinute = GetSharedPref(Keys.STANDBY_OFF_MINUTE, 0);

			StandbyToAllLights = GetSharedPref(Keys.STANDBY_TO_ALL_LIGHTS, true);
			OfflineMode = GetSharedPref(Keys.OFFLINE_MODE, true);

			AlarmSiren = GetSharedPref(Keys.ALARM_SIREN, 2);
			AlarmSensitivity = GetSharedPref(Keys.ALARM_SENSITIVITY, 3);
			AlarmPermanent = GetSharedPref(Keys.ALARM_PERMANENT, true);
			AlarmBlink = GetSharedPref(Keys.ALARM_BLINK, true);
			AlarmArmed = GetSharedPref(Keys.ALARM_ARMED, false);

			AntiflickerPwm = GetSharedPref(Keys.ANTIFLICKER_PWM, 599.4f);
			AntiflickerFps = GetSharedPref(Keys.ANTIFLICKER_FPS, 0f);

			MasterBrightness = GetSharedPref(Keys.MASTER_BRIGHTNESS, 1f);

			DmxLightModel = GetSharedPref(Keys.DMX_LIGHT_MODEL, 0);
			DmxDimmerCurve = GetSharedPref(Keys.DMX_DIMMER_CURVE, DmxDimmerCurve.Gamma24);
			DmxTable = GetSharedPref(Keys.DMX_TABLE, DmxTable.Unlimited);
			DmxStrobe = GetSharedPref(Keys.DMX_STROBE, DmxStrobe.Old);
			DmxAddress = GetSharedPref(Keys.DMX_ADDRESS, 1);
			DmxInputSelect = GetSharedPref(Keys.DMX_INPUTSELECT, 10);
			DmxFailure = GetSharedPref(Keys.DMX_DMXFAILURE, DmxFailure.Off);
			DmxAcFailure = GetSharedPref(Keys.DMX_ACFAILURE, DmxAcFailure.On);
			DmxPixels = GetSharedPref(Keys.DMX_PIXELS, DmxPixels.StraightLeft);

			NoAutoBpm = GetSharedPref(Keys.NO_AUTO_BPM, false);

			ResetLights = GetSharedPref(Keys.RESET_LIGHTS, true);
			ResetCrmx = GetSharedPref(Keys.RESET_CRMX, true);
			ResetBluetooth = GetSharedPref(Keys.RESET_BLUETOOTH, true);
			LightsListOpened = GetSharedPref(Keys.LIGHTS_LIST_OPENED, false);

			LastConnectedId = GetSharedPref(Keys.LAST_CONNECTED_ID, string.Empty);
			LastConnectedName = GetSharedPref(Keys.LAST_CONNECTED_NAME, string.Empty);

			Tem = GetSharedPref(Keys.TEM, false);
			RuntimeSendToAll = GetSharedPref(Keys.RUNTIME_SEND_TO_ALL, true);
		}

        private static T GetSharedPref<T>(string key, T defaultValue)
        {
            var value = defaultValue;
            if (Application.Current.Properties.TryGetValue(key, out var property))
            {
                value = (T)property;
            }
            return value;
        }

        public static void SetFirmwares(bool beta)
        {
            ServerFirmwaresFolder = beta ? "firmwares_beta" : "firmwares";
            CustomFirmwareCode = (beta ? 5913 : 0);
        }

        public static bool IsFirmwaresBeta()
        {
            return ServerFirmwaresFolder.Equals("firmwares_beta");
        }
	}
}
