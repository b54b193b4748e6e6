/*
 * Supplies Chinese text for the app's message keys by filling, in one constructor, string members
 * that this class inherits from BaseLanguage. Construction is the only step: base(id) runs first
 * with the language identifier, then the assignments below overwrite the matching members. An
 * instance therefore holds all of its text as soon as it exists, and this class has no other code
 * that changes the values afterwards. Any member the constructor does not assign keeps whatever
 * value the base class gave it.
 */
namespace JaldaLin
{
    /// <summary>
    /// Adds only an identifier constant and a constructor to BaseLanguage. The message members it
    /// assigns are not declared here, so they must be accessible members of the base class. A new
    /// key has to be declared there first, or the assignment below will not compile.
    /// </summary>
    public class ChineseLanguage : BaseLanguage
    {
        /// <summary>
        /// A compile-time constant holding the two-letter ISO 639-1 code for Chinese. C# copies
        /// const values into the code that reads them when that code is compiled, so callers in
        /// other assemblies keep the old value until they are rebuilt.
        /// </summary>
        public const string ID = "zh";

        /// <summary>
        /// The default "zh" is a separate literal, not a reference to ID, so changing one leaves
        /// the other unchanged. A caller can pass a different id and still get this same text. The
        /// base constructor receives the id before any of the assignments below run.
        /// </summary>
        public ChineseLanguage(string id = "zh") : base(id)
        {
            // The key prefix groups the texts by screen or feature, for example about_, backups_
            // and box_update_. The assignments never read one another, so their order does not
            // change the result. The only exception is a key assigned twice: the later line would
            // silently win.
            about_asia = "亚洲";
            about_europe = "欧洲";
            about_general_manager = "总经理";
            about_germany = "德国";
            about_munich = "慕尼黑";
            about_north_america = "北美洲";
            about_show_release_notes = "版本说明";
            about_technical_support = "技术支持";
            // Plain literals like this one contain no placeholders or escapes, so the text appears
            // exactly as written.
            antiflicker_description = "调整射灯调光的平率，以适应相机的帧频率";
            // The \n splits the label into two lines, with the parenthesised note on the second
            // line.
            antiflicker_highspeed_pwm = "高速脉宽调制\n(只是操作AX5)";
            antiflicker_title = "防闪烁";
            // backups_restore_* holds the labels for what a restore covers (brightness, colors,
            // programs, settings, targets) and for the two restore methods, add and overwrite.
            backups_createbackup = "创建一个新的备份";
            backups_created_at = "备份创建";
            backups_delete_desc = "你确定要删除此备份吗?";
            backups_delete_headline = "删除备份";
            backups_new_backup = "新的备份";
            // layers_restore_backup_failed further down describes these two restore methods in
            // words. Renaming either label should keep that message consistent with it.
            backups_restore_add = "增加";
            backups_restore_backup = "恢复备份";
            backups_restore_brightness = "亮度和运行时间";
            backups_restore_colors = "喜欢的颜色";
            backups_restore_complete = "恢复原样";
            backups_restore_headline = "恢复备份";
            backups_restore_overwrite = "替换";
            backups_restore_programs = "程序";
            backups_restore_settings = "设置";
            backups_restore_targets = "目标";
            backups_restore_warning = "警告:这可能会覆盖您的当前设置!";
            box_update_amount = "关于";
            // Three \n escapes break this message into four lines. Regular strings like this
            // produce a bare line feed, whatever line endings the source file uses.
            box_update_artfw2old = "无法将您的AsteraBox更新到最新版本!\n至少需要5.7.23版本。\n用安卓应用程序更新你的AsteraBox到这个版本。\n按OK返回到JaldaLin。";
            // \n\n leaves a blank line between the confirmation request and the note about what
            // happens on the next connection.
            box_update_break_message = "请确认你真的想中断更新你的AsteraBox。\n\n在下一次连接您的AsteraBox之后，更新将再次启动。";
            box_update_desc = "您的AsteraBox正在升级到最新的固件版本，请稍候……";
            box_update_failed = "未能将AsteraBox更新到最新版本!\n按OK返回到JaldaLin。";
            box_update_fileerror = "读取文件时出错";
            // box_update_from and box_update_to hold single words with no placeholder. They only
            // form a phrase when combined with other values.
            box_update_from = "从";
            box_update_header = "升级AsteraBox";
            box_update_powercycle = "请现在启动你的AsteraBox并按OK键。";
            box_update_rebooting = "你的AsteraBox现在正在重新启动…";
            box_update_success = "您的AsteraBox已成功更新到最新版本!\n按OK返回到JaldaLin。";
            box_update_try_again = "请再试一次，确保你的盒子至少离你的设备50厘米远。";
            // The three box_update_error_* texts are short sentences that each end with a full
            // stop.
            box_update_error_crc = "校验错误。";
            box_update_error_timeout = "超时错误。";
            box_update_error_write = "写入错误。";
            box_update_to = "到";
            box_update_transmitted = "传输";
            box_update_userbreak = "用户取消更新";
            // brightness_master_desc and brightness_master_desc_submaster are two wordings of the
            // same description. One refers to all target lights, the other to all sets.
            brightness_header = "亮度控制";
            brightness_master = "主灯";
            brightness_master_desc = "主灯亮度应用于所有目标灯。";
            brightness_master_desc_submaster = "主灯亮度应用于所有的设置。";
            brightness_standby_later = "稍后";
            bt_alert_connfail_title = "无法连接到AsteraBox";
            close_app_confirmation_desc = "你真的想离开JaldaLin吗?";
            close_app_confirmation_title = "离开JaldaLin";
            color_selmerel_rgb = "Astera红绿蓝";
            color_background = "背景";
            color_black = "黑色";
            color_choose_gel_type = "选择状态";
            color_cie = "标准色度系统";
            // The CIE 1931 color space named in this prompt is a published standard, so the term
            // stays untranslated inside the Chinese sentence.
            color_cie_popup_message = "输入CIE 1931色度颜色坐标如下:";
            color_indexed = "颜色索引";
            color_lightness = "亮度";
            color_srgb = "S-RGB标准色彩空间";
            color_srgb_popup_message = "输入sRGB颜色如下:";
            color_toaddacolor = "添加颜色";
            confirm = "确认";
            // connection_bluetooth_disabled pairs a statement with a question in one string, so a
            // single text carries both parts of the prompt.
            connection_bluetooth_disabled = "蓝牙接口被禁用。启用它?";
            // Two verbatim literals are joined with +, and the compiler folds the joined constants
            // into one string. The first literal carries the intro line and step 1. The second
            // starts with two line breaks, so the result is: intro, step 1, a blank line, then
            // step 2. The continuation lines start at column 0 because any indentation inside a
            // verbatim string would become leading spaces in the text.
            connection_failed_message1 = @"下面的步骤将帮助您解决问题，请一个一个地执行。如果您的连接仍然不工作，进入下一步:
1) 请确认盒子上有电源(蓝色指示灯每2秒闪烁一次)." + @"

2) 再次关闭和打开电源，然后再次按下连接:";
            // connection_failed_message2 and connection_failed_message3 hold further
            // troubleshooting steps as separate keys, so each can be shown or translated on its
            // own.
            connection_failed_message2 = "用你的设备刷新连接，从之前的设置app的蓝牙部分删除盒子";
            connection_failed_message3 = "重启你设备(这将修复一个被卡住的蓝牙设备)";
            // dmx_channel_* holds the labels for channel functions in the DMX control standard.
            // The short protocol names DMX, CRMX and XLR stay in Latin letters in the nearby keys.
            dmx_channel_amber = "琥珀色";
            dmx_channel_blue = "蓝色";
            dmx_channel_brightness = "亮度";
            dmx_channel_cct = "色温";
            dmx_channel_dimmer = "调光器";
            dmx_channel_dimmer_curve = "调光曲线";
            dmx_channel_direction = "方向";
            dmx_channel_fade = "逐渐变暗";
            dmx_channel_green = "绿色";
            dmx_channel_index_color = "LEE色号";
            dmx_channel_offset = "抵消";
            dmx_channel_program = "程序";
            dmx_channel_red = "红色";
            dmx_channel_restart_program = "重新启动程序";
            dmx_channel_size = "尺寸";
            dmx_channel_speed = "速度";
            dmx_channel_strobe = "闪光";
            dmx_channel_white = "白色";
            dmx_profile_search_page_title = "Dmx概要文件搜索";
            dmx_search_button = "DMX 搜索键";
            dmx_settings_ac_failure_title = "交流断电";
            // Each dmx_settings_dimmer_curve_* value names one curve mode.
            // dmx_channel_dimmer_curve above is the heading for the same choice.
            dmx_settings_dimmer_curve_fast = "快速模式";
            dmx_settings_dimmer_curve_halogen = "卤素模式";
            dmx_settings_dimmer_curve_standard = "标准模式";
            dmx_settings_dimmer_curve_theater = "剧院模式";
            dmx_settings_dimmer_curve_tv = "电视模式";
            // dmx_settings_done_description and dmx_settings_send_description describe the same
            // press-the-button step, one after sending and one before.
            dmx_settings_done_description = "所有在射程内的灯现在应该开始闪烁。按下您希望应用这些设置的灯光的打开/关闭(或进入)按钮。";
            dmx_settings_input_source_app_control = "应用程序控制";
            dmx_settings_input_source_art3_dmx = "ART3 DMX";
            dmx_settings_input_source_auto = "自动";
            dmx_settings_input_source_crmx = "CRMX无线DMX";
            dmx_settings_input_source_standalone = "脱机";
            dmx_settings_input_source_title = "输入选择";
            dmx_settings_input_source_wired_dmx = "有线DMX";
            // The dmx_settings_on_failure_* options share their wording with other keys: "脱机" is
            // also used for the standalone input source, and "断电" for blackout.
            dmx_settings_on_ac_failure_option_ignore = "忽视";
            dmx_settings_on_failure_blackout = "断电";
            dmx_settings_on_failure_emergency_light = "应急灯";
            dmx_settings_on_failure_hold = "保留";
            dmx_settings_on_failure_power_off = "关机";
            dmx_settings_on_failure_standalone = "脱机";
            dmx_settings_on_failure_title = "DMX失败";
            dmx_settings_pixel_order_title = "表格";
            dmx_settings_pixel_type = "灯式";
            dmx_settings_pixels_title = "像素";
            dmx_settings_send_description = "发送后，您将需要按下您希望应用这些设置的灯光的打开/关闭(或进入)按钮。";
            dmx_settings_send_wait_message = "传送中，请稍等。。。";
            dmx_settings_start_from_title = "显示地址码";
            dmx_settings_strobes_title = "闪光";
            dmx_settings_strobes_title_multiple = "多样的";
            dmx_settings_strobes_title_none = "没有";
            dmx_settings_strobes_title_on = "开";
            dmx_settings_strobes_title_single = "单一的";
            dmx_warning_titan_wired_dmx_3 = "Titan在有线DMX模式下不能应用。";
            // The start addresses written in this text are 128 apart: 1, 129, 257, 385. They are
            // fixed wording, so the text must be edited by hand if the allowed addresses change.
            dmx_warning_titan_wired_dmx_address_2 = "Titan在有线DMX模式下只能应用于起始地址1、129、257和385。";
            edit_flow_proceed = "你想继续吗";
            editor_brightness = "亮度";
            editor_chaser_bpm = "自动BPM";
            editor_chaser_emphasis = "重点";
            editor_chaser_movement = "运转";
            editor_chaser_softness = "柔和度";
            editor_chaser_title = "色彩追踪";
            editor_crossfade = "交叉渐变";
            editor_fadein = "渐入";
            editor_flash = "按钮";
            editor_flash_flash = "闪光";
            editor_flash_latch = "抓住";
            editor_flash_release = "释放延时";
            // editor_flash_text_flash and editor_flash_text_latch explain the two modes labelled
            // by editor_flash_flash and editor_flash_latch.
            editor_flash_text_flash = "当展开图被保留并且在选定的延迟后结束时，效果是有效的。";
            editor_flash_text_latch = "即使展开图不再被保留时，效果仍然保持有效。";
            editor_hsi_dimming = "调光";
            editor_hsi_green = "绿色";
            editor_hsi_hue = "色彩";
            editor_hsi_saturation = "饱和度";
            editor_speed = "速度";
            editor_strobe = "闪光";
            editor_strobe_random = "随机闪光";
            editor_strobe_random_fast = "随机快速";
            editor_strobe_random_medium = "随机中速";
            editor_strobe_random_slow = "随机慢";
            // effect_* holds the names of individual effects, and effect_group_* the names of the
            // groups they are listed under. Several group and effect names use the same Chinese
            // wording.
            effect_double = "双运行";
            effect_doubleflag = "双标记位运行";
            effect_fade1color = "一种颜色逐渐消失";
            effect_fade2colors = "两种颜色逐渐消失";
            effect_fade3colors = "三种颜色逐渐消失";
            effect_fade4colors = "四种颜色逐渐消失";
            effect_flag = "运行标记";
            effect_fourcolor_random = "四个方位追逐";
            effect_group_fade = "逐渐消失";
            effect_group_fire = "火";
            effect_group_rainbow = "彩虹";
            effect_group_random_moving = "移动追逐";
            effect_group_random_moving_with_bg = "追逐背景";
            effect_group_random_simple = "静态追逐";
            effect_group_runner = "运行";
            effect_group_spiral = "螺旋的";
            effect_group_static = "静态的";
            effect_moving_random = "移动追逐";
            effect_moving_strobe_with_background = "移动闪光背景";
            effect_onecolor_random = "一个方位追逐";
            effect_ramdom_with_background = "追逐背景";
            effect_random_moving_strobe = "移动闪光";
            effect_simple = "简单的运行";
            effect_spiral2color = "两种颜色螺旋的";
            effect_spiral4color = "四种颜色螺旋的";
            effect_static1color = "一种静态的颜色";
            effect_static2colors = "两种静态的颜色";
            effect_static3colors = "三种静态的颜色";
            effect_static4colors = "四种静态的颜色";
            effect_twocolor_random = "两个方位追逐";
            effect_twocolors = "两个颜色运行";
            // general_* holds the short, shared words for buttons and units. Changing one affects
            // every place that uses the shared key, not a single screen.
            general_jaldalin = "Astera应用程序";
            general_cancel = "取消";
            general_confirmation = "您确定要继续吗";
            general_done = "完成";
            general_failed = "失败";
            general_fps = "英尺每秒";
            general_hz = "赫兹";
            general_light_s = "灯";
            general_name = "名字";
            general_next = "然后";
            general_no = "不";
            general_off = "关";
            general_ok = "好的";
            general_on = "开";
            general_please_wait = "请稍等";
            general_prev = "以前的";
            general_retry = "重试";
            general_save = "保存";
            general_send = "发送";
            general_speed_stop = "停止";
            general_stop = "停止";
            general_success = "成功";
            // The time units come in short and long forms. The seconds pair uses the same
            // character for both.
            general_time_minute_short = "分";
            general_time_minutes = "分钟";
            general_time_second_short = "秒";
            general_time_seconds = "秒";
            general_timeout = "超时";
            general_yes = "是的";
            // grid_* holds the texts for arranging program tiles on pages, including inserting,
            // removing and renaming them.
            grid_arrange_tiles = "排列展开图";
            grid_edit = "编辑";
            grid_edit_tile = "编辑展开图";
            grid_insert_page_left = "左侧插入页面";
            grid_insert_page_right = "右侧插入页面";
            grid_position_auto_place = "模拟汽车模式";
            // A verbatim string with a blank line, so the warning and the closing question appear
            // as separate paragraphs.
            grid_remove_not_empty_page_confirmation = @"此页不是空的。如果你删除它，它上面的所有程序都会被删除!

您确定要继续吗?";
            grid_remove_page = "删除页面";
            grid_remove_selected_tiles = "删除指定的展开图";
            grid_remove_tile = "删除展开图";
            grid_rename_tile = "重命名展开图";
            hint_backup = "点击这里创建一个新的备份。";
            hint_close_colorpicker = "点击这里再次关闭颜色选择器。";
            hint_connect_asterabox = "点击这里连接到AsteraBox。";
            hint_connect_open_launcher = "点击这里来控制你的灯光。";
            hint_doubletap_slider = "双击fader来键入值。";
            hint_editor = "点击这里打开颜色选择器。";
            hint_multi_target = "如果选择了多个目标，在使用带有旧固件的灯光时可能会出现延迟。";
            hint_programs = "点击任何一个展开图，把它的程序发送到你的灯上";
            // Two verbatim literals joined with +. The first ends with two line breaks, which puts
            // a blank line between the sentence about the dancer symbol and the paragraph about
            // automatic speed. The curly quotes around the button name are Unicode characters, not
            // ASCII quotes, so they end neither literal.
            hint_tapsync = @"带有舞者符号的程序是为舞池照明而设计的

" + @"SelmerelBox会根据音乐自动调整速度。要手动调整速度，请使用“点击同步”按钮并点击节拍。";

            // \n\n gives the same blank-line paragraph break that verbatim strings get from real
            // line breaks in the source.
            hint_targets = "你现在正在向所有的灯光发送效果。\n\n点击这里选择一个灯光。";
            hint_useditor = "点击这里自定义颜色和效果。";
            // layers_* holds labels for the layered effects editor: effect types (layers_fx_*),
            // geometry, timing and palette options.
            layers_add_layer = "添加层";
            layers_burn_duration = "燃烧持续时间";
            layers_color_change_speed = "颜色变化的速度";
            layers_crossfade_speed = "交叉渐变的速度";
            layers_delete_layer = "删除层";
            layers_delete_this_layer = "删除这个图层";
            layers_edge = "边缘";
            layers_edge_fade = "边缘效果";
            layers_effect_parameters = "影响参数";
            layers_fade = "逐渐消失";
            layers_flicker = "闪烁";
            layers_fx_chaser = "追逐";
            layers_fx_fire = "火";
            layers_fx_fireworks = "烟火";
            layers_fx_fluorescent = "荧光";
            layers_fx_gradient = "梯形";
            layers_fx_paparazzi = "拍照模式";
            layers_fx_police = "警车模式";
            layers_fx_random_color = "随机模式";
            layers_fx_tv = "电视模式";
            layers_fx_welding = "焊接模式";
            layers_fx_zebra = "斑马";
            layers_last_active_layer_delete_alert = "最后一个活动的程序层不能被删除";
            layers_layer_geometry = "几何层";
            layers_layered_effects = "分层效果";
            layers_length = "长度";
            layers_loop = "圈";
            layers_never = "从不";
            layers_one_pixel = "一个像素";
            layers_pattern = "图案";
            layers_phase = "阶段";
            layers_photographer_count = "摄影师总数";
            layers_post_delay = "自检延迟";
            layers_repeat = "重复";
            // This message refers to the add and replace restore choices and to a maximum number
            // of layers. It states no number, so it stays correct if that limit changes.
            layers_restore_backup_failed = "不能恢复程序与添加选项，因为最大的层数将超过。请删除图层或更改恢复方法来替换。";
            layers_segment_count = "段数";
            layers_start = "开始";
            layers_startup = "启动";
            layers_sync = "同步";
            layers_sync_segments = "同步片段";
            layers_use_pallet = "使用托盘";
            layers_user_colors = "用户的颜色";
            // lights_* holds per-light status, settings and update texts. The two AC failure keys
            // differ: one is a short status, the other adds the emergency-light state.
            lights_ac_fail = "交流电失败";
            lights_ac_failed = "交流电失败，紧急信号灯";
            lights_autoaddress = "自动地址";
            lights_battery_cycles = "电池循环";
            lights_change_master_pin_headline = "改变主机密码";
            // lights_change_master_pin_text and lights_change_name_text describe what the master
            // PIN and the light name do. The values themselves are plain literals.
            lights_change_master_pin_text = "主人密码能让你快速重置很多灯的设置，即使警报是开启的。如果灯的无线电密码是未知的，它也能工作。";
            lights_change_name_header = "改变灯的名字";
            lights_change_name_text = "灯的名字储存在灯里面，因此当用另一台设备运行CalreRia时保持一样。";
            lights_connected_lights = "连接灯";
            lights_crmx_not_paired = "CRMX不配对";
            lights_crmx_unpair_headline = "解除配对灯光";
            // Verbatim text with a blank line between the confirmation and the instructions for
            // pairing again.
            lights_crmx_unpair_text = @"请确认你确实想要解除DMX发射器的配对。

在再配对之前确定，你的灯不是在输入检测就是在CRMX模式，然后在你的发射器上按配对按钮。";
            lights_current_master_pin = "现在的主机密码";
            lights_dmx_address = "地址";
            lights_dmx_failure = "DMX失败";
            lights_dmx_preview = "预览";
            lights_dmx_report = "报告";
            lights_dmx_settings_header = "DMX设置";
            lights_dmx_strobe = "闪光";
            lights_dmx_table = "表格";
            lights_dmx_wizard_address = "起始地址";
            lights_dmx_wizard_enter_address = "请先输入起始地址。";
            lights_dmx_wizard_headline = "顺序寻址";
            lights_dmx_wizard_success = "地址分配成功！";
            lights_enter_master_pin = "输入主人密码";
            lights_filter_header = "过滤器";
            lights_hide_service_info = "隐藏服务信息";
            lights_input_app_control = "应用程序控制";
            lights_input_selmerel_wireless_dmx = "ASTERA无线DMX";
            lights_input_crmx = "CRMX无线DMX";
            lights_input_crmx_no_dmx = "无DMX";
            lights_input_crmx_no_signal = "无信号";
            lights_input_crmx_not_paired = "不配对的";
            lights_input_crmx_not_supported = "不支持";
            lights_input_crmx_signal = "信号";
            lights_input_crmx_standby = "备用品";
            lights_input_crmx_updating = "更新中";
            lights_input_detecting_input_source = "检测输入源";
            lights_input_standalone = "脱机";
            lights_input_xlr_dmx = "XLR有线接口DMX";
            lights_master_pin_change = "修改主机密码";
            lights_master_pin_dont_match = "密码不匹配";
            lights_master_pin_failed = "当前密码错误";
            lights_master_pin_not_set = "主机密码未设置，触摸设置";
            lights_new_master_pin = "新主机密码";
            lights_new_master_pin_confirm = "确认新主机密码";
            lights_powered_off = "关机";
            lights_pwm_freq = "脉宽调制频率";
            lights_reset_headline = "重置设置";
            lights_reset_text = "请确认你真的想要重置灯光的设置";
            lights_runtime_hour = "小时";
            lights_runtime_max = "最大值";
            lights_selected = "灯光选择";
            lights_sending_to_lights_header = "发送到灯光";
            lights_sort_header = "排序方式";
            // lights_talkback_hint and the later talkback texts all refer to the same talkback
            // switch. Their wording for it varies slightly between keys.
            lights_talkback_hint = "要列出所有已连接的灯，请打开对讲开关。";
            lights_update_auto = "自动更新";
            // The verbatim line breaks come from the source file itself. If the file is saved with
            // different line endings, the string changes between "\r\n" and "\n".
            lights_update_disable_autoupdate = @"正在运行的更新将中断。这不会对灯造成损坏。

您可以在适当的时候重新启动它!";
            lights_update_disable_autoupdate_headline = "关闭自动更新";
            lights_update_enable_autoupdate = "更新过时的灯光将在大约一分钟后开始。";
            lights_update_enable_autoupdate_headline = "打开自动更新";
            lights_update_legacy_description = "请从以下选项中选择您希望更新的产品:";
            lights_update_legacy_finished_info = "更新现在已经完成。如果你的灯没有再次打开，点击播放按钮或滑动到更新停止的位置.";
            // Contains the composite-format placeholder {0}. A formatting call with at least one
            // argument must fill it; shown unformatted, the braces appear literally. Any brace
            // added to this text would have to be doubled to survive such a call.
            lights_update_legacy_hw = "请在信息菜单中查看序列号。如果您可以阅读{0}的权利，选择这个版本.";
            // Two paragraphs with a blank line between them. The parentheses inside are full-width
            // characters, so they need no escaping.
            lights_update_legacy_loaded = @"你准备好更新你的灯了。按Next继续。

您将运行手动固件更新。这应该只在它的引导装载程序被卡住或它因其他原因被我们的服务要求。其他任何情况下，请用背景更新！（转换对讲+看到这个按钮）";
            // The lights_update_legacy_start_* texts are step instructions for each kind of light.
            // Most end with "\n然后按下一步。", which puts the next-step prompt on its own line.
            lights_update_legacy_start_al6 = "关掉电灯，拔掉交流电，再插上交流电。灯光不会像往常一样亮起来";
            lights_update_legacy_start_ax = "把灯关掉，然后打开。灯会显示一个引导码消息，擦除它的闪光灯，然后要求继续更新。\n然后按下一步。";
            lights_update_legacy_start_onebutton = "把灯关掉，然后打开。灯光不会照常亮起；只有指示灯会亮。\n然后按下一步。";
            lights_update_legacy_start_onebutton_ax = "把灯关掉，然后打开。这个部件将开着红灯。几秒钟后，它开始闪烁绿色。\n然后按下一步。";
            lights_update_legacy_talkback = "带有对讲+的灯光将在后台自动更新。要更新没有对讲+的灯，请先关闭对讲+。";
            // The lights_update_legacy_wait_* verbatim texts share the same closing paragraph
            // after a blank line. Only the first paragraph differs for each kind of light.
            lights_update_legacy_wait_al6 = @"在更新期间，液晶显示器可能闪烁。如果更新完成后LCD显示缓慢闪烁，只需重新启动即可。你也可以把AsteraBox移到离光更近的地方。

更新完成后，灯会正常打开。";
            lights_update_legacy_wait_ax = @"在更新过程中，你可以看见产品播放的进度条。如果它停止了，点击“倒带”按钮，直到它继续。你也可以把AsteraBox移到离光更近的地方。

更新完成后，灯会正常打开。";
            lights_update_legacy_wait_onebutton = @"在更新过程中，指示灯将闪烁。如果更新完成后指示灯缓慢闪烁，只需重新启动即可。你也可以把AsteraBox移到离光更近的地方。

更新完成后，灯会正常打开。";
            lights_update_legacy_wait_onebutton_ax = @"在更新期间，灯光闪烁绿色和橙色。如果它停止了，点击“倒带”按钮，直到它继续。你也可以把AsteraBox移到离光更近的地方。

更新完成后，灯会正常打开。";
            // A two-line label: the state on the first line, the action on the second.
            lights_update_to_reset = @"需要重新启动
按这里重启";
            // lights_update_to_update and lights_update_up_to_date form the pair of update states
            // shown for a light.
            lights_update_to_update = "过期的";
            lights_update_up_to_date = "最新的";
            lights_update_uploading = "上传更新";
            lights_updating_lights_failed = "灯光无法到达。";
            // Short single keys for the menu and the not-connected dialog, grouped by their own
            // prefixes.
            menu_manuals = "说明书";
            not_connected_dialog_desc = "你没有连接到AsteraBox。请连接并重试。";
            not_connected_dialog_title = "未连接";
            // The digits 0000 here are literal text inside the message, not a value the code
            // reads.
            pref_alarm_pin_dialog_desc = "为了使用警报，请先将您的灯设置为与0000不同的无线电密码。稍后将需要密码来禁用警报。没有你的密码，没有人可以关闭警报";
            pref_alarm_pin_dialog_title = "设置无线电密码";
            program_scene_edit = "编辑";
            // program_tile_* holds the names of the built-in program tiles. Several keys share a
            // value, for example the two strobe flash keys and the two white flash keys.
            program_tile_2_2_fast = "2/2快速的";
            program_tile_2_2_time = "2/2 时间";
            program_tile_4_4_fast = "4/4 快速的";
            program_tile_4_4_time = "4/4 时间";
            program_tile_blackbeat = "黑客";
            program_tile_blackout = "断电";
            program_tile_blue_flash = "蓝色闪光";
            program_tile_blue_pulse = "蓝色脉冲";
            program_tile_break = "打破";
            program_tile_break_red_blue = "打破红色/蓝色";
            program_tile_colored_flash = "彩色闪光";
            program_tile_colored_strobe = "彩色的闪光灯";
            program_tile_colorful = "多彩的";
            program_tile_fade_white_flash = "白色闪光";
            program_tile_fast_strobe = "快速闸门";
            program_tile_fire = "火";
            program_tile_garden = "花园";
            program_tile_hold_to_flash = "保持闪光";
            program_tile_ice = "冰";
            program_tile_just_red = "正红色";
            program_tile_latched = "锁定的";
            program_tile_layers_fireworks = "烟火";
            program_tile_layers_fluorescent_tube = "日光灯";
            program_tile_layers_gradient = "梯形模式";
            program_tile_layers_kit = "工具箱";
            program_tile_layers_multi_layers = "多层式";
            program_tile_layers_paparezzi = "拍照模式";
            program_tile_layers_police = "警察";
            program_tile_layers_police_eu = "欧洲警察";
            program_tile_layers_process = "过程";
            program_tile_layers_process_red_lights = "过程红灯";
            program_tile_layers_process_with_static = "过程与静态";
            program_tile_layers_television = "电视机";
            program_tile_pulse = "节拍跳动";
            program_tile_rainbow = "彩虹";
            program_tile_screaming_slow = "尖叫缓慢";
            program_tile_slow_movements = "缓慢移动";
            program_tile_slow_strobe = "缓慢的闪光灯";
            program_tile_spiral_white_flash = "白色闪光";
            program_tile_strobe_flash = "频闪器闪光";
            program_tile_strobeflash = "频闪器闪光";
            program_tile_swipe_to_change_speed = "滑动来调整速度";
            program_tile_swipe_to_latch = "向上滑动门闩";
            program_tile_tapsync = "同步Tap";
            program_tile_techno = "数码";
            program_tile_universal_party = "通用方";
            program_tile_universal_slow = "普遍缓慢";
            program_tile_wedding = "结合";
            // Each programs_add_* and programs_*_description pair gives a button label and its
            // explanation for adding a tile or function.
            programs_add_captured = "获取当前的效果";
            programs_add_captured_description = "这将复制所有目标灯光的当前效果，并将其保存为一个新的程序展开图。";
            programs_add_function = "增加一个功能";
            programs_add_new_description = "这将创建一个具有静态红色效果的新程序展开图。要更改/个性化程序，只需选择它并进入编辑器。";
            programs_add_program = "增加一个程序";
            programs_blackout = "断电";
            programs_blackout_description = "添加一个断电功能可以让你快速切换中断模式开启和关闭。";
            programs_new_program = "新程序";
            programs_select_position_desc = "选择一个新的程序位置";
            programs_static_red_program = "静态红色程序";
            programs_strobe_flash = "频闪器闪光";
            programs_strobe_flash_description = "添加频闪灯闪光功能块将使您能够快速覆盖任何运行效果与频闪灯。你可以通过滑动来调整速度。";
            programs_tap_sync = "同步轻打";
            programs_tap_sync_description = "添加Tap同步功能块将使您能够有效地管理所有启用bpm的程序的每分钟拍节数。";
            // reset_lights_* holds the texts for the reset and unpair flow.
            // reset_lights_instruction uses verbatim blank lines to set the hint apart from the
            // instruction.
            reset_lights_button = "重置灯";
            reset_lights_crmx_unpair = "未配对的CRMX";
            reset_lights_desc = "建议在事件之间重置灯光。无线电密码保持不变。";
            reset_lights_headline = "重置/未配对灯";
            reset_lights_instruction = @"所有的灯都应该开始闪烁了。按下那些你想要重置的开关(或输入)按钮。

暗示：
相反，你也可以使用红外遥控的ON按钮。";
            reset_lights_reset_settings = "重置设置";
            // Each rf_region_option_* is a verbatim string: the region on the first line, the
            // frequency band on the second. The line break again depends on the source file's line
            // endings.
            rf_region_option_eu = @"欧洲：
865-870兆赫兹";
            rf_region_option_is = @"以色列：
915兆赫兹";
            rf_region_option_jp = @"日本：
920兆赫兹";
            // This option carries an extra parenthetical note inside the region line. It still has
            // the same two-line shape as the other options.
            rf_region_option_ko = @"韩国：(目前中国客户请选取韩国）
920兆赫兹";
            rf_region_option_ru = @"俄罗斯：
868.8兆赫兹 - 869.2兆赫兹";
            rf_region_option_si = @"新加坡：
868兆赫兹-869兆赫兹/920兆赫兹-925兆赫兹";
            rf_region_option_us = @"美国，澳大利亚
915兆赫兹-924兆赫兹";
            rf_region_popup_title = "射频地区";
            rf_region_russian_box_warning = "这个AsteraBox只能在俄罗斯使用.";
            rf_region_title = "设置你的位置";
            rf_region_warning1 = "不正确的设置可能违反你们国家的射频规定。使用风险自负。";
            rf_region_warning2 = "如果您不确定，请单击“取消”并请求Astera的帮助。";
            // scenes_* holds the texts for creating and editing scenes.
            // scenes_page_edit_description uses \n\n for its paragraph break.
            scenes_add_scene = "添加一个场景";
            scenes_edit_scene = "编辑场景:";
            scenes_new_scene_name = "新建场景";
            scenes_page_create_description = "通过点击左边的图标，选择要添加到新场景中的目标。亮度等级也可以节省，轻拍太阳。";
            scenes_page_create_not_possible = "为了创建一个场景，请先创建一个集合";
            scenes_page_create_title = "创建新的场景";
            scenes_page_edit_description = "通过按左边的图标来选择或取消选择场景中的目标。亮度的选择也可以通过敲打太阳来改变。\n\n通过返回而不点击右上角的复选标记来放弃更改。";
            scenes_page_edit_title = "编辑场景";
            scenes_program_linked = "连接起来";
            scenes_program_modified = "修改的";
            // The longest verbatim text, with four paragraphs separated by blank lines. The
            // "5h/8h/12h" values and the semicolon in it are literal wording.
            seamless_dialog_description = @"使用无缝运行时，可以在一小时的时间间隔内将灯光的最小运行时间更改到5h/8h/12h设置之外。

注意：
只有具有5.2.0固件或更高版本的x系列灯具支持此功能。

所有其他灯将自动设置为最合适的5h; 8h，或12h运行时。使用前请确保灯已充好电。如果没有完全充电，灯光可能不会存档所选择的运行时间。运行时间从第一次充电开始计算。";
            seamless_dialog_title = "无缝运行时";
            // sidebar_* holds side menu entries together with their dialog titles and
            // descriptions, often as _title and _description or _message pairs.
            sidebar_about = "关于";
            sidebar_actions_for_all_lights = "所有灯光动作";
            sidebar_advanced_actions = "预先的动作";
            sidebar_allow_seamless_runtime = "允许无缝运行时间";
            // A single long paragraph without line breaks, so any wrapping is left to the control
            // that displays it.
            sidebar_antenna_test_description = "你现在正在发送天线测试序列，所有在范围内的灯应该每秒改变一次颜色。慢慢远离灯光，观察它们在什么距离停止变色。如果低于5米，天线可能是坏的，你应该联系你的Astera经销商或Astera服务中心。";
            sidebar_antenna_test_title = "天线测试";
            sidebar_app_settings = "应用程序";
            sidebar_asterabox_disconnect = "Asterabox断开";
            sidebar_backup_and_restore = "备份与还原";
            sidebar_box_battery_unknown = "未知的";
            sidebar_box_charging = "充电中";
            sidebar_connect = "连接";
            sidebar_connecting = "连接中";
            sidebar_disable_auto_bpm = "禁用自动BPM。";
            sidebar_dmx_configuration = "电脑配置";
            sidebar_dmx_configurator = "DMX配置";
            sidebar_enter_standby = "进入待机";
            sidebar_enter_standby_title = "进入待机";
            sidebar_expert_mode = "专业模式";
            sidebar_factory_reset = "JaldaLin恢复出厂设置";
            sidebar_factory_reset_description = "按下OK键将使JaldaLin恢复到原来的出厂设置。您确定要继续吗?";
            sidebar_factory_reset_title = "注意！";
            sidebar_keep_screen_on = "保持屏幕亮着";
            sidebar_leave_standby = "离开待机";
            sidebar_lights_background_update = "灯光背景更新";
            // Verbatim: the pairing instructions, a blank line, then the alternative of setting
            // the radio ID in the light's menu.
            sidebar_lights_pair_message = @"在配对灯之前，请确保您希望配对的灯处于蓝色模式。要开始蓝色模式，请按住3秒选择的灯的“开/关”按扭(他们将开始闪烁蓝色)，然后按下确定。

或者，你也可以直接在灯的菜单中设置无线电识别码。";
            sidebar_lights_pair_title = "搭配灯光";
            sidebar_manual_for_dmx = "常用颜色V3的DMX值";
            // Two lines and no blank line, so the explanation and the first instruction sit
            // directly on top of each other.
            sidebar_master_reset_lights_message = @"主复位使您能够快速复位几个灯，即使他们的无线电密码是未知的。
首先，输入要重置的灯的主要密码。";
            // Verbatim with three blank lines, which split it into instruction, result, heading
            // and note.
            sidebar_master_reset_lights_progress_message = @"所有匹配识别码的灯现在开始闪烁。按你希望重置的灯的开/关(或进入)按钮。

灯光将闪烁明亮的白色表示重置。

注意：
你也可以使用红外遥控器上的ON按钮。";
            sidebar_master_reset_lights_title = "主复位灯";
            sidebar_minimum_runtime = "最低运行时间";
            sidebar_pair_with_lights = "搭配灯光";
            sidebar_radio_pin = "射频PIN";
            sidebar_radio_pin_description = "为了确保你的照明设置免于干扰，设置一个独特的4位数字无线电密码，以保护其他用户在接近使用类似的控制器。灯和控制器的无线电密码必须相同。";
            sidebar_refresh_connection = "刷新连接";
            // Three lines without blank lines, each a separate statement of the warning.
            sidebar_refresh_connection_message = @"只有当您的AsteraBox连接出现问题，或者您想要切换到另一个AsteraBox时，才运行这个命令。
您当前的AsteraBox将断开连接。
请打开你的AsteraBox。";
            sidebar_reset_lights_unpair_crmx = "重置灯光/解除配对CRMX";
            sidebar_runtime_desc = "当使用电池时，每盏灯都会调整其输出以达到最小运行时间。";
            sidebar_scene_deletes_target_selection = "场景删除目标选择";
            sidebar_searching_boxes = "搜索所有在射程内的AsteraBox设备…";
            sidebar_send_to_all_lights = "发送到所有灯光";
            sidebar_show_quickstart = "显示快速入门";
            sidebar_standby_at = "在";
            sidebar_standby_desc = "为了延长电池运行时间，你可以把你的灯设置为待机，直到事件开始。您的AsteraBox可以在预定时间再次打开它们，甚至在事件发生后自动关闭它们。但是记住，在你最终再次包装它们之前，先从根本上中断电源。";
            sidebar_standby_description = "为了保持电池寿命，你可以安排你的灯在规定的时间离开或进入待机状态。你可以安全地拿走你的安卓设备，但要把AsteraBox放在靠近灯的地方，并让它开着。";
            sidebar_standby_disabled = "禁用的";
            sidebar_standby_now = "现在";
            sidebar_standby_title_off = "进入待机后";
            sidebar_standby_title_on = "离开待机后";
            sidebar_stop_alarm = "停止报警";
            sidebar_talkback_message_disable = "这可能需要一分钟，直到你的灯光再次可控。";
            // \n\n separates the firmware requirement from the note about waiting.
            // sidebar_talkback_message_disable repeats that second sentence on its own.
            sidebar_talkback_message_enable = "只有当你的灯的固件至少是5.5，你才能使用对讲电话。如有必要，请在打开对讲电话之前更新您的灯。\n\n这可能需要一分钟，直到你的灯光再次可控。";
            sidebar_talkback_plus = "对讲电话";
            sidebar_talkback_title_disable = "关闭对讲";
            sidebar_talkback_title_enable = "打开对讲";
            sidebar_tap_to_connect = "点击连接";
            sidebar_tap_to_pair = "点击后可与之配对";
            sidebar_theft_alarm_off = "防盗报警关";
            sidebar_theft_alarm_on = "防盗报警开";
            sidebar_update_lights = "更新灯光";
            // target_* and targets_* hold texts for choosing and building sets of lights: flow,
            // sync and solo sets.
            target_all_lights = "所有的灯光";
            target_light_count_in_position = "灯的位置";
            target_too_old_description = "那些Asteraboxes太旧了。你真的想要连接他们吗？";
            targets_add_new_target = "增加新的目标";
            targets_add_set_show_legacy_features = "显示遗留功能";
            targets_advanced = "高级选项";
            targets_all_lights_desc = "使用这个目标，你总是控制范围内的所有灯光。";
            // This text has the same hint structure as targets_create_sync_description below, but
            // uses \n escapes in a regular literal instead of verbatim line breaks. Only the
            // verbatim form picks up the source file's line endings.
            targets_create_flow_description = "所有在范围内的灯将开始闪烁。按下那些你想要添加到这个流集上的开/关(或输入)按钮。可以为每个位置分配多个灯。在按下Next之前，简单地按下你希望分配到那个位置的灯的数量。\n暗示:\n相反，你也可以使用红外遥控的ON按钮。";
            targets_create_flow_description_size = "一个流动设置最多有32个位置。你可以给每个位置分配灯光。首先，使用下面的-1和+1按钮选择位置的号码，然后按确认键继续。一旦你确认了位置的号码，在下一页一次也不能更改。";
            targets_create_sync_description = @"所有在范围内的灯将开始闪烁。按下那些你想要添加到同步设置上的开/关(或输入)按钮。

暗示：
相反，你也可以使用红外遥控的ON按钮。";
            targets_deleted = "删除";
            // The assignment spans two source lines, but the string is a single line.
            // targets_desc_talkback_on holds the identical text.
            targets_desc_talkback_off =
                "在这个页面上，您可以创建设置。设置是可以选择的灯光目标和发送程序到。有两种设置";
            targets_desc_talkback_on =
                "在这个页面上，您可以创建设置。设置是可以选择的灯光目标和发送程序到。有两种设置";
            targets_edit_add_lights_from_list = "要添加灯光，请按开/关(或输入)按钮。";
            // The three targets_edit_flow_* warnings describe how lights are assigned to sets.
            // Their limits are written into the text, not computed.
            targets_edit_flow_light_get_overwritten = "灯光已经被分配到四个装置。另外一个设置的分配被覆盖了。";
            targets_edit_flow_max_4_sets = "每盏灯一次只能分配到四个装置。";
            targets_edit_flow_primary_set_already_assigned = "灯光已经被分配到一个设置。灯光的亮度只能被最后一个分配的设置控制。";
            targets_edit_flow_set_add_lights = "请选择你想要添加的灯光，然后按OK。";
            targets_edit_flow_set_add_lights_headline = "增加灯光";
            targets_edit_flow_set_add_positions = "你想要向这个流量设定增加多少个位置？";
            targets_edit_flow_set_add_positions_headline = "增加位置";
            targets_edit_flow_set_auto_finished_headline = "设置创建";
            // Verbatim: a success line, a blank line, then the question about a test pattern.
            targets_edit_flow_set_auto_finished_msg = @"流量装置已成功创建。

您想要播放一个测试模式来检查您的新设置吗?";
            targets_edit_flow_set_note = @"注意：
一个流量装置最多可以有128个位置。
您可以为每个位置添加一个或多个灯光。";
            targets_edit_flow_set_option1 = "首先设置位置计数，然后添加灯光。";
            targets_edit_flow_set_option2 = "从列表中选择灯光，并让JaldaLin自动调整位置计数。";
            targets_edit_flow_warning_headline = "警告";
            targets_edit_option_remove_light = "移除灯光";
            targets_edit_sync_set_headline = "灯光在这个同步设置中";
            // Each set type has a name, a description and for some types a short name:
            // targets_name_*, targets_desc_* and targets_name_*_short.
            targets_name_flow_set = "流动设置";
            targets_desc_flow_set = "通过几个灯来延伸效果。这些灯共同打造了一个很大的具有多个像素的虚拟之光。";
            targets_name_flow_set_short = "流动";
            targets_lights = "灯";
            targets_of = "关于";
            targets_positions = "总位置";
            targets_program_edit_with_several_sets_selected_desc = "选择几个集合。当前效果将被复制到所有这些文件中。";
            targets_restore = "恢复";
            targets_restore_lights_not_found_desc = "没有发现光。还原是不可能的。创建与光?";
            targets_select_position_desc = "选择一个新的目标位置";
            targets_sets = "设置";
            targets_name_solo_set = "单个灯";
            targets_desc_solo_set = "为每盏灯添加一个同步设置，这样就可以单独控制它了。";
            targets_name_sync_set = "同步设置";
            targets_desc_sync_set = "为了同步多个灯光的效果。灯光显示您所选择的效果的相同阶段。";
            targets_name_sync_set_short = "同步";
            targets_name_tapping = "利用控制";
            targets_desc_tapping = "快速调整单个灯的先进的目标工具";
            // theft_alarm_* holds the labels for the alarm settings screen.
            // theft_alarm_permanent_after2mins carries its duration as literal text.
            theft_alarm_blink = "短的闪光指示报警已激活";
            theft_alarm_permanent = "永久报警";
            theft_alarm_permanent_after2mins = "2分钟后";
            theft_alarm_permanent_never = "从不";
            theft_alarm_positive = "激活的";
            theft_alarm_sensitivity = "灵敏度";
            theft_alarm_siren = "警笛";
            theft_alarm_siren_delayed = "延迟的";
            // The last assignment; the constructor ends here, and no member keeps a placeholder
            // value set by this class.
            theft_alarm_title = "防盗报警";
        }
    }
}
