// Stand-in for a bridge's firmware (ESP32 bridge over LE, or the SelmerelBox with its BM77 module over LE or classic
// RFCOMM): it reads the app's text commands "s<n>[=<v>]&...\n", keeps their values, drives its lights and answers
// each line with exactly one "<?xml version=\"1.0\" ?>\n<reply>\n<sN>v</sN>...</reply>\n".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SimDevice
{
    public class SimBridge
    {
        public const string CccdUuid = "00002902-0000-1000-8000-00805f9b34fb";
        public const string SppUuid = "00001101-0000-1000-8000-00805f9b34fb";
        public const string ServiceDataUuid = "00002a8c-0000-1000-8000-00805f9b34fb";

        private const int MaxAcksPerReply = 4;

        // Parameters whose set value the firmware answers with (bin table response type, plus 1500 and 2903).
        private static readonly HashSet<int> Echoed = new HashSet<int>(new[]
        {
            0, 1, 54, 60, 63, 79, 81, 86, 137, 138, 139, 140, 145, 163, 181, 805, 1500, 2000, 2003, 2004, 2006, 2015,
            2021, 2030, 2031, 2060, 2061, 2062, 2063, 2903, 4005, 4006, 4008, 1501, 1502, 1503, 1508
        }.Concat(Enumerable.Range(129, 8)).Concat(Enumerable.Range(146, 17)));

        private static readonly HashSet<int> TargetParams = new HashSet<int>(new[] { 99, 88, 84, 505, 507 }.Concat(Enumerable.Range(620, 8)));

        private readonly object _locker = new object();
        private readonly StringBuilder _rx = new StringBuilder();
        private readonly List<(SimLight Light, byte Type, bool Special)> _acks = new List<(SimLight, byte, bool)>();
        private bool _special; // the lights of this command were named by s507: their acks to it are flagged special
        private readonly long _start = Environment.TickCount64;
        private readonly Dictionary<int, string> _alarms = new Dictionary<int, string>();
        private ISimLink _link;
        private bool _crmxChanged;

        private MemoryStream _update;
        private int _updateSize;
        private int _updateChunk;

        private byte[] _transferFile;
        private ushort _transferId;
        private string _legacyStatus;
        private int _legacyChunks;

        private uint _broadcastId;
        private byte[] _broadcastData;
        private bool _layersBroadcast; // s696-699: the layers file, which every light keeps once it is whole
        private byte[] _broadcastHeader;
        private int _broadcastSent;

        public SimBridge(SimBridgeKind kind, string name, string address, uint uuid, int index, int lights)
        {
            Kind = kind;
            Name = name;
            Address = address;
            Uuid = uuid;
            BlueMode = kind == SimBridgeKind.Esp32;
            var (prodId, hwRev) = kind == SimBridgeKind.Esp32 ? (46, 3) : (38, 2);
            for (var i = 1; i <= lights; i++)
            {
                Lights.Add(new SimLight(0x0001E240u + (uint)(index * 16 + i), prodId, hwRev, $"{name} light {i}"));
            }
        }

        public SimBridgeKind Kind { get; }
        public string Name { get; set; }
        public string Address { get; }
        public uint Uuid { get; }
        public short Rssi { get; set; } = -55;
        public bool PoweredOn { get; set; } = true;
        public string Version { get; set; } = "V5.15.42.U";
        public int BatteryPercent { get; set; } = 100;

        // ESP32: the user's button that lets a new phone pair (service data byte0 bit0, status flags bit0).
        public bool BlueMode { get; set; }
        public bool Paired { get; set; }

        // When set, the firmware takes commands but sends no reply.
        public bool Silent { get; set; }

        public List<SimLight> Lights { get; } = new List<SimLight>();

        // Bridge parameters as last set, value as sent (radio pin 63, rf region 2031, talkback 2006, ...).
        public Dictionary<int, string> Params { get; } = new Dictionary<int, string>();

        public bool IsConnected => _link != null;

        public byte[] UpdateFile { get; private set; }

        // GATT profile: the app writes to WriteUuid, gets notifications from NotifyUuid, reads StatusUuid (ESP32 only).
        public string ServiceUuid => Kind == SimBridgeKind.Esp32 ? "0a6c6c72-9ca6-ffaf-3440-b2dae8c86a65" : "49535343-fe7d-4ae5-8fa9-9fafd205e455";
        public string WriteUuid => Kind == SimBridgeKind.Esp32 ? "0a6c6c72-9ca6-ffaf-3440-b2dae8c86a66" : "49535343-8841-43f4-a8d4-ecbe34729bb3";
        public string NotifyUuid => Kind == SimBridgeKind.Esp32 ? "0a6c6c72-9ca6-ffaf-3440-b2dae8c86a67" : "49535343-1e4d-4bd9-ba61-23c647249616";
        public string StatusUuid => Kind == SimBridgeKind.Esp32 ? "0a6c6c72-9ca6-ffaf-3440-b2dae8c86a68" : null;
        public int MaxMtu => Kind == SimBridgeKind.Esp32 ? 517 : 247;
        public bool HasClassic => Kind == SimBridgeKind.Box;

        // Advertised under ServiceDataUuid.
        public byte[] ServiceData => new[] { (byte)(BlueMode ? 1 : 0) };

        // Esp32Status: uint flags (bit0 blue mode), uint bridge uuid, little-endian.
        public byte[] ReadStatus()
        {
            return BitConverter.GetBytes(BlueMode ? 1u : 0u).Concat(BitConverter.GetBytes(Uuid)).ToArray();
        }

        // Reading the notify characteristic gives a value once this phone is paired.
        public byte[] ReadPairing()
        {
            return Paired ? new byte[] { 1 } : Array.Empty<byte>();
        }

        // The user presses a light's ON/OFF button: a light waiting for it takes the set (set wizard) or the command of the
        // tapping target (612, 2001=4); with talkback+ on (2006) a light that took a set (wizard, 608) answers with its set info
        // (0D), which the app reads with s501 (SetEditTalkbackPage pauses the lights observer meanwhile).
        public bool Press(SimLight light)
        {
            lock (_locker)
            {
                var pending = light.Pending;
                light.Pending = null;
                pending?.ForEach(p => Run(p.Key, p.Value, new List<SimLight> { light }));
                var joined = light.Press() | pending?.Any(p => p.Key == 608) == true;
                if (joined && Params.GetValueOrDefault(2006) == "1")
                    QueueAck(light, 0x0D);
                return joined || pending != null;
            }
        }

        public bool Connect(ISimLink link)
        {
            lock (_locker)
            {
                if (!PoweredOn)
                {
                    return false;
                }
                _link = link;
                _rx.Clear();
                Paired |= BlueMode;
                return true;
            }
        }

        public void Disconnect(ISimLink link)
        {
            lock (_locker)
            {
                if (_link == link)
                {
                    _link = null;
                }
            }
        }

        // The link breaks from the device's side (out of range, power off, reboot).
        public void DropLink()
        {
            ISimLink link;
            lock (_locker)
            {
                if (UpdateFile != null) // a restart boots the received firmware: <v1><v2><v3><prod><hw>...
                {
                    Version = $"V{UpdateFile[0]}.{UpdateFile[1]}.{UpdateFile[2]}.U";
                    UpdateFile = null;
                }
                link = _link;
                _link = null;
            }
            link?.Dropped();
        }

        // Bytes from the phone; every complete line is executed and answered.
        public void Receive(byte[] data)
        {
            var replies = new List<string>();
            ISimLink link;
            lock (_locker)
            {
                link = _link;
                _rx.Append(Encoding.UTF8.GetString(data));
                var text = _rx.ToString();
                int end;
                while ((end = text.IndexOf('\n')) >= 0)
                {
                    var line = text.Substring(0, end).TrimEnd('\r');
                    text = text.Substring(end + 1);
                    if (line.Length > 0)
                    {
                        replies.Add(Execute(line));
                    }
                }
                _rx.Clear().Append(text);
            }
            if (Silent || link == null)
            {
                return;
            }
            foreach (var reply in replies)
            {
                link.Notify(Encoding.UTF8.GetBytes(reply));
            }
        }

        public string Execute(string line)
        {
            if (Environment.GetEnvironmentVariable("JALDALIN_DEVICE_LOG") != null) // what the bridge receives, on standard error
                Console.Error.WriteLine("[" + Name + "] " + line);
            var reply = new StringBuilder("<?xml version=\"1.0\" ?>\n<reply>\n");
            List<SimLight> targets = null;
            var lastWasTarget = false;
            var said = new List<(int Key, string Value)>(); // the command's values, kept by the lights in range for a tapping target (612, 2001=4) until pressed
            foreach (var item in line.Split('&', StringSplitOptions.RemoveEmptyEntries).OrderBy(i => i == "s3001")) // a legacy chunk (s3000, sent last) before its status
            {
                var eq = item.IndexOf('=');
                var keyText = eq < 0 ? item : item.Substring(0, eq);
                var value = eq < 0 ? null : item.Substring(eq + 1).Replace("%20", " ").Replace("%3F", "?");
                var prefix = keyText.StartsWith("sh") ? "sh" : "s";
                if (!int.TryParse(keyText.Substring(prefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out var key))
                {
                    continue;
                }
                if (TargetParams.Contains(key))
                {
                    if (!lastWasTarget)
                    {
                        targets = new List<SimLight>();
                        _special = false;
                    }
                    _special |= key == 507;
                    targets.AddRange(Select(key, value).Where(Hears));
                    lastWasTarget = true;
                    continue;
                }
                lastWasTarget = false;
                if (key != 612 && key != 2001 && key != 2011 && key != 2012 && key != 2003 && key != 7007)
                    said.Add((key, value));
                if (key == 2012)
                {
                    targets = null;
                }
                foreach (var answer in Run(key, value, targets))
                {
                    reply.Append($"<{prefix}{key}>{Escape(answer)}</{prefix}{key}>\n");
                }
            }
            if (line.Contains("s612=") || line.Contains("s2001=4&"))
                Lights.Where(Hears).ToList().ForEach(l => l.Pending = said);
            return reply.Append("</reply>\n").ToString();
        }

        private IEnumerable<SimLight> Select(int key, string value)
        {
            switch (key)
            {
                case 99:
                    return Lights;
                case 88:
                    return Lights.Where(l => l.InSet(int.Parse(value)));
                case 84:
                    return Lights.Where(l => l.ProdId == int.Parse(value));
                case 505:
                case 507:
                    var uuid = uint.Parse(value, NumberStyles.HexNumber);
                    var light = Lights.Where(l => l.Uuid == uuid).ToList();
                    light.ForEach(l => l.Special = key == 507); // a light addressed by its special uuid flags its acks special
                    return light;
                default: // 620..627: bit n of the mask = set (key - 620) * 32 + n
                    var mask = uint.Parse(value);
                    return Lights.Where(l => l.SetAddress.Any(s => s != 0 && (s - 1) / 32 == key - 620 && (mask & (1u << ((s - 1) % 32))) != 0));
            }
        }

        private IEnumerable<string> Run(int key, string value, List<SimLight> targets)
        {
            switch (key)
            {
                case 1002:
                    return new[] { Version };
                case 1000:
                    return new[] { "TX: IDLE" };
                case 1004:
                    return new[] { BatteryPercent.ToString(CultureInfo.InvariantCulture) };
                case 127:
                    var info = (uint)BatteryPercent | (1u << 8) | (_acks.Count > 0 ? 1u << 10 : 0) | (_crmxChanged ? 1u << 11 : 0) | (PinTaken ? 1u << 12 : 0);
                    _crmxChanged = false;
                    return new[] { info.ToString(CultureInfo.InvariantCulture) };
                case 500:
                    foreach (var light in Lights)
                    {
                        QueueAck(light, 0x01);
                    }
                    return new[] { Lights.Count.ToString(CultureInfo.InvariantCulture) };
                case 501:
                    return TakeAckRecords();
                case 525:
                    return new[] { TakeAcksCompressed(value == null ? 30 : int.Parse(value)) };
                case 524:
                    _acks.Clear();
                    return Array.Empty<string>();
                case 603:
                    foreach (var light in targets ?? new List<SimLight>())
                    {
                        QueueAck(light, byte.Parse(value, NumberStyles.HexNumber), _special);
                    }
                    return Array.Empty<string>();
                case 606:
                    for (var i = 0; i + 10 <= value.Length; i += 10)
                    {
                        var uuid = uint.Parse(value.Substring(i, 8), NumberStyles.HexNumber);
                        var light = Lights.FirstOrDefault(l => l.Uuid == uuid);
                        if (light != null)
                        {
                            QueueAck(light, byte.Parse(value.Substring(i + 8, 2), NumberStyles.HexNumber));
                        }
                    }
                    return Array.Empty<string>();
                case 57 when targets == null && value != null: // set wizard (target type 5 has no target): position, size, address;
                case 58 when targets == null && value != null: // the lights in range flash for that set until pressed or the bridge stops (2000)
                case 59 when targets == null && value != null:
                    Params[key] = value;
                    Lights.Where(Hears).ToList().ForEach(l => l.Waiting = new[] { 59, 58, 57 }.Select(k => uint.Parse(Params.GetValueOrDefault(k, "1"))).ToArray());
                    return Array.Empty<string>();
                case 608: // add to set <address X2><size X8><position X8><index X2><sign X2>: the targeted (pressed) lights take it in their first slot
                    foreach (var light in targets ?? new List<SimLight>())
                        (light.SetAddress[0], light.SetSize[0], light.SetPos[0]) = (byte.Parse(value.Substring(0, 2), NumberStyles.HexNumber), uint.Parse(value.Substring(2, 8), NumberStyles.HexNumber), uint.Parse(value.Substring(10, 8), NumberStyles.HexNumber));
                    return Array.Empty<string>();
                case 604 when value?.StartsWith("00") == true: // tapping info, action 0: stop
                case 2000:
                    Lights.ForEach(l => (l.Waiting, l.Pending) = (null, null));
                    break;
                case 63 when value != null: // the bridge's own radio pin, whatever the targets
                    Params[63] = value;
                    return new[] { value };
                case 2009: // move: the lights on the bridge's pin go over to the new pin
                case 2002: // pair: the lights in range take the bridge's pin
                    Lights.Where(l => key == 2002 || Hears(l)).ToList().ForEach(l => l.RadioPin = value);
                    return Array.Empty<string>();
                case 5010: // <utc seconds x16><alarm type x4>
                    _alarms[int.Parse(value.Substring(16, 4), NumberStyles.HexNumber)] = value.Substring(0, 16);
                    return Array.Empty<string>();
                case 5011:
                    var type = int.Parse(value);
                    return new[] { (_alarms.TryGetValue(type, out var alarm) ? alarm : "0000000000000000") + type.ToString("X4") };
                case 804: // brightness of sets: <set x2><255 - level x2>, repeated; the lights of the set keep it as their master (7)
                    for (var i = 0; i + 4 <= value.Length; i += 4)
                        Lights.Where(l => l.InSet(Convert.ToInt32(value.Substring(i, 2), 16))).ToList().ForEach(l => l.Params[7] = (255 - Convert.ToInt32(value.Substring(i + 2, 2), 16)).ToString(CultureInfo.InvariantCulture));
                    return Array.Empty<string>();
                case 694 when targets != null: // layer edits: the targeted lights change the layers they keep
                    targets.ForEach(l => l.EditLayer(value));
                    return Array.Empty<string>();
                case 600:
                    Rename(value, targets);
                    return Array.Empty<string>();
                case 619: // on-board lights: <old master pin x8><new master pin x8><name hex>; the lights in range on that master pin take the new one and the locked name
                    foreach (var light in Lights.Where(Hears))
                    {
                        light.ChangeMasterPin(uint.Parse(value.Substring(0, 8), NumberStyles.HexNumber), uint.Parse(value.Substring(8, 8), NumberStyles.HexNumber));
                        if (light.CommandResult == 1)
                            light.Rename(Encoding.Latin1.GetString(HexToBytes(value.Substring(16))), light.MasterPin, 1);
                        QueueAck(light, 0x02);
                    }
                    return Array.Empty<string>();
                case 611 when value?.Length >= 16: // <old pin x8><new pin x8>, each targeted light answers with ack 200
                    foreach (var light in targets ?? new List<SimLight>())
                    {
                        light.ChangeMasterPin(uint.Parse(value.Substring(0, 8), NumberStyles.HexNumber), uint.Parse(value.Substring(8, 8), NumberStyles.HexNumber));
                        QueueAck(light, 200);
                    }
                    return Array.Empty<string>();
                case 613:
                    return new[] { StartFileTransfer(value) };
                case 614:
                    return new[] { FileTransferChunk(value) };
                case 601: // <slot X2><set X2><size X8><pos X8><primary X2>: the targeted lights take that set in that slot (set 0 = none)
                    foreach (var light in targets ?? new List<SimLight>())
                    {
                        var slot = int.Parse(value.Substring(0, 2), NumberStyles.HexNumber);
                        light.SetAddress[slot] = byte.Parse(value.Substring(2, 2), NumberStyles.HexNumber);
                        light.SetSize[slot] = uint.Parse(value.Substring(4, 8), NumberStyles.HexNumber);
                        light.SetPos[slot] = uint.Parse(value.Substring(12, 8), NumberStyles.HexNumber);
                    }
                    return Array.Empty<string>();
                case 607 when value.StartsWith("0001"): // <detach one set X4><set X2>: the targeted lights leave that set
                    foreach (var light in targets ?? new List<SimLight>())
                    {
                        var slot = Array.IndexOf(light.SetAddress, byte.Parse(value.Substring(4, 2), NumberStyles.HexNumber));
                        if (slot >= 0)
                            light.SetAddress[slot] = 0;
                    }
                    return Array.Empty<string>();
                case 1100:
                    Task.Delay(200).ContinueWith(t => DropLink());
                    return Array.Empty<string>();
                case 4005:
                    _update = new MemoryStream();
                    _updateSize = 0;
                    _updateChunk = 0;
                    return new[] { value };
                case 4006:
                    _updateSize = int.Parse(value);
                    return new[] { value };
                case 4007:
                case 4009:
                    return new[] { UpdateChunk(key, HexToBytes(value)) };
                case 4004:
                    Params[4004] = value;
                    return new[] { "FORMATTED" };
                case 700:
                    StartBroadcast(HexToBytes(value));
                    return Array.Empty<string>();
                case 696: // <total bytes x8><crc32 x8>: the header of 700 without version and product
                    StartBroadcast(new byte[5].Concat(HexToBytes(value)).ToArray(), true);
                    return Array.Empty<string>();
                case 697:
                case 701:
                    return new[] { BroadcastStatus() };
                case 698:
                case 702:
                    return new[] { BroadcastChunk(HexToBytes(value)) };
                case 1501 when value == null || value.Trim('\0', ' ').Length == 0: // CRMX universe name read
                    return new[] { Params.TryGetValue(1501, out var universe) ? universe : "" };
                case 1508 when value == "FFFFFFFFFFFFFFFFFFFFFF": // CRMX blacklist read
                    return new[] { Params.TryGetValue(1508, out var blacklist) ? blacklist : new string('0', 22) };
                case 1504 when targets == null && Crmx(1503) == "1": // TX: link (1) or unlink (2) the lights in range
                    Lights.ForEach(l => l.Params[1504] = value);
                    _crmxChanged = true;
                    return Array.Empty<string>();
                case 1509: // CRMX reset
                    foreach (var k in Params.Keys.Where(k => k >= 1501 && k <= 1517).ToList())
                    {
                        Params.Remove(k);
                    }
                    _crmxChanged = true;
                    return Array.Empty<string>();
                case 1511: // CRMX status: installed, powered, paired, radio link, dmx present
                    var rxLinked = Crmx(1503) != "1" && (Crmx(1504) == "1" || Params.ContainsKey(1517));
                    var dmx = Crmx(1503) == "1" ? Crmx(1515) != null || Crmx(1516) != null : rxLinked;
                    return new[] { (1 | (Crmx(1500) == "1" ? 2 : 0) | (rxLinked ? 12 : 0) | (dmx ? 16 : 0)).ToString("X2") };
                case 1512:
                    return new[] { "200" };
                case 1514: // DMX tester closed
                    Params.Remove(1515);
                    Params.Remove(1516);
                    return Array.Empty<string>();
                case 3000 when value.StartsWith("MAGIC"): // the lights of that product (power-cycled by the user) stay in their loader
                    Lights.Where(l => l.Loader == null && value == $"MAGIC{l.ProdId:X2}{l.HwRev:X2}").ToList().ForEach(l => l.Loader = new List<byte>());
                    return Array.Empty<string>();
                case 3000:
                    _legacyStatus = LegacyChunk(value);
                    return Array.Empty<string>();
                case 3001 when value == null:
                    return new[] { _legacyStatus ?? "ERROR: NO DATA" };
                case 699:
                case 703:
                    _broadcastId = 0;
                    _broadcastData = null;
                    return value == null ? Array.Empty<string>() : new[] { value }; // 699 comes without a value
            }
            if (value == null)
            {
                return new[] { Params.TryGetValue(key, out var stored) ? stored : "0" };
            }
            _crmxChanged |= key >= 1500 && key <= 1517;
            if (targets != null)
            {
                foreach (var light in targets)
                {
                    light.Params[key] = value;
                }
            }
            else
            {
                Params[key] = value;
            }
            return Echoed.Contains(key) ? new[] { value } : Array.Empty<string>();
        }

        // s3000=<offset x8><data hex>: radioed to the lights in their loader; the answer is the decimal CRC-16 of the data.
        // A loader that hears no chunk for 2 s boots its image (<v1><v2><v3><prod><hw>...) if it is for its product.
        private string LegacyChunk(string value)
        {
            var offset = int.Parse(value.Substring(0, 8), NumberStyles.HexNumber);
            var data = HexToBytes(value.Substring(8));
            foreach (var light in Lights.Where(l => l.Loader != null && offset <= l.Loader.Count))
            {
                light.Loader.RemoveRange(offset, light.Loader.Count - offset);
                light.Loader.AddRange(data);
            }
            var chunks = ++_legacyChunks;
            Task.Delay(2000).ContinueWith(t =>
            {
                lock (_locker)
                {
                    foreach (var light in Lights.Where(l => l.Loader != null && chunks == _legacyChunks))
                    {
                        if (light.Loader.Count > 4 && light.Loader[3] == light.ProdId && light.Loader[4] == light.HwRev)
                            light.Firmware = light.Loader.Take(3).ToArray();
                        light.Loader = null;
                    }
                }
            });
            return Crc16(data).ToString(CultureInfo.InvariantCulture);
        }

        private string Crmx(int key) => Params.TryGetValue(key, out var v) ? v : null;

        // A light hears the bridge on its own radio pin (a light never given one hears any).
        private bool Hears(SimLight light) => light.RadioPin == null || Params.TryGetValue(63, out var pin) && pin == light.RadioPin;

        // Another powered bridge around transmits on this bridge's radio pin (info bit 12).
        private bool PinTaken => Params.TryGetValue(63, out var pin)
            && SimWorld.Current.Bridges.Any(b => b != this && b.PoweredOn && b.Params.TryGetValue(63, out var other) && other == pin);

        private void QueueAck(SimLight light, byte type, bool special = false)
        {
            if (Hears(light) && !_acks.Contains((light, type, special)))
            {
                _acks.Add((light, type, special));
            }
        }

        private uint Timestamp => (uint)(Environment.TickCount64 - _start) + 2;

        private IEnumerable<string> TakeAckRecords()
        {
            var taken = _acks.Take(MaxAcksPerReply).ToList();
            _acks.RemoveRange(0, taken.Count);
            var records = taken.Select(a => Convert.ToHexString(a.Light.BuildRecord(a.Type, Timestamp, a.Special))).ToList();
            if (_acks.Count > 0)
            {
                var more = new byte[SimLight.RecordSize];
                more[4] = 1;
                records.Add(Convert.ToHexString(more));
            }
            if (records.Count == 0)
            {
                records.Add(Convert.ToHexString(new byte[SimLight.RecordSize]));
            }
            return records;
        }

        // zlib block of [count][flags bit0 = finished] + count records.
        private string TakeAcksCompressed(int max)
        {
            var taken = _acks.Take(max).ToList();
            _acks.RemoveRange(0, taken.Count);
            var block = new List<byte> { (byte)taken.Count, (byte)(_acks.Count == 0 ? 1 : 0) };
            foreach (var ack in taken)
            {
                block.AddRange(ack.Light.BuildRecord(ack.Type, Timestamp, ack.Special));
            }
            var output = new MemoryStream();
            using (var zlib = new ZLibStream(output, CompressionLevel.Optimal, true))
            {
                zlib.Write(block.ToArray());
            }
            return Convert.ToHexString(output.ToArray());
        }

        // 600 = <uuid x8><master pin x8><flags x2><name hex>; uuid 0 renames the targeted lights.
        private void Rename(string value, List<SimLight> targets)
        {
            var uuid = uint.Parse(value.Substring(0, 8), NumberStyles.HexNumber);
            var name = Encoding.Latin1.GetString(HexToBytes(value.Substring(18)));
            var lights = uuid == 0 ? targets ?? new List<SimLight>() : Lights.Where(l => l.Uuid == uuid).ToList();
            foreach (var light in lights)
            {
                light.Rename(name, uint.Parse(value.Substring(8, 8), NumberStyles.HexNumber), int.Parse(value.Substring(16, 2), NumberStyles.HexNumber));
                QueueAck(light, 0x02);
            }
        }

        // 613 = <uuid x8><control x8><file name hex>: control 1 opens the light's file ("log.z": its service log, zlib),
        // the answer's first two bytes (little-endian) are the transfer id (0: no such light); control 0 closes it.
        private string StartFileTransfer(string value)
        {
            var light = Lights.FirstOrDefault(l => l.Uuid == uint.Parse(value.Substring(0, 8), NumberStyles.HexNumber));
            _transferFile = null;
            if (light == null || int.Parse(value.Substring(8, 8), NumberStyles.HexNumber) == 0)
            {
                return "0000";
            }
            var output = new MemoryStream();
            using (var zlib = new ZLibStream(output, CompressionLevel.Optimal, true))
            {
                zlib.Write(light.ServiceLog());
            }
            _transferFile = output.ToArray();
            _transferId = (ushort)(_transferId % 0xFFFF + 1);
            return Convert.ToHexString(BitConverter.GetBytes(_transferId));
        }

        // 614 = <transfer id x4><chunk x4> -> 14-byte header, little-endian (transfer id, chunk size, flags bit0 = data
        // bit1 = socket open, chunk number or error 0xFFF1 not open / 0xFFF2 wrong id / 0xFFF3 wrong chunk, chunk count,
        // file size), then the chunk's bytes, 110 per chunk.
        private string FileTransferChunk(string value)
        {
            var id = ushort.Parse(value.Substring(0, 4), NumberStyles.HexNumber);
            var index = int.Parse(value.Substring(4, 4), NumberStyles.HexNumber);
            var count = _transferFile == null ? 0 : (_transferFile.Length + 109) / 110;
            var error = _transferFile == null ? 0xFFF1 : id != _transferId ? 0xFFF2 : index >= count ? 0xFFF3 : 0;
            var data = error != 0 ? Array.Empty<byte>() : _transferFile.Skip(index * 110).Take(110).ToArray();
            var header = new MemoryStream();
            var w = new BinaryWriter(header);
            w.Write(id);
            w.Write((ushort)data.Length);
            w.Write((ushort)(error != 0 ? 0 : 3));
            w.Write((ushort)(error != 0 ? error : index));
            w.Write((ushort)count);
            w.Write((uint)(_transferFile?.Length ?? 0));
            return Convert.ToHexString(header.ToArray().Concat(data).ToArray());
        }

        // 4009 = <index x4><size x4><data><crc16 x4>; 4007 = <data>. The answer is the decimal CRC-16 of the data.
        private string UpdateChunk(int key, byte[] raw)
        {
            if (_update == null)
            {
                return "ERROR: FAILED TO CREATE FILE";
            }
            var data = raw;
            if (key == 4009)
            {
                var index = (raw[0] << 8) | raw[1];
                var size = (raw[2] << 8) | raw[3];
                if (index != _updateChunk)
                {
                    return $"ERROR: EXPECTED {_updateChunk}";
                }
                if (size != raw.Length - 6)
                {
                    return "ERROR: INCORRECT SIZE";
                }
                data = raw.Skip(4).Take(size).ToArray();
                var crc = Crc16(data);
                if (crc != ((raw[raw.Length - 2] << 8) | raw[raw.Length - 1]))
                {
                    return crc.ToString(CultureInfo.InvariantCulture);
                }
            }
            if (_update.Length + data.Length > _updateSize)
            {
                return "ERROR: INCORRECT SIZE";
            }
            _update.Write(data);
            _updateChunk++;
            if (_update.Length == _updateSize)
            {
                UpdateFile = _update.ToArray();
                if (Kind == SimBridgeKind.Esp32) // the ESP32 restarts by itself once the file is complete
                    Task.Delay(4000).ContinueWith(t => DropLink());
            }
            return Crc16(data).ToString(CultureInfo.InvariantCulture);
        }

        // 700 = <v1><v2><v3><prod><hw> <total bytes x8><crc32 x8><minor>: the bridge takes the file, then radios it to
        // the lights of that product; each 701 poll moves the radio part on.
        private void StartBroadcast(byte[] header, bool layers = false)
        {
            _layersBroadcast = layers;
            _broadcastHeader = header;
            var total = (header[5] << 24) | (header[6] << 16) | (header[7] << 8) | header[8];
            _broadcastData = new byte[total];
            _broadcastSent = -1;
            _broadcastId = (uint)Random.Shared.Next(1, int.MaxValue);
        }

        private string BroadcastChunk(byte[] raw)
        {
            var id = (uint)((raw[0] << 24) | (raw[1] << 16) | (raw[2] << 8) | raw[3]);
            var offset = (raw[4] << 24) | (raw[5] << 16) | (raw[6] << 8) | raw[7];
            var size = (raw[8] << 8) | raw[9];
            if (_broadcastData == null || id != _broadcastId)
            {
                return "ERROR: WRONG ID";
            }
            if (size != raw.Length - 10 || offset + size > _broadcastData.Length)
            {
                return "ERROR: INCORRECT SIZE";
            }
            Array.Copy(raw, 10, _broadcastData, offset, size);
            return Crc16(raw.Skip(10).ToArray()).ToString(CultureInfo.InvariantCulture);
        }

        private string BroadcastStatus()
        {
            if (_broadcastId == 0 || _broadcastData == null)
            {
                return "IDLE";
            }
            var id = $"ID {_broadcastId:X8} ";
            var total = _broadcastData.Length;
            if (_broadcastSent < 0)
            {
                var crc = (uint)((_broadcastHeader[9] << 24) | (_broadcastHeader[10] << 16) | (_broadcastHeader[11] << 8) | _broadcastHeader[12]);
                if (Crc32(_broadcastData) != crc)
                {
                    return id + $"SENDING 0 OF {total}";
                }
                _broadcastSent = 0;
            }
            if (_broadcastSent < total)
            {
                _broadcastSent = Math.Min(total, _broadcastSent + Math.Max(1, total / 4));
                return id + $"SENDING {_broadcastSent} OF {total}";
            }
            foreach (var light in Lights.Where(l => l.ProdId == _broadcastHeader[3] && l.HwRev == _broadcastHeader[4]))
            {
                light.Firmware = _broadcastData.Take(3).ToArray(); // a light runs the image it received
            }
            if (_layersBroadcast)
                Lights.ForEach(l => l.Layers = _broadcastData);
            _broadcastId = 0;
            _broadcastData = null;
            return id + "POST DELIVERY ";
        }

        private static string Escape(string value)
        {
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        private static byte[] HexToBytes(string hex)
        {
            return Convert.FromHexString(hex.Length % 2 == 0 ? hex : hex.Substring(0, hex.Length - 1));
        }

        // CRC-16/MODBUS (init 0xFFFF, poly 0xA001).
        public static int Crc16(byte[] data)
        {
            var crc = 0xFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
                }
            }
            return crc;
        }

        // CRC-32 (IEEE, reflected, as Crc32.NET computes it).
        public static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
