/*
 * Builds the hex request strings for commands 613 and 614.
 */
using System;

namespace JaldaLin
{
    public static class FileTransferRequest
    {
        public static String Get613(long uuid, long control, string name = "log.z")
        {
            var t = System.Text.Encoding.ASCII.GetBytes(name);
            var str = HexConvert.GetString(t, t.Length);
            // uuid and control take at least 8 uppercase hex digits each, followed by the name's
            // ASCII bytes as HexConvert text.
            return string.Format("{0:X8}{1:X8}{2}", uuid, control, str);
        }
        
        public static String Get614(ushort transfer_id, ushort chunk_num)
        {
            // For example, transfer 10 and chunk 3 give "000A0003".
            return string.Format("{0:X4}{1:X4}", transfer_id, chunk_num);
        }
    }
}
