/*
 * Union overlays signed and unsigned bytes, 16-, 32- and 64-bit integers, float and double on the
 * same first eight bytes, so writing one field and reading another reinterprets the bits. For
 * example, setting uint32 to 0x01020304 on a little-endian host leaves uint8_0 at 0x04 and uint8_3
 * at 0x01.
 */
using System.Collections.Generic;

using System.Runtime.InteropServices;

namespace JaldaLin
{
	[StructLayout(LayoutKind.Explicit)]
	public struct Union
	{
		[FieldOffset(0)]
		public sbyte int8_0;
		[FieldOffset(1)]
		public sbyte int8_1;
		[FieldOffset(2)]
		public sbyte int8_2;
		[FieldOffset(3)]
		public sbyte int8_3;
		[FieldOffset(4)]
		public sbyte int8_4;
		[FieldOffset(5)]
		public sbyte int8_5;
		[FieldOffset(6)]
		public sbyte int8_6;
		[FieldOffset(7)]
		public sbyte int8_7;

		[FieldOffset(0)]
		public byte uint8_0;
		[FieldOffset(1)]
		public byte uint8_1;
		[FieldOffset(2)]
		public byte uint8_2;
		[FieldOffset(3)]
		public byte uint8_3;
		[FieldOffset(4)]
		public byte uint8_4;
		[FieldOffset(5)]
		public byte uint8_5;
		[FieldOffset(6)]
		public byte uint8_6;
		[FieldOffset(7)]
		public byte uint8_7;

		[FieldOffset(0)]
		public short int16;

		[FieldOffset(0)]
		public ushort uint16;

		/// <summary>
		/// f shares bytes 0-3 with int32, so storing 1.0f reads back as int32 0x3F800000 under IEEE
		/// 754.
		/// </summary>
		[FieldOffset(0)]
		public float f;

		/// <summary>
		/// d spans all eight bytes, as int64 and uint64 do.
		/// </summary>
		[FieldOffset(0)]
		public double d;

		[FieldOffset(0)]
		public int int32;

		[FieldOffset(0)]
		public uint uint32;

		[FieldOffset(0)]
		public long int64;

		[FieldOffset(0)]
		public ulong uint64;

		/// <summary>
		/// item and items are references placed after the eight overlaid bytes, so the numeric
		/// fields do not overlap them.
		/// </summary>
		[FieldOffset(8)]
		public byte[] item;

		[FieldOffset(16)]
		public List<byte> items;
	};
}
