/*
 * Turns the current layers into bytes in two ways: a fixed 41-byte record per layer that only
 * feeds a CRC-16, and a variable-length binary stream. CalculateCrc16 packs all layers into one
 * buffer and hands the used part to Get_crc16, a nibble-at-a-time CRC seeded with 0xFFFF and
 * driven by a 16-entry table. SerializeLayers writes each non-free layer with WriteLayer into a
 * memory stream and returns its bytes. The CRC record has no id and always holds eight color
 * slots, while the serialized record starts with a two-byte id and carries only ColorCount colors.
 */
namespace JaldaLin
{
    using System.IO;
    using System.Collections.Generic;

    public static class LayersSerializer
    {
        /// <summary>
        /// Indexed by a four-bit value, so one lookup per nibble in Get_crc16.
        /// </summary>
        private static readonly ushort[] crc_table = new ushort[] {
            0, 32773, 32783, 10, 32795, 30, 20, 32785, 32819, 54, 60, 32825, 40, 32813, 32807, 34
        };

        public static ushort CalculateCrc16(IEnumerable<ILayer> layers)
        {
            ushort crc = 0xffff;

            // one layer definition (crc not counted)
            //  0: brightness
            //  1: start
            //  2: length
            //  3: speed
            //  4: direction
            //  5: loop
            //  6: edge
            //  7: edge fade
            //  8: repeat
            //  9: predelay
            // 10: postdelay
            // 11: fx
            // 12: fx_param0
            // 13: fx_param1
            // 14: fx_param2
            // 15: fx_param3
            // 16: color count
            // 17: color0 * 3
            // 20: color1 * 3
            // 23: color2 * 3
            // 26: color3 * 3
            // 29: color4 * 3
            // 32: color5 * 3
            // 35: color6 * 3
            // 38: color7 * 3
            // -- 41 chars
            const int MaxLayers = 512;
            // Room for 512 records; callers must pass at most 512 layers, each with ColorCount at
            // most 8, to keep every write inside its own record and the buffer.
            const int BufSize = MaxLayers * 41;
            var buf = new byte[BufSize];
            int index = 0;
            // Each record starts at index × 41, e.g. the third layer (index 2) starts at byte 82.
            foreach (var layer in layers)
            {
                buf[0 + index * 41] = layer.Brightness;
                buf[1 + index * 41] = layer.Start;
                buf[2 + index * 41] = layer.Length;
                buf[3 + index * 41] = layer.Speed;
                buf[4 + index * 41] = layer.Direction;
                buf[5 + index * 41] = layer.Loop;
                buf[6 + index * 41] = (byte)layer.Edge;
                buf[7 + index * 41] = layer.EdgeFade;
                buf[8 + index * 41] = layer.Repeat;
                buf[9 + index * 41] = layer.PreDelay;
                buf[10 + index * 41] = layer.PostDelay;
                buf[11 + index * 41] = (byte)layer.Fx;
                buf[12 + index * 41] = layer.FxParam0;
                buf[13 + index * 41] = layer.FxParam1;
                buf[14 + index * 41] = layer.FxParam2;
                buf[15 + index * 41] = layer.FxParam3;
                buf[16 + index * 41] = layer.ColorCount;

                // write colors
                for (int i = 0; i < layer.ColorCount; ++i)
                {
                    var col = layer.GetColor(i);
                    var rgb = col.GetRGBInt();
                    var r = (rgb >> 16) & 0xFF;
                    var g = (rgb >> 8) & 0xFF;
                    var b = (rgb >> 0) & 0xFF;
                    byte R = (byte)r;
                    byte G = (byte)g;
                    byte B = (byte)b;
                    buf[17 + 3 * i + index * 41] = R;
                    buf[17 + 3 * i + 1 + index * 41] = G;
                    buf[17 + 3 * i + 2 + index * 41] = B;
                }

                // Unused slots are filled with 255, 0, 0; a layer with 3 colors gets slots 3 to 7,
                // bytes 26 to 40 of its record, set that way.
                for (int i = layer.ColorCount; i < 8; ++i)
                {
                    buf[17 + 3 * i + index * 41] = 255;
                    buf[17 + 3 * i + 1 + index * 41] = 0;
                    buf[17 + 3 * i + 2 + index * 41] = 0;
                }

                index++;
            }

            // Only index × 41 bytes are checksummed, so the unused tail of the buffer has no
            // effect; with no layers the length is 0 and the seed 0xFFFF comes back unchanged.
            crc = Get_crc16(buf, (ushort)(index * 41), crc);

            return crc;
        }

        /// <summary>
        /// Handles each byte as two nibbles, high one first. The top four bits of crc XOR the
        /// nibble pick a table entry, which is XORed with crc shifted left by four and cut to 16
        /// bits. data_len counts down to zero, so exactly data_len bytes from index 0 are read.
        /// </summary>
        private static ushort Get_crc16(byte[] data, ushort data_len, ushort crc)
        {
            ushort ptr = 0;
            while (data_len-- > 0)
            {
                ushort da = (ushort)((ushort)(crc >> 12) ^ ((ushort)(data[ptr] >> 4)));
                crc = (ushort)(crc_table[da & 0x0f] ^ (ushort)(crc << 4));
                da = (ushort)(crc >> 12 ^ (ushort)(data[ptr] & 0x0f));
                crc = (ushort)(crc_table[da & 0x0f] ^ (ushort)(crc << 4));

                ++ptr;
            }

            return (ushort)(crc & 0xffff);
        }

        public static byte[] SerializeLayers()
        {
            using (var ms = new MemoryStream())
            {
                using (var writer = new BinaryWriter(ms))
                {
                    foreach (var layer in DataService.Instance.GetNotFreeLayers())
                    {
                        WriteLayer(writer, layer);
                    }

                    // The stream is rewound and read in full into an array sized to its length.
                    byte[] result = new byte[ms.Length];
                    ms.Seek(0, SeekOrigin.Begin);
                    ms.Read(result, 0, result.Length);
                    return result;
                }
            }
        }

        /// <summary>
        /// The id goes high byte first, e.g. 0x0123 becomes 0x01 then 0x23, and bits above 16 are
        /// dropped. BrightnessIO and the remaining fields follow in the CRC record's order, then
        /// ColorCount and three bytes (R, G, B) for each color in use.
        /// </summary>
        private static void WriteLayer(BinaryWriter writer, ILayer layer)
        {
            int id = layer.Id;
            byte id1 = (byte)((id >> 8) & 0xFF);
            byte id0 = (byte)((id >> 0) & 0xFF);
            writer.Write(id1);
            writer.Write(id0);
            writer.Write(layer.BrightnessIO);
            writer.Write(layer.Start);
            writer.Write(layer.Length);
            writer.Write(layer.Speed);
            writer.Write(layer.Direction);
            writer.Write(layer.Loop);
            writer.Write((byte)layer.Edge);
            writer.Write(layer.EdgeFade);
            writer.Write(layer.Repeat);
            writer.Write(layer.PreDelay);
            writer.Write(layer.PostDelay);
            writer.Write((byte)layer.Fx);
            writer.Write(layer.FxParam0);
            writer.Write(layer.FxParam1);
            writer.Write(layer.FxParam2);
            writer.Write(layer.FxParam3);
            writer.Write(layer.ColorCount);
            // write colors
            for (int i = 0; i < layer.ColorCount; ++i)
            {
                var col = layer.GetColor(i);
                var rgb = col.GetRGBInt();
                var r = (rgb >> 16) & 0xFF;
                var g = (rgb >> 8) & 0xFF;
                var b = (rgb >> 0) & 0xFF;
                byte R = (byte)r;
                byte G = (byte)g;
                byte B = (byte)b;
                writer.Write(R);
                writer.Write(G);
                writer.Write(B);
            }
        }
    }
}
