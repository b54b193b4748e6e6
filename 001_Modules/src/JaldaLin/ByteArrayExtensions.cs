using System;
using System.Collections.Generic;

namespace JaldaLin
{
    public static class ByteArrayExtensions
    {
        /// <summary>The array in pieces of size bytes (the last one shorter), e.g. for 20-byte LE writes.</summary>
        public static IEnumerable<ArraySegment<byte>> Split(this byte[] array, int size)
        {
            for (var offset = 0; offset < array.Length; offset += size)
            {
                yield return new ArraySegment<byte>(array, offset, Math.Min(size, array.Length - offset));
            }
        }
    }
}
