/*
 * Holds the integer codes for commands and settings sent to the box, grouped in numeric bands:
 * single settings from 0 to 130, then blocks in the 500s, 600s, 700s, 800s, 1000s, 2000s, 3000s,
 * 4000s, 5000s, 7000s and from 10000 up. Because they are const, their values are copied into
 * calling code at compile time, so changing one means rebuilding every assembly that uses it.
 * Several names share one value.
 */
namespace JaldaLin
{
    /// <summary>
    /// Constants defining command parameters used with the box system.
    /// </summary>
    public static class BoxCommandParam
    {
        public const int BINMODE = 0;

        public const int DMX_ADDRESS = 1;

        public const int SPEED = 4;

        public const int BRIGHTNESS = 5;

        public const int EFFECT = 6;

        public const int MASTER_BRIGHTNESS = 7;

        public const int FADE = 8;

        /// <summary>
        /// Colors 1 to 4 take three consecutive codes each, red then green then blue, so the red
        /// code of color n is 12 + 3 × (n − 1). Color 3 gives red 18, green 19 and blue 20.
        /// </summary>
        public const int RED_COLOR_1 = 12;

        public const int GREEN_COLOR_1 = 13;

        public const int BLUE_COLOR_1 = 14;

        public const int RED_COLOR_2 = 15;

        public const int GREEN_COLOR_2 = 16;

        public const int BLUE_COLOR_2 = 17;

        public const int RED_COLOR_3 = 18;

        public const int GREEN_COLOR_3 = 19;

        public const int BLUE_COLOR_3 = 20;

        public const int RED_COLOR_4 = 21;

        public const int GREEN_COLOR_4 = 22;

        public const int BLUE_COLOR_4 = 23;

        public const int DIMMER_CURVE = 24;

        /// <summary>
        /// White codes run from 25 to 28 for colors 1 to 4, but 26 is also the turn-by-180 code, so
        /// the number alone cannot tell those two uses apart.
        /// </summary>
        public const int WHITE_COLOR_1 = 25;

        public const int TURN_BY_180_OR_LEGACY_WHITE_COLOR_2 = 26;

        public const int WHITE_COLOR_3 = 27;

        public const int WHITE_COLOR_4 = 28;

        public const int GROUP_ADDRESS = 31;

        public const int STROBE = 32;

        public const int RANDOM_CHASER_CONFIG = 36;

        public const int BLACKOUT = 38;

        public const int DMX_INPUT_SELECT = 39;

        public const int DMX_TABLE = 40;

        public const int DMX_PIXELS = 41;

        public const int DMX_STROBE = 42;

        public const int AUX = 43;

        public const int AC_FAILURE = 45;

        public const int DMX_FAILURE = 46;

        public const int DIRECTION = 51;

        public const int POWER_SCHEME = 55;

        public const int BLOWER_SPEED = 56;

        public const int SET_POSITION = 57;

        public const int SET_SIZE = 58;

        public const int SET_ADDRESS = 59;

        public const int RANDOM_CHASER_SPEED = 60;

        public const int RADIOPIN = 63;

        public const int RANDOM_CHASER_FADE = 64;

        /// <summary>
        /// The target-by codes are not consecutive: type 84, serial 86, set 88 and group 99.
        /// </summary>
        public const int TARGET_BY_TYPE = 84;

        public const int TARGET_BY_SN = 86;

        public const int TARGET_BY_SET = 88;

        public const int TARGET_BY_GROUP = 99;

        public const int BOX_INFO = 127;

        public const int BLUE_OFF = 130;

        /// <summary>
        /// No constant sits between 130 and 500, so codes from here on are apart from the
        /// per-setting range above.
        /// </summary>
        public const int DISCOVERY = 500;

        public const int GET_ACKS = 501;

        public const int TARGET_UUID = 505;

        public const int RESET_FLAGS = 506;

        public const int TARGET_UUID_SPECIAL = 507;

        public const int CHANGE_LIGHT_NAME = 600;

        public const int SETUP_SETS = 601;

        public const int IDENTIFY = 602;

        public const int REQUEST_ACK = 603;

        public const int TAPPING_INFO = 604;

        public const int ADJUST_SET_SIZE = 605;

        public const int REQUEST_ACK_BACKGROUND = 606;

        public const int DELETE_SET = 607;

        public const int ADD_TO_SET = 608;

        public const int IDENTIFY_SET = 609;

        public const int OWNER_RESET = 610;

        public const int OWNER_CHANGE_PIN = 611;

        public const int TARGET_BY_TAPPING_WITH_INFO = 612;

        public const int FILETRANSFER_START_613 = 613;

        public const int FILETRANSFER_CHUNK_614 = 614;

        /// <summary>
        /// The eight multi-set target codes are consecutive, so target n is 619 + n;
        /// MULTI_SET_TARGET_5 is 624.
        /// </summary>
        public const int MULTI_SET_TARGET_1 = 620;

        public const int MULTI_SET_TARGET_2 = 621;

        public const int MULTI_SET_TARGET_3 = 622;

        public const int MULTI_SET_TARGET_4 = 623;

        public const int MULTI_SET_TARGET_5 = 624;

        public const int MULTI_SET_TARGET_6 = 625;

        public const int MULTI_SET_TARGET_7 = 626;

        public const int MULTI_SET_TARGET_8 = 627;

        public const int CHECKSUM_LAYER = 693;

        public const int EDIT_LAYER = 694;

        public const int LAYER_EFFECT = 695;

        /// <summary>
        /// Layer broadcast codes run from 696 to 699 in start, status, data, stop order, and the
        /// plain broadcast block repeats that order at 700 to 703.
        /// </summary>
        public const int BROADCAST_LAYERS_START = 696;

        public const int BROADCAST_LAYERS_STATUS = 697;

        /// <summary>
        /// Each reply constant here equals its request constant (697, 698, 701, 702). A switch
        /// therefore cannot list both as case labels, and a code received cannot be told from its
        /// request by value alone.
        /// </summary>
        public const int BROADCAST_LAYERS_STATUS_REPLY = 697;

        public const int BROADCAST_LAYERS_DATA = 698;

        public const int BROADCAST_LAYERS_DATA_REPLY = 698;

        public const int BROADCAST_LAYERS_STOP = 699;

        public const int BROADCAST_START = 700;

        public const int BROADCAST_STATUS = 701;

        public const int BROADCAST_STATUS_REPLY = 701;

        public const int BROADCAST_DATA = 702;

        public const int BROADCAST_DATA_REPLY = 702;

        public const int BROADCAST_STOP = 703;

        public const int POWER_COMMAND = 705;

        public const int MACRO_W_CHASER = 801;

        public const int MACRO_WO_CHASER = 802;

        public const int SPEED_16BIT = 805;

        public const int RESET_LIGHTS = 810;

        public const int CRMX_UNPAIR = 811;

        public const int RESET_BLUETOOTH = 813;

        /// <summary>
        /// RFLINK, FWVERSION and BATTERY_INFO step by two: 1000, 1002, 1004.
        /// </summary>
        public const int RFLINK = 1000;

        public const int FWVERSION = 1002;

        public const int BATTERY_INFO = 1004;

        public const int REBOOT = 1100;

        public const int STOP_TRANSMITTER = 2000;

        public const int TARGET_LAMPS_BY = 2001;

        public const int PAIR_WITH_LAMPS = 2002;

        public const int RC_HIGH_SPEED = 2003;

        public const int SLIENT_MODE = 2004;

        public const int FHSS_TALKBACKPLUS = 2006;

        public const int SET_TARGET_INDEX = 2011;

        public const int SET_INDEX_ACTIVE = 2012;

        public const int LOCAL_LOG_LEVEL = 2015;

        public const int RF_POWER = 2030;

        public const int RF_REGION = 2031;

        public const int BRAND = 2036;

        public const int UTC_SET_TIME = 2037;

        public const int LED_PWM_FREQ = 2060;

        public const int LED_RUNTIME = 2061;

        public const int LED_TRUECOLOR_GAIN = 2062;

        public const int LED_PWM_FPS = 2063;

        public const int LED_PWM_OVERDRIVE = 2069;

        public const int FIRMWARE_UPDATE = 3000;

        public const int FIRMWARE_UPDATE_STATUS = 3001;

        public const int SERVICE_MEM_WRITE = 4001;

        public const int SERVICE_FORMAT = 4004;

        public const int SERVICE_SET_FILENAME = 4005;

        public const int SERVICE_FILESIZE = 4006;

        public const int SERVICE_WRITE_FILE = 4007;

        /// <summary>
        /// SERVICE_WRITE_FILE_STATUS shares 4007 with SERVICE_WRITE_FILE, and the CRC pair shares
        /// 4009, the same request-and-reply sharing as the broadcast codes; nothing uses 4008.
        /// </summary>
        public const int SERVICE_WRITE_FILE_STATUS = 4007;

        public const int SERVICE_WRITE_FILE_CRC = 4009;

        public const int SERVICE_WRITE_FILE_CRC_STATUS = 4009;

        public const int ALARM_ARM = 5000;

        public const int ALARM_EVENTS = 5001;

        public const int ALARM_SILENT = 5002;

        public const int ALARM_THRESHOLD = 5003;

        public const int UTC_ALARM_SET = 5010;

        public const int UTC_ALARM_GET = 5011;

        public const int UTC_ALARM_TRANSMIT = 5012;

        public const int BEAT_TELL_BPM = 7004;

        public const int BEAT_BPM_RANGE = 7006;

        public const int BEAT_AUTO_SEND = 7007;

        /// <summary>
        /// The S_ codes and the ones after them start at 10000, above every other band. DUMMY at
        /// 10004 keeps the run consecutive from S_BLACKOUT up to 10006.
        /// </summary>
        public const int S_MASTER_BRIGHTNESS = 10000;

        public const int S_PROGRAM_BRIGHTNESS = 10001;

        public const int S_CROSSFADE = 10002;

        public const int S_BLACKOUT = 10003;

        public const int DUMMY = 10004;

        public const int FLOW_SET_CURRENT_LIGHTS_FOUND_PAGE = 10005;

        public const int REQUEST_FLOW_SET_LIGHTS_INFO = 10006;
    }
}
