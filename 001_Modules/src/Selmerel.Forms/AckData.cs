using System;

namespace JaldaLin
{
    /// <summary>
    /// One ack record of a light as the bridge hands it over (s501 as hex, s525 inside the zlib block), 65 bytes
    /// little-endian: [0..3] light uuid, [4..7] timestamp (0 = none, 1 = more acks follow), [8] rssi (signed,
    /// 127 = invalid), [9] flags (bit0 = special light), [10..64] the packed ack_0xx struct, its first byte the ack type.
    /// </summary>
    public class AckData
    {
        private const String TAG = "AckData";

        public const int Size = 65;
        public const int PayloadOffset = 10;

        public long uuid;
        public long timestamp;
        public int rssi;
        public bool isSpecial;
        public int ackType;
        public AckPayload payload;

        public bool IsEmpty => uuid == 0 && ackType == 0;

        public AckData(byte[] data, int offset, bool fw5140)
        {
            if (data == null || data.Length < offset + PayloadOffset + 1)
            {
                return;
            }

            uuid = BitConverter.ToUInt32(data, offset);
            timestamp = BitConverter.ToUInt32(data, offset + 4);
            rssi = (sbyte)data[offset + 8];
            isSpecial = (data[offset + 9] & 1) != 0;
            ackType = data[offset + PayloadOffset];

            var length = Math.Min(Size, data.Length - offset) - PayloadOffset;
            var bytes = new byte[Size - PayloadOffset];
            Array.Copy(data, offset + PayloadOffset, bytes, 0, length);
            payload = AckPayload.Create(bytes);
        }

        public static AckData Parse(string hex)
        {
            return new AckData(HexConvert.GetBytes(hex ?? ""), 0, true);
        }

        public override string ToString()
        {
            return $"uuid:{uuid:X8}, timestamp:{timestamp}, rssi:{rssi}, special:{isSpecial}, type:{ackType:X2}, payload:{payload}";
        }
    }
}
