using System.Runtime.InteropServices;

namespace JaldaLin.BleCore
{
    // The ESP32 status characteristic: flags (bit0 = blue mode), then the bridge uuid; little-endian.
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Esp32Status
    {
        public uint flags;
        public uint uuid;

        public override string ToString()
        {
            return $"[flags:{flags}, uuid:{uuid:X8}]";
        }
    }
}
