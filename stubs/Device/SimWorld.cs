// Stand-in for the physical world around the phone: the bridges in radio range and the lights behind them.
// The Android Bluetooth stand-in (stubs/Android) finds the devices here.
//
// JALDALIN_DEVICES sets the devices: entries "kind:name:lights[:version[:prodId/hwRev]]" separated by ';', kind esp32
// or box; the last part makes the lights of that product instead of the bridge's own, e.g. 35/1 (AX1, not ESP32: it
// takes the legacy update).
// Default: "esp32:TITAN_4711:3;box:AsteraBox 0815:3".
using System;
using System.Collections.Generic;
using System.Linq;

namespace SimDevice
{
    public enum SimBridgeKind
    {
        Esp32,
        Box
    }

    // The radio link from the device's side: what the device sends to the phone, and the link going down.
    public interface ISimLink
    {
        void Notify(byte[] data);
        void Dropped();
    }

    public class SimWorld
    {
        public const string DefaultDevices = "esp32:TITAN_4711:3;box:AsteraBox 0815:3";

        private static SimWorld _current;
        private readonly List<SimBridge> _bridges = new List<SimBridge>();

        public static SimWorld Current
        {
            get
            {
                if (_current == null)
                {
                    var spec = Environment.GetEnvironmentVariable("JALDALIN_DEVICES");
                    _current = new SimWorld(string.IsNullOrWhiteSpace(spec) ? DefaultDevices : spec);
                }
                return _current;
            }
            set => _current = value;
        }

        public SimWorld(string spec = "")
        {
            foreach (var entry in spec.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var parts = entry.Split(':');
                var kind = parts[0].Equals("box", StringComparison.OrdinalIgnoreCase) ? SimBridgeKind.Box : SimBridgeKind.Esp32;
                var lights = parts.Length > 2 ? int.Parse(parts[2]) : 3;
                var bridge = Add(kind, parts[1], lights);
                if (parts.Length > 3)
                {
                    bridge.Version = parts[3];
                }
                if (parts.Length > 4)
                {
                    var product = parts[4].Split('/').Select(int.Parse).ToArray();
                    for (var i = 0; i < bridge.Lights.Count; i++)
                    {
                        bridge.Lights[i] = new SimLight(bridge.Lights[i].Uuid, product[0], product[1], bridge.Lights[i].Name);
                    }
                }
            }
        }

        public IReadOnlyList<SimBridge> Bridges
        {
            get
            {
                lock (_bridges)
                {
                    return _bridges.ToList();
                }
            }
        }

        // Adds a powered bridge with its lights; the address is 5A:4C:00:00:00:<n>.
        public SimBridge Add(SimBridgeKind kind, string name, int lights)
        {
            lock (_bridges)
            {
                var index = _bridges.Count + 1;
                var bridge = new SimBridge(kind, name, $"5A:4C:00:00:00:{index:X2}", 0x6571A2B0u + (uint)index, index, lights);
                _bridges.Add(bridge);
                return bridge;
            }
        }

        public void Remove(SimBridge bridge)
        {
            lock (_bridges)
            {
                _bridges.Remove(bridge);
            }
            bridge.DropLink();
        }

        public SimBridge Find(string address)
        {
            return Bridges.FirstOrDefault(b => b.PoweredOn && string.Equals(b.Address, address, StringComparison.OrdinalIgnoreCase));
        }
    }
}
