/*
 * Fixed binary packet layouts whose attributes take effect when marshalling between raw bytes and
 * structs. Pack = 1 removes all padding, so each field starts right after the previous one, and
 * ByValArray makes the arrays inline with fixed lengths. Traced from the fields, the sizes are 47
 * bytes for ack_001, ack_002 and ack_017, 45 for ack_003 and ack_004, 41 for ack_013, 27 for
 * ack_015, 24 for ack_014 and 18 for ack_200. Every struct starts with a type byte at offset 0,
 * and multi-byte fields are read in the host's byte order.
 */
using System.Runtime.InteropServices;

namespace JaldaLin
{
    /// <summary>
    /// Offsets: flags 1-4, serial_number 8-11, firmware_version 13-15, set_address 19-22,
    /// hour_counter 29-30, cpu_sn 31-46, for 47 bytes in total.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ack_001_general_info_t
    {
        public byte type;
        public uint flags;

        public byte runtime_h;
        public byte crmx_signal_level;
        public byte prod_id;
        public uint serial_number;
        public byte hw_rev;

        /// <summary>
        /// When writing, an embedded array whose length differs from SizeConst makes marshalling
        /// throw.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] firmware_version;

        public byte battery_percent;
        public byte rf_rssi;
        public byte current_input_source;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] set_address;

        public byte dmx_address;
        public byte dmx_pixels;
        public byte dmx_table;
        public byte dmx_strobe;
        public byte dmx_fail;
        public byte ac_fail;
        public ushort hour_counter;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] cpu_sn;
    }

    /// <summary>
    /// name fills bytes 1-45 and flags sits at 46.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ack_002_light_name_t
    {
        public byte type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 45)]
        public byte[] name;

        public byte flags;
    }

    /// <summary>
    /// Offsets: the seven shorts occupy 1-14, cell_voltages 15-38, cell_count 39, charger_state 42,
    /// battery_temperature_q7 43-44.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ack_003_battery_info_t
    {
        public byte type;
        /// <summary>
        /// These are signed shorts, so raw values above 32767 read as negative.
        /// </summary>
        public short design_capacity_mWh_by_32;
        public short measured_capacity_mWh_by_32;
        public short fuel_mWh_by_32;
        public short battery_current_mA;
        public short battery_voltage_mV;
        public short dcin_voltage_mV;
        public short charger_blocked_for;

        /// <summary>
        /// Always twelve shorts (24 bytes), whatever cell_count holds.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public short[] cell_voltages;

        public byte cell_count;
        public byte chemistry;
        public byte charger_last_error;
        public byte charger_state;
        public short battery_temperature_q7;
    }

    /// <summary>
    /// battery_name fills bytes 1-44.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ack_004_battery_name_t
    {
        public byte type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 44)]
        public byte[] battery_name;
    }

    /// <summary>
    /// Explicit offsets give the same tight layout as Pack = 1, and Size = 10 fixes the stride used
    /// when four sets sit in ack_013.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 10)]
    public struct sets_protocol_t
    {
        [FieldOffset(0)]
        public uint size;
        [FieldOffset(4)]
        public uint pos;
        [FieldOffset(8)]
        public byte num;
        [FieldOffset(9)]
        public byte flags;
    };

    /// <summary>
    /// Set i starts at 1 + 10 * i, so set 3 occupies bytes 31-40.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ack_013_set_info_t
    {
        public byte type;

        /// <summary>
        /// Each element is a 10-byte sets_protocol_t, so the four take 40 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public sets_protocol_t[] sets;
    }

    /// <summary>
    /// Offsets: temperatures 1-4, rf_deviation 5, rf_rssi 6-7, pwm_freq 8-11, pwm_fps 12-15,
    /// battery_cycles 16-17, flags 20-23.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ack_014_more_info_t
    {
        public byte type;
        public short LED_temperature_q7;
        public short mainboard_temperature_q7;
        public byte rf_deviation;
        /// <summary>
        /// Here rf_rssi is a short, whereas in ack_001 it is a single byte.
        /// </summary>
        public short rf_rssi;
        public int pwm_freq;
        public int pwm_fps;
        public ushort battery_cycles;
        public byte battery_quality;
        public byte dimmer_curve;
        public uint flags;
    }

    /// <summary>
    /// The 22 skip bytes push tapping_token to offset 23-26.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ack_015_tapping_info_t
    {
        public byte type;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public byte[] skip;
        public uint tapping_token;
    }

    /// <summary>
    /// Same 47-byte shape as ack_002, with reserved at 46 in place of flags.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ack_017_locked_light_name_t
    {
        public byte type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 45)]
        public byte[] name;
        public byte reserved;
    }

    /// <summary>
    /// command is at 1, and result holds four uints at 2-17.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ack_200_cmd_result_t
    {
        public byte type;
        public byte command;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] result;
    }

    /// <summary>
    /// Members are numbered implicitly from 0, so BLE_BIN_TYPE_ARRAY is 1 and BLE_BIN_TYPE_U64 is
    /// 8; inserting a member would renumber every later one.
    /// </summary>
    public enum ble_bin_parameter_type_t
    { /** No Parameter */
        BLE_BIN_TYPE_NO_PARAMETER = 0,
        /** Transfer variable size byte array. Need to use Length Supplemented Variable */
        BLE_BIN_TYPE_ARRAY,
        /** Parameter type unsigned 8 bit */
        BLE_BIN_TYPE_U8,
        /** Parameter type  signed 8 bit */
        BLE_BIN_TYPE_S8,
        /** Parameter type unsigned 16 bit */
        BLE_BIN_TYPE_U16,
        /** Parameter type signed 16 bit */
        BLE_BIN_TYPE_S16,
        /** Parameter type unsigned 32 bit */
        BLE_BIN_TYPE_U32,
        /** Parameter type signed 32 bit */
        BLE_BIN_TYPE_S32,
        /** Parameter type unsigned 64 bit */
        BLE_BIN_TYPE_U64
    }
}
