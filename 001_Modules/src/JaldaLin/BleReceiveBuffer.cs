/*
 * Gathers incoming byte fragments and, after each one, raises an event carrying all fragments
 * received so far, joined in arrival order. Fragments build up until Clear is called, so the
 * listener decides when a message is complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin {
    public class BleReceiveBuffer {
        const string TAG = "BleReceiveBuffer";

        readonly List<byte[]> _buffer;
        public event Action<byte[]> DataReceivedAction;

        public BleReceiveBuffer ()
        {
            _buffer = new List<byte[]> ();
        }

        public void Clear ()
        {
            _buffer.Clear ();
        }

        public void OnDataReceived (byte[] data)
        {
            // Each event carries everything since the last Clear, not only the new data: "ab" then
            // "cd" raises "ab", then "abcd".
            _buffer.Add (data);
            DataReceivedAction?.Invoke (CombineArrays (_buffer));
        }

        static byte[] CombineArrays (IEnumerable<byte[]> arrays)
        {
            // Sizes the result to the sum of all fragment lengths, then copies each fragment right
            // after the previous one.
            byte[] rv = new byte[arrays.Sum (a => a.Length)];
            int offset = 0;
            foreach (byte[] array in arrays) {
                Buffer.BlockCopy (array, 0, rv, offset, array.Length);
                offset += array.Length;
            }
            return rv;
        }
    }
}
