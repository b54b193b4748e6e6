/*
 * Turns layers into bytes in two formats. CalculateCrc16 packs each layer into a fixed 41-byte
 * record: 17 parameter bytes, then eight RGB slots, with unused slots filled as 255,0,0. It then
 * runs a nibble-table CRC-16 over the used records. SerializeLayers writes the non-free layers
 * from DataService as variable-length records, each prefixed by a big-endian 16-bit id and holding
 * only the colors the layer has. The CRC record starts with Brightness, while the serialized
 * record starts with BrightnessIO.
 */
using System.Collections.Generic;
using System.IO;

namespace JaldaLin
{
    public static class LayersSerializer
    {
        public static ushort CalculateCrc16(IEnumerable<ILayer> layers)
        {
            ushort crc = 0xFFFF;

            // Room for 512 records of 41 bytes each; only the first k*41 bytes are hashed.
            var stream = new byte[512 * 41];

            var k = 0;

            foreach (var layer in layers)
            {
                stream[0 + k * 41] = layer.Brightness;
                stream[1 + k * 41] = layer.Start;
                stream[2 + k * 41] = layer.Length;
                stream[3 + k * 41] = layer.Speed;
                stream[4 + k * 41] = layer.Direction;
                stream[5 + k * 41] = layer.Loop;
                stream[6 + k * 41] = (byte)layer.Edge;
                stream[7 + k * 41] = layer.EdgeFade;
                stream[8 + k * 41] = layer.Repeat;
                stream[9 + k * 41] = layer.PreDelay;
                stream[10 + k * 41] = layer.PostDelay;
                stream[11 + k * 41] = (byte)layer.Fx;
                stream[12 + k * 41] = layer.FxParam0;
                stream[13 + k * 41] = layer.FxParam1;
                stream[14 + k * 41] = layer.FxParam2;
                stream[15 + k * 41] = layer.FxParam3;
                stream[16 + k * 41] = layer.ColorCount;

                // Color i occupies bytes 17+3i to 19+3i of the record, so color 2 sits at offsets
                // 23, 24 and 25.
                for (var i = 0; i < layer.ColorCount; i++)
                {
                    var rgb = layer.GetColor(i).GetRGBInt();
                    var r = (rgb >> 16) & 0xFF;
                    var g = (rgb >> 8) & 0xFF;
                    var b = rgb & 0xFF;
                    byte RED = (byte)r,
                        GREEN = (byte)g,
                        BLUE = (byte)b;

                    stream[17 + 3 * i + k * 41] = RED;
                    stream[17 + 3 * i + 1 + k * 41] = GREEN;
                    stream[17 + 3 * i + 2 + k * 41] = BLUE;
                }

                // Filling the remaining slots up to eight keeps every record at 17 + 8*3 = 41
                // bytes, whatever the color count.
                for (var i = layer.ColorCount; i < 8; i++)
                {
                    stream[17 + 3 * i + k * 41] = 255;
                    stream[17 + 3 * i + 1 + k * 41] = 0;
                    stream[17 + 3 * i + 2 + k * 41] = 0;
                }

                k++;
            }

            // Only the records written are hashed: three layers give 123 bytes. With no layers the
            // length is 0, the loop never runs and the result is the initial 0xFFFF.
            crc = Get_crc16(stream, (ushort)(k * 41), crc);

            return crc;
        }

        /// <summary>
        /// Sixteen entries, indexed by a 4-bit value computed in Get_crc16.
        /// </summary>
        private static readonly ushort[] crc_table = {
            0x0000, 0x8005, 0x800F, 0x000A, 0x801B, 0x001E, 0x0014, 0x8011,
            0x8033, 0x0036, 0x003C, 0x8039, 0x0028, 0x802D, 0x8027, 0x0022,
        };

        /// <summary>
        /// Processes each byte as two 4-bit steps. The first step XORs the top nibble of crc with
        /// the byte's high nibble. The second XORs it with the byte's low nibble, because the &amp;
        /// 0x0F mask drops the rest. Each step shifts crc left by 4 and XORs in the table entry for
        /// that nibble.
        /// </summary>
        private static ushort Get_crc16(byte[] data, ushort data_len, ushort crc)
        {
            var index = 0;
            // Counts data_len down to zero, so exactly data_len bytes are read from index 0.
            while (data_len-- > 0)
            {
                int nTemp = (crc >> 12) ^ (data[index] >> 4);
                crc = (ushort)(crc_table[(nTemp & 0x0F)] ^ (crc << 4));

                nTemp = (crc >> 12) ^ data[index];
                crc = (ushort)(crc_table[(nTemp & 0x0F)] ^ (crc << 4));
                index++;
            }

            return (ushort)(crc & 0xFFFF);
        }

        /// <summary>
        /// Returns an empty array when there are no non-free layers; RunBroadcast treats that as
        /// nothing to send.
        /// </summary>
        public static byte[] SerializeLayers()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    var layers = DataService.Instance.GetNotFreeLayers();
                    foreach (var layer in layers)
                    {
                        WriteLayer(writer, layer);
                    }

                    // Rewinds the stream and copies its whole content into an array sized to the
                    // written length.
                    var bytes = new byte[stream.Length];
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.Read(bytes, 0, bytes.Length);

                    return bytes;
                }
            }
        }

        /// <summary>
        /// Record layout: the id's high byte, then its low byte, then the layer parameters in the
        /// order the offset comments mark. The color count and three bytes per color follow, so the
        /// record length grows with ColorCount.
        /// </summary>
        private static void WriteLayer(BinaryWriter writer, ILayer layer)
        {
            // The id is split big-endian: 0x0123 is written as 0x01, then 0x23.
            var l = layer.Id;
            var byteH = (byte)(l >> 8);
            var byteL = (byte)(l & 0xFF);
            writer.Write(byteH);
            writer.Write(byteL);
            writer.Write(layer.BrightnessIO); // 0
            writer.Write(layer.Start);
            writer.Write(layer.Length);
            writer.Write(layer.Speed);
            writer.Write(layer.Direction);
            writer.Write(layer.Loop); // 5
            writer.Write((byte)layer.Edge);
            writer.Write(layer.EdgeFade);
            writer.Write(layer.Repeat);
            writer.Write(layer.PreDelay);
            writer.Write(layer.PostDelay); // 10
            writer.Write((byte)layer.Fx);
            writer.Write(layer.FxParam0);
            writer.Write(layer.FxParam1);
            writer.Write(layer.FxParam2);
            writer.Write(layer.FxParam3); // 15
            writer.Write(layer.ColorCount);
            for (var i = 0; i < layer.ColorCount; i++) // 17...
            {
                // GetRGBInt holds red in bits 16-23, green in bits 8-15 and blue in bits 0-7. For
                // example, 0x12AB34 is written as 0x12, 0xAB, 0x34.
                var rgb = layer.GetColor(i).GetRGBInt();
                var r = (rgb >> 16) & 0xFF;
                var g = (rgb >> 8) & 0xFF;
                var b = rgb & 0xFF;
                byte RED = (byte)r,
                    GREEN = (byte)g,
                    BLUE = (byte)b;
                writer.Write(RED);
                writer.Write(GREEN);
                writer.Write(BLUE);
            }
        }
    }
}
