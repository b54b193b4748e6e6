using System.Runtime.InteropServices;

namespace JaldaLin
{
    public static class SequentialStructParser
    {
        public static T GetStruct<T>(byte[] bytes) where T : struct
        {
            try
            {
                var arrayHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                var strct = (T) Marshal.PtrToStructure(arrayHandle.AddrOfPinnedObject(), typeof (T));
                arrayHandle.Free();
                return strct;
            }
            catch
            {
                return default(T);
            }
        }
    }
}
