// Stand-in for one wireless light behind a simulated bridge: it keeps the parameters sent to it and answers with
// ack records (general info 01, name 02, set info 0D, more info 0E, any other type as its bare type byte).
//
// Ack record (65 bytes, little-endian), as s501 hex and inside the s525 block:
//   [0..3] light uuid  [4..7] timestamp (ms since bridge start + 2; 0 = no ack, 1 = more acks follow)
//   [8] rssi (signed, 127 = invalid)  [9] flags (bit0 = special: a special light, or the answer to a light named by s507)  [10..64] payload, payload[0] = ack type;
//   the payload is the packed ack_0xx struct of BleDataModel.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SimDevice
{
    public class SimLight
    {
        public const int RecordSize = 65;
        public const int PayloadOffset = 10;

        public SimLight(uint uuid, int prodId, int hwRev, string name)
        {
            Uuid = uuid;
            ProdId = prodId;
            HwRev = hwRev;
            Name = name;
        }

        public uint Uuid { get; }
        public int ProdId { get; }
        public int HwRev { get; }
        public string Name { get; set; }
        public byte[] Firmware { get; set; } = { 5, 15, 42 };
        public int BatteryPercent { get; set; } = 87;
        public sbyte Rssi { get; set; } = -58;
        public bool Special { get; set; }
        public byte[] SetAddress { get; } = { 1, 0, 0, 0 };
        public ushort HourCounter { get; set; } = 12;

        // In its loader (the legacy update's magic packet s3000=MAGIC<prod><hw>): the image received so far; null when running.
        public List<byte> Loader { get; set; }

        // Parameters last sent to this light (brightness 5, effect 6, master 7, ...), value as sent.
        public Dictionary<int, string> Params { get; } = new Dictionary<int, string>();

        // Linked to a CRMX transmitter: by the bridge's TX linking (1504 = 1) or by a link key (1510).
        public bool CrmxLinked => Params.TryGetValue(1504, out var link) ? link == "1" : Params.ContainsKey(1510);

        public bool InSet(int set)
        {
            return Array.IndexOf(SetAddress, (byte)set) >= 0;
        }

        public byte[] BuildRecord(byte ackType, uint timestamp, bool special = false)
        {
            var record = new byte[RecordSize];
            BitConverter.TryWriteBytes(new Span<byte>(record, 0, 4), Uuid);
            BitConverter.TryWriteBytes(new Span<byte>(record, 4, 4), timestamp);
            record[8] = (byte)Rssi;
            record[9] = (byte)(Special || special ? 1 : 0);
            var payload = BuildPayload(ackType);
            Array.Copy(payload, 0, record, PayloadOffset, Math.Min(payload.Length, RecordSize - PayloadOffset));
            return record;
        }

        private byte[] BuildPayload(byte ackType)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(ackType);
            switch (ackType)
            {
                case 0x01: // ack_001_general_info_t
                    w.Write(0u);                         // flags
                    w.Write((byte)0);                    // runtime_h
                    w.Write((byte)(CrmxLinked ? 100 : 0)); // crmx_signal_level
                    w.Write((byte)ProdId);
                    w.Write(Uuid);                       // serial_number
                    w.Write((byte)HwRev);
                    w.Write(Firmware, 0, 3);
                    w.Write((byte)BatteryPercent);
                    w.Write((byte)Rssi);
                    w.Write((byte)0);                    // current_input_source
                    w.Write(SetAddress, 0, 4);
                    w.Write(new byte[6]);                // dmx address/pixels/table/strobe/fail, ac_fail
                    w.Write(HourCounter);
                    w.Write(Uuid);                       // cpu_sn[0..3]
                    w.Write(0u);
                    w.Write(0u);
                    w.Write(0u);
                    break;
                case 0x02: // ack_002_light_name_t
                    var name = new byte[45];
                    var bytes = Encoding.Latin1.GetBytes(Name ?? "");
                    Array.Copy(bytes, name, Math.Min(bytes.Length, 44));
                    w.Write(name);
                    w.Write((byte)0);
                    break;
                case 0x0D: // ack_013_set_info_t: 4 x {size, pos, num, flags}
                    foreach (var set in SetAddress)
                    {
                        w.Write(set != 0 ? 1u : 0u);         // size: the app counts a set only with size > 0
                        w.Write(0u);
                        w.Write(set);
                        w.Write((byte)0);
                    }
                    break;
                case 0x0E: // ack_014_more_info_t
                    w.Write((short)(31 * 128));          // LED temperature q7
                    w.Write((short)(35 * 128));          // mainboard temperature q7
                    w.Write((byte)0);                    // rf_deviation
                    w.Write((short)Rssi);
                    w.Write(1000);                       // pwm_freq
                    w.Write(60);                         // pwm_fps
                    w.Write((ushort)3);                  // battery cycles
                    w.Write((byte)100);                  // battery quality
                    w.Write((byte)0);                    // dimmer curve
                    w.Write(0u);                         // flags
                    break;
            }
            return ms.ToArray();
        }
    }
}
