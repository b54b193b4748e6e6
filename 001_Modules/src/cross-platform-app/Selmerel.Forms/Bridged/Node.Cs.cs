/*
 * Decodes a hex string into a node_status_for_app_t by reading exactly the struct's marshalled
 * size in bytes and parsing them in field order.
 */
using System.Runtime.InteropServices;

namespace JaldaLin
{
    public static class NodeInterop
    {
        public static node_status_for_app_t ParseNodeStatus(string hex)
        {
            var size = Marshal.SizeOf<node_status_for_app_t>();
            var bytes = HexConvert.GetBytes(hex, 0, size);
            return SequentialStructParser.GetStruct<node_status_for_app_t>(bytes);
        }
    }
}
