/*
 * Defines the UI texts as public string fields on one base type, with a culture id fixed at
 * construction. Each field starts at a shared empty default. Derived language types are built
 * through the protected constructor. Localization.Init keeps one of them as Current and turns its
 * ID into the thread culture. Localize then treats a key as an exact field name and reads it
 * through reflection on the instance's runtime type, so each field name is also its lookup key. A
 * field holding null makes Localize return the key itself, while a field still at the empty
 * default comes back as empty text.
 */
namespace JaldaLin
{
    /// <summary>
    /// Localization reads the instance it holds as Current. GetFieldValue asks the runtime type for
    /// fields, so Localize also finds a public string field declared on a derived language type.
    /// </summary>
    public class Language
	{
        /// <summary>
        /// This field is private and static, and the GetField call in Localization sees only public
        /// fields, so Localize("DefaultString") yields the key text. Every field below starts out
        /// referring to this one empty string. Strings are immutable and assignment only swaps the
        /// reference, so giving one field new text leaves all the others at the default.
        /// </summary>
        private static readonly string DefaultString = string.Empty;

        /// <summary>
        /// A get-only property set once by the constructor. Localization.Init passes it to new
        /// CultureInfo, so it must be a culture name .NET accepts, otherwise
        /// CultureNotFoundException is thrown. It is a property rather than a field, so GetField
        /// cannot see it and Localize("ID") returns "ID" instead of the id.
        /// </summary>
        public string ID { get; }

        /// <summary>
        /// The constructor is protected, so a Language is created through a derived type; Init
        /// builds one for each supported id. The field initializers below run before this body and
        /// before any derived constructor body. Text assigned in a derived constructor therefore
        /// replaces the empty defaults and is not overwritten by them.
        /// </summary>
        protected Language(string id)
        {
            ID = id;
        }

        /// <summary>
        /// This name starts with program_, but the direct field lookup succeeds. Localize returns
        /// its value as stored and never enters the program_tile rewrite, which runs only after a
        /// miss.
        /// </summary>
        public string program_scene_edit = DefaultString;

        /// <summary>
        /// The numeric suffix is part of the key, and Localize neither strips nor adds digits. A
        /// caller asking for dmx_warning_titan_wired_dmx_address gets that key back as text rather
        /// than this field's value.
        /// </summary>
        public string dmx_warning_titan_wired_dmx_address_2 = DefaultString;

        public string dmx_warning_titan_wired_dmx_3 = DefaultString;

        public string dmx_search_button = DefaultString;

        public string dmx_profile_search_page_title = DefaultString;

        /// <summary>
        /// Callers reach these fields by string key through Localize, so renaming or removing a
        /// field is not caught at compile time. Such a call then shows the key text instead of a
        /// translation: a lookup of about_asia after a rename displays about_asia.
        /// </summary>
        public string about_asia = DefaultString;

        public string about_europe = DefaultString;

        public string about_general_manager = DefaultString;

        public string about_germany = DefaultString;

        public string about_munich = DefaultString;

        public string about_north_america = DefaultString;

        public string about_show_release_notes = DefaultString;

        public string about_technical_support = DefaultString;

        public string antiflicker_description = DefaultString;

        public string antiflicker_highspeed_pwm = DefaultString;

        public string antiflicker_title = DefaultString;

        /// <summary>
        /// Localize reads the field on every call and keeps no cache. Assigning new text to any of
        /// these public fields at runtime changes what the next lookup returns.
        /// </summary>
        public string backups_createbackup = DefaultString;

        public string backups_created_at = DefaultString;

        public string backups_delete_desc = DefaultString;

        public string backups_delete_headline = DefaultString;

        public string backups_new_backup = DefaultString;

        public string backups_restore_add = DefaultString;

        public string backups_restore_backup = DefaultString;

        public string backups_restore_brightness = DefaultString;

        public string backups_restore_colors = DefaultString;

        public string backups_restore_complete = DefaultString;

        public string backups_restore_headline = DefaultString;

        public string backups_restore_overwrite = DefaultString;

        public string backups_restore_programs = DefaultString;

        public string backups_restore_settings = DefaultString;

        public string backups_restore_targets = DefaultString;

        public string backups_restore_warning = DefaultString;

        /// <summary>
        /// GetField with the default binding flags matches names case-sensitively.
        /// Box_Update_Amount therefore misses this field and comes back unchanged as text.
        /// </summary>
        public string box_update_amount = DefaultString;

        public string box_update_artfw2old = DefaultString;

        public string box_update_break_message = DefaultString;

        public string box_update_try_again = DefaultString;

        public string box_update_error_crc = DefaultString;

        public string box_update_desc = DefaultString;

        public string box_update_failed = DefaultString;

        public string box_update_fileerror = DefaultString;

        public string box_update_from = DefaultString;

        public string box_update_header = DefaultString;

        public string box_update_powercycle = DefaultString;

        public string box_update_rebooting = DefaultString;

        public string box_update_success = DefaultString;

        public string box_update_error_timeout = DefaultString;

        public string box_update_to = DefaultString;

        public string box_update_transmitted = DefaultString;

        public string box_update_userbreak = DefaultString;

        public string box_update_error_write = DefaultString;

        /// <summary>
        /// A null key never reaches these fields because Localize returns an empty string first.
        /// That is the same text a field left at the default yields, so empty output alone does not
        /// tell which case happened.
        /// </summary>
        public string brightness_header = DefaultString;

        public string brightness_master = DefaultString;

        public string brightness_master_desc = DefaultString;

        public string brightness_master_desc_submaster = DefaultString;

        public string brightness_standby_later = DefaultString;

        public string bt_alert_connfail_title = DefaultString;

        public string close_app_confirmation_desc = DefaultString;

        public string close_app_confirmation_title = DefaultString;

        public string color_selmerel_rgb = DefaultString;

        public string color_background = DefaultString;

        public string color_black = DefaultString;

        public string color_choose_gel_type = DefaultString;

        public string color_cie = DefaultString;

        public string color_cie_popup_message = DefaultString;

        public string color_indexed = DefaultString;

        public string color_lightness = DefaultString;

        public string color_srgb = DefaultString;

        public string color_srgb_popup_message = DefaultString;

        public string color_toaddacolor = DefaultString;

        /// <summary>
        /// A bare name with no group prefix resolves the same way as prefixed ones. The only prefix
        /// Localize treats specially is program_, and only after a direct miss.
        /// </summary>
        public string confirm = DefaultString;

        public string connection_bluetooth_disabled = DefaultString;

        public string connection_failed_message1 = DefaultString;

        public string connection_failed_message2 = DefaultString;

        public string connection_failed_message3 = DefaultString;

        /// <summary>
        /// A missing dmx_channel key gets no second attempt, because only keys starting with
        /// program_ are rewritten. Localize("dmx_channel_tilt") therefore returns dmx_channel_tilt.
        /// </summary>
        public string dmx_channel_amber = DefaultString;

        public string dmx_channel_blue = DefaultString;

        public string dmx_channel_brightness = DefaultString;

        public string dmx_channel_cct = DefaultString;

        public string dmx_channel_dimmer = DefaultString;

        public string dmx_channel_dimmer_curve = DefaultString;

        public string dmx_channel_direction = DefaultString;

        public string dmx_channel_fade = DefaultString;

        public string dmx_channel_green = DefaultString;

        public string dmx_channel_index_color = DefaultString;

        public string dmx_channel_offset = DefaultString;

        public string dmx_channel_program = DefaultString;

        public string dmx_channel_red = DefaultString;

        public string dmx_channel_restart_program = DefaultString;

        public string dmx_channel_size = DefaultString;

        public string dmx_channel_speed = DefaultString;

        public string dmx_channel_strobe = DefaultString;

        public string dmx_channel_white = DefaultString;

        public string dmx_settings_ac_failure_title = DefaultString;

        public string dmx_settings_dimmer_curve_fast = DefaultString;

        public string dmx_settings_dimmer_curve_halogen = DefaultString;

        public string dmx_settings_dimmer_curve_standard = DefaultString;

        public string dmx_settings_dimmer_curve_theater = DefaultString;

        public string dmx_settings_dimmer_curve_tv = DefaultString;

        public string dmx_settings_done_description = DefaultString;

        public string dmx_settings_input_source_app_control = DefaultString;

        public string dmx_settings_input_source_art3_dmx = DefaultString;

        public string dmx_settings_input_source_auto = DefaultString;

        public string dmx_settings_input_source_crmx = DefaultString;

        public string dmx_settings_input_source_standalone = DefaultString;

        public string dmx_settings_input_source_title = DefaultString;

        public string dmx_settings_input_source_wired_dmx = DefaultString;

        public string dmx_settings_on_ac_failure_option_ignore = DefaultString;

        public string dmx_settings_on_failure_blackout = DefaultString;

        public string dmx_settings_on_failure_emergency_light = DefaultString;

        public string dmx_settings_on_failure_hold = DefaultString;

        public string dmx_settings_on_failure_power_off = DefaultString;

        public string dmx_settings_on_failure_standalone = DefaultString;

        public string dmx_settings_on_failure_title = DefaultString;

        public string dmx_settings_pixel_order_title = DefaultString;

        public string dmx_settings_pixel_type = DefaultString;

        public string dmx_settings_pixels_title = DefaultString;

        public string dmx_settings_send_description = DefaultString;

        public string dmx_settings_send_wait_message = DefaultString;

        public string dmx_settings_start_from_title = DefaultString;

        public string dmx_settings_strobes_title = DefaultString;

        public string dmx_settings_strobes_title_multiple = DefaultString;

        public string dmx_settings_strobes_title_none = DefaultString;

        public string dmx_settings_strobes_title_on = DefaultString;

        public string dmx_settings_strobes_title_single = DefaultString;

        public string edit_flow_proceed = DefaultString;

        public string editor_brightness = DefaultString;

        public string editor_chaser_bpm = DefaultString;

        public string editor_chaser_emphasis = DefaultString;

        public string editor_chaser_movement = DefaultString;

        public string editor_chaser_softness = DefaultString;

        public string editor_chaser_title = DefaultString;

        public string editor_crossfade = DefaultString;

        public string editor_fadein = DefaultString;

        public string editor_flash = DefaultString;

        public string editor_flash_flash = DefaultString;

        public string editor_flash_latch = DefaultString;

        public string editor_flash_release = DefaultString;

        public string editor_flash_text_flash = DefaultString;

        public string editor_flash_text_latch = DefaultString;

        public string editor_speed = DefaultString;

        public string editor_strobe = DefaultString;

        public string editor_strobe_random = DefaultString;

        public string editor_strobe_random_fast = DefaultString;

        public string editor_strobe_random_medium = DefaultString;

        public string editor_strobe_random_slow = DefaultString;

        public string editor_hsi_green = DefaultString;

        public string editor_hsi_hue = DefaultString;

        public string editor_hsi_saturation = DefaultString;

        public string editor_hsi_dimming = DefaultString;

        public string effect_double = DefaultString;

        public string effect_doubleflag = DefaultString;

        public string effect_fade1color = DefaultString;

        public string effect_fade2colors = DefaultString;

        public string effect_fade3colors = DefaultString;

        public string effect_fade4colors = DefaultString;

        public string effect_flag = DefaultString;

        public string effect_fourcolor_random = DefaultString;

        public string effect_group_fade = DefaultString;

        public string effect_group_fire = DefaultString;

        public string effect_group_rainbow = DefaultString;

        public string effect_group_random_moving = DefaultString;

        public string effect_group_random_moving_with_bg = DefaultString;

        public string effect_group_random_simple = DefaultString;

        public string effect_group_runner = DefaultString;

        public string effect_group_spiral = DefaultString;

        public string effect_group_static = DefaultString;

        public string effect_moving_random = DefaultString;

        public string effect_moving_strobe_with_background = DefaultString;

        public string effect_onecolor_random = DefaultString;

        public string effect_ramdom_with_background = DefaultString;

        public string effect_random_moving_strobe = DefaultString;

        public string effect_simple = DefaultString;

        public string effect_spiral2color = DefaultString;

        public string effect_spiral4color = DefaultString;

        public string effect_static1color = DefaultString;

        public string effect_static2colors = DefaultString;

        public string effect_static3colors = DefaultString;

        public string effect_static4colors = DefaultString;

        public string effect_twocolor_random = DefaultString;

        public string effect_twocolors = DefaultString;

        /// <summary>
        /// Localize hands back the stored text as it is and applies no formatting. Where a caller
        /// needs placeholders filled, Localization.Format formats with the culture chosen in Init
        /// rather than the invariant one.
        /// </summary>
        public string general_jaldalin = DefaultString;

        public string general_cancel = DefaultString;

        public string general_confirmation = DefaultString;

        public string general_done = DefaultString;

        public string general_failed = DefaultString;

        public string general_fps = DefaultString;

        public string general_hz = DefaultString;

        public string general_light_s = DefaultString;

        public string general_name = DefaultString;

        public string general_next = DefaultString;

        public string general_no = DefaultString;

        public string general_off = DefaultString;

        public string general_ok = DefaultString;

        public string general_on = DefaultString;

        public string general_please_wait = DefaultString;

        public string general_prev = DefaultString;

        public string general_retry = DefaultString;

        public string general_save = DefaultString;

        public string general_send = DefaultString;

        public string general_speed_stop = DefaultString;

        public string general_stop = DefaultString;

        public string general_success = DefaultString;

        public string general_time_minute_short = DefaultString;

        public string general_time_minutes = DefaultString;

        public string general_time_second_short = DefaultString;

        public string general_time_seconds = DefaultString;

        public string general_timeout = DefaultString;

        public string general_yes = DefaultString;

        public string grid_arrange_tiles = DefaultString;

        public string grid_edit = DefaultString;

        public string grid_edit_tile = DefaultString;

        public string grid_remove_not_empty_page_confirmation = DefaultString;

        public string grid_remove_page = DefaultString;

        public string grid_remove_selected_tiles = DefaultString;

        public string grid_remove_tile = DefaultString;

        public string grid_rename_tile = DefaultString;

        public string grid_insert_page_left = DefaultString;

        public string grid_insert_page_right = DefaultString;

        public string grid_position_auto_place = DefaultString;

        public string hint_backup = DefaultString;

        public string hint_close_colorpicker = DefaultString;

        public string hint_connect_asterabox = DefaultString;

        public string hint_connect_open_launcher = DefaultString;

        public string hint_doubletap_slider = DefaultString;

        public string hint_editor = DefaultString;

        public string hint_multi_target = DefaultString;

        public string hint_programs = DefaultString;

        public string hint_tapsync = DefaultString;

        public string hint_targets = DefaultString;

        public string hint_useditor = DefaultString;

        public string layers_add_layer = DefaultString;

        public string layers_burn_duration = DefaultString;

        public string layers_color_change_speed = DefaultString;

        public string layers_crossfade_speed = DefaultString;

        public string layers_delete_layer = DefaultString;

        public string layers_delete_this_layer = DefaultString;

        public string layers_edge = DefaultString;

        public string layers_edge_fade = DefaultString;

        public string layers_effect_parameters = DefaultString;

        public string layers_fade = DefaultString;

        public string layers_flicker = DefaultString;

        public string layers_last_active_layer_delete_alert = DefaultString;

        public string layers_layer_geometry = DefaultString;

        public string layers_length = DefaultString;

        public string layers_loop = DefaultString;

        public string layers_never = DefaultString;

        public string layers_pattern = DefaultString;

        public string layers_phase = DefaultString;

        public string layers_photographer_count = DefaultString;

        public string layers_post_delay = DefaultString;

        public string layers_repeat = DefaultString;

        public string layers_restore_backup_failed = DefaultString;

        public string layers_segment_count = DefaultString;

        public string layers_start = DefaultString;

        public string layers_startup = DefaultString;

        public string layers_sync = DefaultString;

        public string layers_sync_segments = DefaultString;

        public string layers_use_pallet = DefaultString;

        public string layers_user_colors = DefaultString;

        public string layers_one_pixel = DefaultString;

        public string layers_layered_effects = DefaultString;

        public string layers_fx_chaser = DefaultString;

        public string layers_fx_police = DefaultString;

        public string layers_fx_fluorescent = DefaultString;

        public string layers_fx_paparazzi = DefaultString;

        public string layers_fx_welding = DefaultString;

        public string layers_fx_fire = DefaultString;

        public string layers_fx_random_color = DefaultString;

        public string layers_fx_fireworks = DefaultString;

        public string layers_fx_tv = DefaultString;

        public string layers_fx_gradient = DefaultString;

        public string layers_fx_zebra = DefaultString;

        public string lights_ac_fail = DefaultString;

        public string lights_ac_failed = DefaultString;

        public string lights_autoaddress = DefaultString;

        public string lights_battery_cycles = DefaultString;

        public string lights_change_master_pin_headline = DefaultString;

        public string lights_change_master_pin_text = DefaultString;

        public string lights_change_name_header = DefaultString;

        public string lights_change_name_text = DefaultString;

        public string lights_connected_lights = DefaultString;

        public string lights_crmx_not_paired = DefaultString;

        public string lights_crmx_unpair_headline = DefaultString;

        public string lights_crmx_unpair_text = DefaultString;

        public string lights_current_master_pin = DefaultString;

        public string lights_dmx_address = DefaultString;

        public string lights_dmx_failure = DefaultString;

        public string lights_dmx_preview = DefaultString;

        public string lights_dmx_report = DefaultString;

        public string lights_dmx_settings_header = DefaultString;

        public string lights_dmx_strobe = DefaultString;

        public string lights_dmx_table = DefaultString;

        public string lights_dmx_wizard_address = DefaultString;

        public string lights_dmx_wizard_enter_address = DefaultString;

        public string lights_dmx_wizard_headline = DefaultString;

        public string lights_dmx_wizard_success = DefaultString;

        /// <summary>
        /// The attribute carries a note as metadata only. GetFieldValue reads just the field value,
        /// so the attribute does not affect lookup or the returned text.
        /// </summary>
        [TranslationComment("05.02.20 kq - todo - rename to just master_pin")]
        public string lights_enter_master_pin = DefaultString;

        public string lights_filter_header = DefaultString;

        public string lights_hide_service_info = DefaultString;

        public string lights_input_app_control = DefaultString;

        public string lights_input_selmerel_wireless_dmx = DefaultString;

        public string lights_input_crmx = DefaultString;

        public string lights_input_crmx_no_dmx = DefaultString;

        public string lights_input_crmx_no_signal = DefaultString;

        public string lights_input_crmx_not_paired = DefaultString;

        public string lights_input_crmx_not_supported = DefaultString;

        public string lights_input_crmx_signal = DefaultString;

        public string lights_input_crmx_standby = DefaultString;

        public string lights_input_crmx_updating = DefaultString;

        public string lights_input_detecting_input_source = DefaultString;

        public string lights_input_standalone = DefaultString;

        public string lights_input_xlr_dmx = DefaultString;

        public string lights_master_pin_change = DefaultString;

        public string lights_master_pin_dont_match = DefaultString;

        public string lights_master_pin_failed = DefaultString;

        public string lights_master_pin_not_set = DefaultString;

        public string lights_new_master_pin = DefaultString;

        public string lights_new_master_pin_confirm = DefaultString;

        public string lights_powered_off = DefaultString;

        public string lights_pwm_freq = DefaultString;

        public string lights_reset_headline = DefaultString;

        public string lights_reset_text = DefaultString;

        public string lights_runtime_hour = DefaultString;

        public string lights_runtime_max = DefaultString;

        public string lights_selected = DefaultString;

        public string lights_sending_to_lights_header = DefaultString;

        public string lights_sort_header = DefaultString;

        public string lights_talkback_hint = DefaultString;

        public string lights_update_auto = DefaultString;

        public string lights_update_disable_autoupdate = DefaultString;

        public string lights_update_disable_autoupdate_headline = DefaultString;

        public string lights_update_enable_autoupdate = DefaultString;

        public string lights_update_enable_autoupdate_headline = DefaultString;

        public string lights_update_legacy_description = DefaultString;

        public string lights_update_legacy_finished_info = DefaultString;

        public string lights_update_legacy_hw = DefaultString;

        public string lights_update_legacy_loaded = DefaultString;

        public string lights_update_legacy_start_al6 = DefaultString;

        public string lights_update_legacy_start_ax = DefaultString;

        public string lights_update_legacy_start_onebutton = DefaultString;

        public string lights_update_legacy_start_onebutton_ax = DefaultString;

        public string lights_update_legacy_talkback = DefaultString;

        public string lights_update_legacy_wait_al6 = DefaultString;

        public string lights_update_legacy_wait_ax = DefaultString;

        public string lights_update_legacy_wait_onebutton = DefaultString;

        public string lights_update_legacy_wait_onebutton_ax = DefaultString;

        public string lights_update_to_reset = DefaultString;

        public string lights_update_to_update = DefaultString;

        public string lights_update_up_to_date = DefaultString;

        public string lights_update_uploading = DefaultString;

        public string lights_updating_lights_failed = DefaultString;

        public string menu_manuals = DefaultString;

        public string not_connected_dialog_desc = DefaultString;

        public string not_connected_dialog_title = DefaultString;

        public string pref_alarm_pin_dialog_desc = DefaultString;

        public string pref_alarm_pin_dialog_title = DefaultString;

        /// <summary>
        /// This field is a target of the program_ rewrite. For program_2_2_fast_1 the direct lookup
        /// misses, the first underscore is at 7 and the last at 16, the kept slice is _2_2_fast,
        /// and the retry finds program_tile_2_2_fast.
        /// </summary>
        public string program_tile_2_2_fast = DefaultString;

        public string program_tile_2_2_time = DefaultString;

        public string program_tile_4_4_fast = DefaultString;

        public string program_tile_4_4_time = DefaultString;

        public string program_tile_blackbeat = DefaultString;

        public string program_tile_blackout = DefaultString;

        public string program_tile_blue_flash = DefaultString;

        public string program_tile_blue_pulse = DefaultString;

        public string program_tile_break = DefaultString;

        public string program_tile_break_red_blue = DefaultString;

        public string program_tile_colored_flash = DefaultString;

        public string program_tile_colored_strobe = DefaultString;

        public string program_tile_colorful = DefaultString;

        public string program_tile_fast_strobe = DefaultString;

        public string program_tile_fire = DefaultString;

        public string program_tile_garden = DefaultString;

        public string program_tile_ice = DefaultString;

        public string program_tile_just_red = DefaultString;

        public string program_tile_pulse = DefaultString;

        public string program_tile_rainbow = DefaultString;

        public string program_tile_screaming_slow = DefaultString;

        public string program_tile_slow_movements = DefaultString;

        public string program_tile_slow_strobe = DefaultString;

        public string program_tile_strobe_flash = DefaultString;

        /// <summary>
        /// program_tile_strobe_flash and program_tile_strobeflash are separate keys. Lookup
        /// compares names character by character and ignores nothing, underscores included.
        /// </summary>
        public string program_tile_strobeflash = DefaultString;

        public string program_tile_tapsync = DefaultString;

        public string program_tile_techno = DefaultString;

        public string program_tile_hold_to_flash = DefaultString;

        public string program_tile_latched = DefaultString;

        public string program_tile_swipe_to_change_speed = DefaultString;

        public string program_tile_swipe_to_latch = DefaultString;

        public string program_tile_universal_party = DefaultString;

        public string program_tile_universal_slow = DefaultString;

        public string program_tile_wedding = DefaultString;

        public string program_tile_spiral_white_flash = DefaultString;

        public string program_tile_fade_white_flash = DefaultString;

        /// <summary>
        /// Names with inner underscores survive the rewrite, because only the part after the last
        /// underscore is dropped. program_layers_police_2 becomes program_tile_layers_police.
        /// </summary>
        public string program_tile_layers_police = DefaultString;

        public string program_tile_layers_police_eu = DefaultString;

        public string program_tile_layers_paparezzi = DefaultString;

        public string program_tile_layers_process = DefaultString;

        /// <summary>
        /// The rewrite always drops the segment after the last underscore.
        /// program_layers_process_with_static_5 retries as program_tile_layers_process_with_static
        /// and finds this field. program_layers_process_with_static, with no trailing segment,
        /// retries as program_tile_layers_process_with, which is not a field.
        /// </summary>
        public string program_tile_layers_process_with_static = DefaultString;

        public string program_tile_layers_process_red_lights = DefaultString;

        public string program_tile_layers_fluorescent_tube = DefaultString;

        public string program_tile_layers_fireworks = DefaultString;

        public string program_tile_layers_television = DefaultString;

        public string program_tile_layers_kit = DefaultString;

        public string program_tile_layers_gradient = DefaultString;

        public string program_tile_layers_multi_layers = DefaultString;

        /// <summary>
        /// Keys with the programs_ prefix never enter the rewrite. StartsWith("program_") compares
        /// the eighth character, which is s here rather than an underscore.
        /// </summary>
        public string programs_add_captured = DefaultString;

        public string programs_add_captured_description = DefaultString;

        public string programs_add_function = DefaultString;

        public string programs_add_new_description = DefaultString;

        public string programs_add_program = DefaultString;

        public string programs_blackout = DefaultString;

        public string programs_blackout_description = DefaultString;

        public string programs_new_program = DefaultString;

        public string programs_static_red_program = DefaultString;

        public string programs_strobe_flash = DefaultString;

        public string programs_strobe_flash_description = DefaultString;

        public string programs_tap_sync = DefaultString;

        public string programs_tap_sync_description = DefaultString;

        public string programs_select_position_desc = DefaultString;

        public string reset_lights_button = DefaultString;

        public string reset_lights_crmx_unpair = DefaultString;

        public string reset_lights_desc = DefaultString;

        public string reset_lights_headline = DefaultString;

        public string reset_lights_instruction = DefaultString;

        public string reset_lights_reset_settings = DefaultString;

        public string rf_region_option_eu = DefaultString;

        public string rf_region_option_is = DefaultString;

        public string rf_region_option_jp = DefaultString;

        public string rf_region_option_ko = DefaultString;

        public string rf_region_option_ru = DefaultString;

        public string rf_region_option_si = DefaultString;

        public string rf_region_option_us = DefaultString;

        public string rf_region_popup_title = DefaultString;

        public string rf_region_russian_box_warning = DefaultString;

        public string rf_region_title = DefaultString;

        public string rf_region_warning1 = DefaultString;

        public string rf_region_warning2 = DefaultString;

        public string seamless_dialog_description = DefaultString;

        public string seamless_dialog_title = DefaultString;

        public string scenes_page_create_title = DefaultString;

        public string scenes_page_create_not_possible = DefaultString;

        public string scenes_page_edit_title = DefaultString;

        public string scenes_page_create_description = DefaultString;

        public string scenes_page_edit_description = DefaultString;

        public string scenes_new_scene_name = DefaultString;

        public string scenes_add_scene = DefaultString;

        public string scenes_edit_scene = DefaultString;

        public string scenes_program_linked = DefaultString;

        public string scenes_program_modified = DefaultString;

        public string sidebar_about = DefaultString;

        public string sidebar_actions_for_all_lights = DefaultString;

        public string sidebar_advanced_actions = DefaultString;

        public string sidebar_allow_seamless_runtime = DefaultString;

        public string sidebar_antenna_test_description = DefaultString;

        public string sidebar_antenna_test_title = DefaultString;

        public string sidebar_app_settings = DefaultString;

        public string sidebar_asterabox_disconnect = DefaultString;

        public string sidebar_backup_and_restore = DefaultString;

        public string sidebar_box_battery_unknown = DefaultString;

        public string sidebar_box_charging = DefaultString;

        public string sidebar_connect = DefaultString;

        public string sidebar_connecting = DefaultString;

        public string sidebar_disable_auto_bpm = DefaultString;

        public string sidebar_dmx_configuration = DefaultString;

        public string sidebar_dmx_configurator = DefaultString;

        public string sidebar_enter_standby = DefaultString;

        public string sidebar_enter_standby_title = DefaultString;

        public string sidebar_expert_mode = DefaultString;

        public string sidebar_factory_reset = DefaultString;

        public string sidebar_factory_reset_description = DefaultString;

        public string sidebar_factory_reset_title = DefaultString;

        public string sidebar_keep_screen_on = DefaultString;

        public string sidebar_leave_standby = DefaultString;

        public string sidebar_lights_background_update = DefaultString;

        public string sidebar_lights_pair_message = DefaultString;

        public string sidebar_lights_pair_title = DefaultString;

        public string sidebar_manual_for_dmx = DefaultString;

        public string sidebar_master_reset_lights_message = DefaultString;

        public string sidebar_master_reset_lights_progress_message = DefaultString;

        public string sidebar_master_reset_lights_title = DefaultString;

        public string sidebar_minimum_runtime = DefaultString;

        public string sidebar_pair_with_lights = DefaultString;

        public string sidebar_radio_pin = DefaultString;

        public string sidebar_radio_pin_description = DefaultString;

        public string sidebar_refresh_connection = DefaultString;

        public string sidebar_refresh_connection_message = DefaultString;

        public string sidebar_reset_lights_unpair_crmx = DefaultString;

        public string sidebar_runtime_desc = DefaultString;

        public string sidebar_scene_deletes_target_selection = DefaultString;

        public string sidebar_searching_boxes = DefaultString;

        public string sidebar_send_to_all_lights = DefaultString;

        public string sidebar_show_quickstart = DefaultString;

        public string sidebar_standby_at = DefaultString;

        public string sidebar_standby_desc = DefaultString;

        public string sidebar_standby_description = DefaultString;

        public string sidebar_standby_disabled = DefaultString;

        public string sidebar_standby_now = DefaultString;

        public string sidebar_standby_title_off = DefaultString;

        public string sidebar_standby_title_on = DefaultString;

        public string sidebar_stop_alarm = DefaultString;

        public string sidebar_talkback_message_disable = DefaultString;

        public string sidebar_talkback_message_enable = DefaultString;

        public string sidebar_talkback_plus = DefaultString;

        public string sidebar_talkback_title_disable = DefaultString;

        public string sidebar_talkback_title_enable = DefaultString;

        public string sidebar_tap_to_connect = DefaultString;

        public string sidebar_tap_to_pair = DefaultString;

        public string sidebar_theft_alarm_off = DefaultString;

        public string sidebar_theft_alarm_on = DefaultString;

        public string sidebar_update_lights = DefaultString;

        public string target_all_lights = DefaultString;

        public string target_light_count_in_position = DefaultString;

        public string target_too_old_description = DefaultString;

        public string targets_add_new_target = DefaultString;

        public string targets_add_set_show_legacy_features = DefaultString;

        public string targets_advanced = DefaultString;

        public string targets_all_lights_desc = DefaultString;

        public string targets_create_flow_description = DefaultString;

        public string targets_create_flow_description_size = DefaultString;

        public string targets_create_sync_description = DefaultString;

        public string targets_desc_talkback_off = DefaultString;

        public string targets_desc_talkback_on = DefaultString;

        public string targets_edit_add_lights_from_list = DefaultString;

        public string targets_edit_flow_light_get_overwritten = DefaultString;

        public string targets_edit_flow_max_4_sets = DefaultString;

        public string targets_edit_flow_primary_set_already_assigned = DefaultString;

        public string targets_edit_flow_set_add_lights = DefaultString;

        public string targets_edit_flow_set_add_lights_headline = DefaultString;

        public string targets_edit_flow_set_add_positions = DefaultString;

        public string targets_edit_flow_set_add_positions_headline = DefaultString;

        public string targets_edit_flow_set_auto_finished_headline = DefaultString;

        public string targets_edit_flow_set_auto_finished_msg = DefaultString;

        public string targets_edit_flow_set_note = DefaultString;

        public string targets_edit_flow_set_option1 = DefaultString;

        public string targets_edit_flow_set_option2 = DefaultString;

        public string targets_edit_flow_warning_headline = DefaultString;

        public string targets_edit_option_remove_light = DefaultString;

        public string targets_edit_sync_set_headline = DefaultString;

        public string targets_name_flow_set = DefaultString;

        public string targets_desc_flow_set = DefaultString;

        public string targets_name_flow_set_short = DefaultString;

        public string targets_lights = DefaultString;

        public string targets_of = DefaultString;

        public string targets_positions = DefaultString;

        public string targets_sets = DefaultString;

        public string targets_name_solo_set = DefaultString;

        public string targets_desc_solo_set = DefaultString;

        public string targets_name_sync_set = DefaultString;

        public string targets_desc_sync_set = DefaultString;

        public string targets_name_sync_set_short = DefaultString;

        public string targets_deleted = DefaultString;

        public string targets_restore = DefaultString;

        public string targets_select_position_desc = DefaultString;

        public string targets_restore_lights_not_found_desc = DefaultString;

        public string targets_program_edit_with_several_sets_selected_desc = DefaultString;

        public string targets_name_tapping = DefaultString;

        public string targets_desc_tapping = DefaultString;

        public string theft_alarm_blink = DefaultString;

        public string theft_alarm_permanent = DefaultString;

        public string theft_alarm_permanent_after2mins = DefaultString;

        public string theft_alarm_permanent_never = DefaultString;

        public string theft_alarm_positive = DefaultString;

        public string theft_alarm_sensitivity = DefaultString;

        public string theft_alarm_siren = DefaultString;

        public string theft_alarm_siren_delayed = DefaultString;

        public string theft_alarm_title = DefaultString;

        public string all_target_prefix = DefaultString;

        public string bridge_update_break_message = DefaultString;

        public string bridge_update_desc = DefaultString;

        public string bridge_update_header = DefaultString;

        public string bridge_update_powercycle = DefaultString;

        public string bridge_update_rebooting = DefaultString;

        public string bridge_update_try_again = DefaultString;

        public string dmx_settings_send_instuction = DefaultString;

        public string dmx_settings_sending_1 = DefaultString;

        public string dmx_settings_sending_2 = DefaultString;

        public string fan_by_dmx = DefaultString;

        public string general_from = DefaultString;

        public string general_of = DefaultString;

        public string general_to = DefaultString;

        public string hint_connect_btb = DefaultString;

        public string legacy_features_use_alert = DefaultString;

        public string lights_sending_to_lights = DefaultString;

        public string scenes = DefaultString;

        public string sidebar_add_asterabox = DefaultString;

        public string sidebar_add_btb_light = DefaultString;

        public string sidebar_btb_floating_menu_disconnect = DefaultString;

        public string sidebar_btb_floating_menu_manage = DefaultString;

        public string sidebar_connect_bluemode = DefaultString;

        public string sidebar_connect_failed = DefaultString;

        public string sidebar_connect_failed_btb_addendum = DefaultString;

        public string sidebar_connect_radio_pin_zero = DefaultString;

        public string sidebar_manage_btb = DefaultString;

        public string sidebar_manage_btbs = DefaultString;

        public string sidebar_searching_bridges = DefaultString;

        public string siren = DefaultString;

        public string todo_active = DefaultString;

        public string todo_add_bluetoothbridge = DefaultString;

        public string todo_auto_start = DefaultString;

        public string todo_barcode = DefaultString;

        public string todo_bluetoothbridge_update_ready = DefaultString;

        public string todo_choose_new_pin = DefaultString;

        public string todo_confirm_new_masterpin = DefaultString;

        public string todo_crmx = DefaultString;

        public string todo_crmx_address = DefaultString;

        public string todo_crmx_auto = DefaultString;

        public string todo_crmx_coexistence_settings = DefaultString;

        public string todo_crmx_dmx_tester = DefaultString;

        public string todo_crmx_dont_link = DefaultString;

        public string todo_crmx_fade = DefaultString;

        public string todo_crmx_link_with_lights = DefaultString;

        public string todo_crmx_manual = DefaultString;

        public string todo_crmx_no_dmx = DefaultString;

        public string todo_crmx_no_signal = DefaultString;

        public string todo_crmx_not_installed = DefaultString;

        public string todo_crmx_not_paired = DefaultString;

        public string todo_crmx_not_powered = DefaultString;

        public string todo_crmx_pattern = DefaultString;

        public string todo_crmx_press_to_unlink = DefaultString;

        public string todo_crmx_receiving_dmx = DefaultString;

        public string todo_crmx_rgb_chase = DefaultString;

        public string todo_crmx_rx_mode = DefaultString;

        public string todo_crmx_signal = DefaultString;

        public string todo_crmx_speed = DefaultString;

        public string todo_crmx_status = DefaultString;

        public string todo_crmx_tx_mode = DefaultString;

        public string todo_crmx_universe_color = DefaultString;

        public string todo_crmx_universe_name = DefaultString;

        public string todo_crmx_unlink = DefaultString;

        public string todo_crmx_unlink_all_lights = DefaultString;

        public string todo_crmx_unlink_from_transmitter = DefaultString;

        public string todo_crmx_updating = DefaultString;

        public string todo_deactivate_talkback = DefaultString;

        public string todo_deselect_all = DefaultString;

        public string todo_direct_update = DefaultString;

        public string todo_disable_random_flashing = DefaultString;

        public string todo_disconnecting = DefaultString;

        public string todo_download_log_file = DefaultString;

        public string todo_enter_masterpin_unlock_name = DefaultString;

        public string todo_file_is_not_recognized = DefaultString;

        public string todo_firmware_too_old = DefaultString;

        public string todo_firmware_version_already_exists = DefaultString;

        public string todo_fixture_number = DefaultString;

        public string todo_fixture_number_assistant = DefaultString;

        public string todo_highlight = DefaultString;

        public string todo_import_firmware = DefaultString;

        public string todo_increment = DefaultString;

        public string todo_label = DefaultString;

        public string todo_link_by_key = DefaultString;

        public string todo_lock_control_panel = DefaultString;

        public string todo_locked_name = DefaultString;

        public string todo_my_bridges = DefaultString;

        public string todo_name = DefaultString;

        public string todo_name_currently_sent = DefaultString;

        public string todo_new_masterpin = DefaultString;

        public string todo_old_masterpin = DefaultString;

        public string todo_onboard_lights = DefaultString;

        public string todo_other_bridges = DefaultString;

        public string todo_pins_notification = DefaultString;

        public string todo_prefix = DefaultString;

        public string todo_preview = DefaultString;

        public string todo_reading_firmware_version = DefaultString;

        public string todo_remote_control = DefaultString;

        public string todo_save_radiopin = DefaultString;

        public string todo_scan_barcode = DefaultString;

        public string todo_search_new_lights = DefaultString;

        public string todo_select_all = DefaultString;

        public string todo_selmerel_recommendation_box = DefaultString;

        public string todo_selmerel_recommendation_connection = DefaultString;

        public string todo_selmerel_recommendation_pin = DefaultString;

        public string todo_set_and_lock_name = DefaultString;

        public string todo_setting_up_security = DefaultString;

        public string todo_start_name = DefaultString;

        public string todo_suffix = DefaultString;

        public string todo_tap_add_bluetoothbridge = DefaultString;

        public string todo_this_take_one_minute = DefaultString;

        public string todo_turn_by = DefaultString;

        public string todo_turn_off_identify = DefaultString;

        public string todo_unlock_control_panel = DefaultString;

        public string todo_unlock_locked_name = DefaultString;

        /// <summary>
        /// Every public field declared on this type is a string, and GetFieldValue relies on that
        /// when it casts the value it reads. A public field of another type on a derived language
        /// would make that cast throw InvalidCastException for its name.
        /// </summary>
        public string todo_upload_consequences = DefaultString;
    }
}
