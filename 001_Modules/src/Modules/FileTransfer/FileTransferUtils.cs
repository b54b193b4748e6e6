/*
 * Decodes hex-text chunk replies into FileTransferChunk objects. The first 28 hex characters form
 * a 14-byte header, read as ushort and uint fields in machine byte order. Any remaining characters
 * are decoded pair by pair into the chunk's payload bytes. A short payload or any parsing
 * exception breaks into an attached debugger and returns null.
 */
using System;

namespace JaldaLin
{
    public static class FileTransferUtils
    {
        public static byte[] GetBytes(String s, int start, int count)
        {
            var t = new byte[count];
            for (var i = 0; i < count; i++)
            {
                // Reads two characters per byte starting at start, so s must hold at least start +
                // 2 × count characters or Substring throws.
                var hex = s.Substring(start + i * 2, 2);
                // Base-16 Convert.ToByte accepts the "0x" prefix. For example, "1F" becomes 31,
                // and a non-hex pair throws.
                var b = Convert.ToByte("0x" + hex, 16);
                t[i] = b;
            }
    
            return t;
        }
        
        public static bool CheckBit(int bit, ushort flags)
        {
            // For example, bit 1 of flags 0x0003 masks to 2, so the result is true.
            var res = flags & (1 << bit);
            return res > 0;
        }
        
        public static FileTransferChunk ParseChunk(string value)
        {
            FileTransferChunk chunk = null;

            try
            {
                // 28 hex characters make up the 14 header bytes.
                var fixedSize = 28;
                if (value.Length < fixedSize)
                {
                    throw new Exception("wrong payload size");
                }

                chunk = new FileTransferChunk();
                byte[] bytes14;
                
                bytes14 = GetBytes(value, 0, 14);
                chunk.transfer_num = BitConverter.ToUInt16(bytes14, 0);
                chunk.chunk_size = BitConverter.ToUInt16(bytes14, 2);
                var flags = BitConverter.ToUInt16(bytes14, 4);
                chunk.reply_type = CheckBit(0, flags);
                chunk.socket_initialized = CheckBit(1, flags);
                chunk.chunk_num_or_error_num = BitConverter.ToUInt16(bytes14, 6);
                chunk.available_chunk_count = BitConverter.ToUInt16(bytes14, 8);
                // Byte offsets in the header: 0 transfer, 2 size, 4 flags, 6 chunk or error
                // number, 8 available count, 10 the four-byte file size.
                chunk.file_size = BitConverter.ToUInt32(bytes14, 10);

                if (value.Length > fixedSize)
                {
                    var bufferHex = value.Substring(fixedSize);
                    if (bufferHex.Length % 2 != 0)
                    {
                        System.Diagnostics.Debugger.Break();
                    }

                    // With an odd length, the integer division drops the last lone character. For
                    // example, 7 characters give 3 bytes.
                    var bufferSize = bufferHex.Length / 2;
                    chunk.bytes = GetBytes(bufferHex, 0, bufferSize);
                }

                return chunk;
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }
        }
    }
}
