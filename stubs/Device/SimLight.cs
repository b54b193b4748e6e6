// Stand-in for one wireless light behind a simulated bridge: it keeps the parameters sent to it and answers with
// ack records (general info 01, name 02, set info 0D, more info 0E, any other type as its bare type byte).
//
// Ack record (65 bytes, little-endian), as s501 hex and inside the s525 block:
//   [0..3] light uuid  [4..7] timestamp (ms since bridge start + 2; 0 = no ack, 1 = more acks follow)
//   [8] rssi (signed, 127 = invalid)  [9] flags (bit0 = special: a special light, or the answer to a light named by s507)  [10..64] payload, payload[0] = ack type;
//   the payload is the packed ack_0xx struct of BleDataModel.cs.
// A light keeps a main name (lockable with its master PIN) and may show a fixture number in its place: ack 02 carries
// the shown name with flags bit0 = locked, bit1 = fixture number (the bits of 600); ack 11 carries the main name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        // The layers it keeps, by layer id: 17 parameters (brightness ... colour count at 16) and 8 colours (RGB).
        public OrderedDictionary<int, byte[]> LayerTable { get; } = new OrderedDictionary<int, byte[]>();

        // Its layers as a layers file (the layer broadcast's): per layer the id (big-endian), the 17 parameters and the counted colours.
        public byte[] Layers
        {
            get => LayerTable.SelectMany(l => new[] { (byte)(l.Key >> 8), (byte)l.Key }.Concat(l.Value.Take(17 + l.Value[16] * 3))).ToArray();
            set
            {
                LayerTable.Clear();
                for (var i = 0; i + 19 <= value.Length; i += 19 + value[i + 18] * 3)
                    LayerTable[(value[i] << 8) | value[i + 1]] = value.Skip(i + 2).Take(17 + value[i + 18] * 3).Concat(new byte[41]).Take(41).ToArray();
            }
        }

        // 694 = <layer id x4><parameter x2><value>: a parameter (0-16 one byte, colours 17-24 RRGGBB); parameter FE with
        // <id x4> twice resets (drops) that layer, FF with <id x4> twice copies the first layer to it.
        public void EditLayer(string edit)
        {
            var id = Convert.ToInt32(edit.Substring(0, 4), 16);
            var param = Convert.ToInt32(edit.Substring(4, 2), 16);
            var value = Convert.FromHexString(edit.Substring(6));
            var target = param >= 0xFE ? (value[0] << 8) | value[1] : id;
            if (param == 0xFE)
                LayerTable.Remove(target);
            else if (param == 0xFF && LayerTable.TryGetValue(id, out var from))
                LayerTable[target] = (byte[])from.Clone();
            else if (param < 17 + 8)
            {
                if (!LayerTable.TryGetValue(id, out var layer))
                    LayerTable[id] = layer = new byte[41];
                Array.Copy(value, 0, layer, param < 17 ? param : 17 + (param - 17) * 3, Math.Min(value.Length, param < 17 ? 1 : 3));
            }
        }

        public int BatteryPercent { get; set; } = 87;
        public sbyte Rssi { get; set; } = -58;
        public bool Special { get; set; }
        public byte[] SetAddress { get; } = { 1, 0, 0, 0 };
        public uint[] SetSize { get; } = { 1, 0, 0, 0 }; // lights in the set of each slot, and this light's place (from 1) in it
        public uint[] SetPos { get; } = { 1, 0, 0, 0 };
        public ushort HourCounter { get; set; } = 12;
        public string FixtureNumber { get; set; }
        public bool NameLocked { get; set; }
        public uint MasterPin { get; set; } = 1234;
        public uint CommandResult { get; set; } // of the last command answered by ack 200 (611: 1 = PIN changed)
        public string RadioPin { get; set; } // as moved (2009) or paired (2002); null: never given one
        public uint[] Waiting { get; set; } // the set {address, size, position} it flashes for until its ON/OFF button is pressed (set wizard 57-59)
        public List<(int Key, string Value)> Pending { get; set; } // the command of a tapping target (612, 2001=4) it shows until pressed

        // The user presses the light's ON/OFF (or ENTER) button: a waiting light takes that set in its first slot.
        public bool Press()
        {
            if (Waiting == null)
                return false;
            (SetAddress[0], SetSize[0], SetPos[0], Waiting) = ((byte)Waiting[0], Waiting[1], Waiting[2], null);
            return true;
        }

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

        // 600: a fixture number (flags bit1; empty deletes it), or the main name; a locked name, and locking, need the master PIN.
        public void Rename(string name, uint pin, int flags)
        {
            if ((flags & 2) != 0)
                FixtureNumber = name.Length > 0 ? name : null;
            else if ((!NameLocked && (flags & 1) == 0) || pin == MasterPin)
                (Name, NameLocked) = (name, (flags & 1) != 0);
        }

        public void ChangeMasterPin(uint oldPin, uint newPin)
        {
            CommandResult = oldPin == MasterPin ? 1u : 0u;
            MasterPin = CommandResult == 1 ? newPin : MasterPin;
        }

        // The service log the light hands out as file "log.z": what it is and what it was last sent.
        public byte[] ServiceLog()
        {
            return Encoding.ASCII.GetBytes($"{Name} fw {Firmware[0]}.{Firmware[1]}.{Firmware[2]} hours {HourCounter}\n" + string.Concat(Params.Select(p => $"s{p.Key}={p.Value}\n")));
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
                    var address = int.Parse(Params.GetValueOrDefault(1, "1"));
                    w.Write((uint)((Params.GetValueOrDefault(38) == "1" ? 2 : 0) | 4 | (address & 0x300) >> 5)); // flags: bit0 powered off, bit1 standby (38), bit2 on AC (healthy), bits 3-4 DMX address bits 8-9
                    w.Write((byte)(int.Parse(Params.GetValueOrDefault(2061, "32768")) / 32768)); // runtime_h as sent (2061 = hours x 32768; 1 = max)
                    w.Write((byte)(CrmxLinked ? 100 : 0)); // crmx_signal_level
                    w.Write((byte)ProdId);
                    w.Write(Uuid);                       // serial_number
                    w.Write((byte)HwRev);
                    w.Write(Firmware, 0, 3);
                    w.Write((byte)BatteryPercent);
                    w.Write((byte)Rssi);
                    w.Write((byte)0);                    // current_input_source
                    w.Write(SetAddress, 0, 4);
                    w.Write((byte)address);              // dmx_address (bits 0-7)
                    foreach (var key in new[] { 41, 40, 42, 46, 45 }) // dmx_pixels, dmx_table, dmx_strobe, dmx_fail, ac_fail as sent
                        w.Write((byte)int.Parse(Params.GetValueOrDefault(key, "0")));
                    w.Write(HourCounter);
                    w.Write(Uuid);                       // cpu_sn[0..3]
                    w.Write(0u);
                    w.Write(0u);
                    w.Write(0u);
                    break;
                case 0x02: // ack_002_light_name_t
                case 0x11: // ack_017_locked_light_name_t
                    var name = new byte[45];
                    var bytes = Encoding.Latin1.GetBytes((ackType == 0x02 ? FixtureNumber ?? Name : Name) ?? "");
                    Array.Copy(bytes, name, Math.Min(bytes.Length, 44));
                    w.Write(name);
                    w.Write((byte)(ackType == 0x11 ? 0 : (NameLocked ? 1 : 0) | (FixtureNumber != null ? 2 : 0)));
                    break;
                case 200: // ack_200_cmd_result_t: command (the low byte of 611), result[4]
                    w.Write((byte)(611 & 0xFF));
                    w.Write(CommandResult);
                    w.Write(new byte[12]);
                    break;
                case 0x0D: // ack_013_set_info_t: 4 x {size, pos, num, flags}
                    for (var i = 0; i < 4; i++)
                    {
                        w.Write(SetAddress[i] != 0 ? Math.Max(1u, SetSize[i]) : 0u); // size: the app counts a set only with size > 0
                        w.Write(SetPos[i] > 0 ? SetPos[i] - 1 : 0u);
                        w.Write(SetAddress[i]);
                        w.Write((byte)0);
                    }
                    break;
                case 0x0E: // ack_014_more_info_t
                    w.Write((short)(31 * 128));          // LED temperature q7
                    w.Write((short)(35 * 128));          // mainboard temperature q7
                    w.Write((byte)0);                    // rf_deviation
                    w.Write((short)Rssi);
                    w.Write(int.Parse(Params.GetValueOrDefault(2060, "19641139"))); // pwm_freq x 32768 as sent (2060), 599.4 Hz
                    w.Write(int.Parse(Params.GetValueOrDefault(2063, "0")));        // pwm_fps x 32768 as sent (2063)
                    w.Write((ushort)3);                  // battery cycles
                    w.Write((byte)100);                  // battery quality
                    w.Write((byte)int.Parse(Params.GetValueOrDefault(24, "0"))); // dimmer curve as sent (24)
                    w.Write(Params.GetValueOrDefault(26) == "1" ? 1u : 0u); // flags: bit0 turned by 180 (26)
                    break;
            }
            return ms.ToArray();
        }
    }
}
