using System;

namespace JaldaLin
{
    /// <summary>
    /// The preferences the live code reads, by their stored keys, through the registered IPrefService.
    /// </summary>
    public static partial class SelmerelPref
    {
        private static IPrefService Pref => SelmerelContainer.Current.Resolve<IPrefService>();

        public static int app_build
        {
            get => Pref.Get("app_build", 0);
            set => Pref.Set("app_build", value);
        }

        public static int sp_radiopin
        {
            get => Pref.Get("sp_radiopin", 0);
            set => Pref.Set("sp_radiopin", value);
        }

        public static bool talkbackplus
        {
            get => Pref.Get("talkbackplus", true);
            set => Pref.Set("talkbackplus", value);
        }

        public static int sp_tap_sync_interval
        {
            get => Pref.Get("sp_tap_sync_interval", 950);
            set => Pref.Set("sp_tap_sync_interval", value);
        }

        public static bool sp_auto_update
        {
            get => Pref.Get("sp_auto_update", true);
            set => Pref.Set("sp_auto_update", value);
        }

        public static bool screen_keepalive
        {
            get => Pref.Get("screen_keepalive", false);
            set => Pref.Set("screen_keepalive", value);
        }

        public static bool scene_deletes_target_selection
        {
            get => Pref.Get("scene_deletes_target_selection", false);
            set => Pref.Set("scene_deletes_target_selection", value);
        }

        public static int programs_page_count
        {
            get => Pref.Get("programs_page_count", 0);
            set => Pref.Set("programs_page_count", value);
        }

        public static int targets_page_count
        {
            get => Pref.Get("targets_page_count", 0);
            set => Pref.Set("targets_page_count", value);
        }

        public static int programs_current_page
        {
            get => Pref.Get("programs_current_page", 0);
            set => Pref.Set("programs_current_page", value);
        }

        public static bool offline_mode
        {
            get => Pref.Get("offline_mode", true);
            set => Pref.Set("offline_mode", value);
        }

        public static bool alarm_armed
        {
            get => Pref.Get("alarm_armed", false);
            set => Pref.Set("alarm_armed", value);
        }

        public static float antiflicker_pwm
        {
            get => Pref.Get("antiflicker_pwm", 599.4f);
            set => Pref.Set("antiflicker_pwm", value);
        }

        public static float antiflicker_fps
        {
            get => Pref.Get("antiflicker_fps", 0f);
            set => Pref.Set("antiflicker_fps", value);
        }

        public static bool master_locked
        {
            get => Pref.Get("master_locked", false);
            set => Pref.Set("master_locked", value);
        }

        public static int dmx_light_model
        {
            get => Pref.Get("dmx_light_model", 0);
            set => Pref.Set("dmx_light_model", value);
        }

        public static int dmx_address
        {
            get => Pref.Get("dmx_address", 1);
            set => Pref.Set("dmx_address", value);
        }

        public static int dmx_inputselect
        {
            get => Pref.Get("dmx_inputselect", 10);
            set => Pref.Set("dmx_inputselect", value);
        }

        public static bool dmx_random_flashing
        {
            get => Pref.Get("dmx_random_flashing", false);
            set => Pref.Set("dmx_random_flashing", value);
        }

        public static string custom_firmware_code_string
        {
            get => Pref.Get("custom_firmware_code_string", "");
            set => Pref.Set("custom_firmware_code_string", value);
        }

        public static bool no_auto_bpm
        {
            get => Pref.Get("no_auto_bpm", false);
            set => Pref.Set("no_auto_bpm", value);
        }

        public static string last_connected_id
        {
            get => Pref.Get("last_connected_id", "");
            set => Pref.Set("last_connected_id", value);
        }

        public static string last_connected_name
        {
            get => Pref.Get("last_connected_name", "");
            set => Pref.Set("last_connected_name", value);
        }

        public static string last_selected_language
        {
            get => Pref.Get("last_selected_language", "");
            set => Pref.Set("last_selected_language", value);
        }

        public static bool targets_tem
        {
            get => Pref.Get("targets_tem", false);
            set => Pref.Set("targets_tem", value);
        }

        public static bool lock_orientation
        {
            get => Pref.Get("lock_orientation", false);
            set => Pref.Set("lock_orientation", value);
        }

        public static bool current_setup_was_received
        {
            get => Pref.Get("current_setup_was_received", false);
            set => Pref.Set("current_setup_was_received", value);
        }

        public static bool runtime_send_to_all
        {
            get => Pref.Get("runtime_send_to_all", true);
            set => Pref.Set("runtime_send_to_all", value);
        }

        public static bool pwm_high_speed
        {
            get => Pref.Get("pwm_high_speed", false);
            set => Pref.Set("pwm_high_speed", value);
        }

        public static long last_autobackup_timestamp
        {
            get => Pref.Get("last_autobackup_timestamp", 0L);
            set => Pref.Set("last_autobackup_timestamp", value);
        }

        public static long remind_box_update_timestamp
        {
            get => Pref.Get("remind_box_update_timestamp", 0L);
            set => Pref.Set("remind_box_update_timestamp", value);
        }

        public static string paired_devices
        {
            get => Pref.Get("paired_devices", "");
            set => Pref.Set("paired_devices", value);
        }

        public static bool small_tiles
        {
            get => Pref.Get("small-tiles", false);
            set => Pref.Set("small-tiles", value);
        }

        public static bool name_pages
        {
            get => Pref.Get("name_pages", false);
            set => Pref.Set("name_pages", value);
        }

        public static string dev_features
        {
            get => Pref.Get("dev-features", "");
            set => Pref.Set("dev-features", value);
        }

        public static string reporting_features
        {
            get => Pref.Get("reporting-features", "");
            set => Pref.Set("reporting-features", value);
        }

        public static bool lock_buttons
        {
            get => Pref.Get("lock_buttons", false);
            set => Pref.Set("lock_buttons", value);
        }

        public static bool flash_buttons
        {
            get => Pref.Get("flash_buttons", false);
            set => Pref.Set("flash_buttons", value);
        }

        public static string crmx_link_key
        {
            get => Pref.Get("crmx_link_key", "");
            set => Pref.Set("crmx_link_key", value);
        }

        public static bool crmx_link_key_mode
        {
            get => Pref.Get("crmx_link_key_mode", false);
            set => Pref.Set("crmx_link_key_mode", value);
        }

        public static int crmx_link_key_universe
        {
            get => Pref.Get("crmx_link_key_universe", 0);
            set => Pref.Set("crmx_link_key_universe", value);
        }

        public static bool lights_firmware_page_v2
        {
            get => Pref.Get("lights_firmware_page_v2", false);
            set => Pref.Set("lights_firmware_page_v2", value);
        }

        public static bool remotecontrol_autostart
        {
            get => Pref.Get("remotecontrol_autostart", false);
            set => Pref.Set("remotecontrol_autostart", value);
        }

        public static bool extras_player
        {
            get => Pref.Get("extras_player", false);
            set => Pref.Set("extras_player", value);
        }

        public static bool extras_tool
        {
            get => Pref.Get("extras_tool", false);
            set => Pref.Set("extras_tool", value);
        }

        public static string web_app_key
        {
            get => Pref.Get("web_app_key", null);
            set => Pref.Set("web_app_key", value);
        }

        public static float ScaleFactor
        {
            get => Pref.Get("scale_factor", 1f);
            set => Pref.Set("scale_factor", value);
        }

        public static RadioFreqRegion sp_rf_region
        {
            get => (RadioFreqRegion)Pref.Get("sp_rf_region", (int)RadioFreqRegion.DEFAULT_255);
            set => Pref.Set("sp_rf_region", (int)value);
        }

        public static DmxDimmerCurve dmx_dimmer_curve
        {
            get => (DmxDimmerCurve)Pref.Get("dmx_dimmer_curve", (int)DmxDimmerCurve.STANDARD_1);
            set => Pref.Set("dmx_dimmer_curve", (int)value);
        }

        public static DmxTable dmx_table
        {
            get => (DmxTable)Pref.Get("dmx_table", (int)DmxTable.RGBSRGBS_0_0);
            set => Pref.Set("dmx_table", (int)value);
        }

        public static DmxStrobe dmx_strobe
        {
            get => (DmxStrobe)Pref.Get("dmx_strobe", (int)DmxStrobe.SINGLE_0);
            set => Pref.Set("dmx_strobe", (int)value);
        }

        public static DmxFailure dmx_failure
        {
            get => (DmxFailure)Pref.Get("dmx_failure", (int)DmxFailure.HOLD_0);
            set => Pref.Set("dmx_failure", (int)value);
        }

        public static DmxAcFailure ac_failure
        {
            get => (DmxAcFailure)Pref.Get("ac_failure", (int)DmxAcFailure.EMERGENCY_LIGHT_0);
            set => Pref.Set("ac_failure", (int)value);
        }

        public static DmxPixels dmx_pixels
        {
            get => (DmxPixels)Pref.Get("dmx_pixels", (int)DmxPixels.ONE_0);
            set => Pref.Set("dmx_pixels", (int)value);
        }

        public static float sp_master_brightness
        {
            get => Pref.Get("sp_master_brightness", 1f);
            set => Pref.Set("sp_master_brightness", value);
        }

        public static void ResetTodo()
        {
            Pref.Set("reset_lights", true);
            Pref.Set("reset_crmx", true);
            Pref.Set("reset_bluetooth", true);
        }
    }
}
