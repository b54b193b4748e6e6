namespace JaldaLin
{
    public class BridgeScan
    {
        public BridgeScan(string id, string name, BridgeScanFlags flags, short rssi)
        {
            Id = id;
            Name = name;
            Flags = flags;
            Rssi = rssi;
        }

        public string Id { get; }
        public string Name { get; }
        public BridgeScanFlags Flags { get; }
        public short Rssi { get; }

        public override string ToString()
        {
            return $"[Id:{Id}, Name:{Name}, Flags:{Flags}, Rssi:{Rssi}]";
        }
    }
}
