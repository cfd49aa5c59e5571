// Stand-in for the CsGL pointer types: native buffers that the GLU tessellator reads after the
// call that hands them over, so they are never moved and never freed.
using System;
using System.Runtime.InteropServices;

namespace CsGL.Pointers
{
	public struct PVoid
	{
		public IntPtr Pointer;

		public static explicit operator IntPtr(PVoid p) { return p.Pointer; }
	}

	/// <summary>
	/// The native out parameter void** of a GLU callback.
	/// </summary>
	public struct RPVoid
	{
		public IntPtr Pointer;
	}

	public class PDouble
	{
		IntPtr buffer;
		int count;

		public PDouble(int count)
		{
			this.count = count;
			buffer = Marshal.AllocHGlobal(count * sizeof(double));
		}

		public double this[int index]
		{
			get { return BitConverter.Int64BitsToDouble(Marshal.ReadInt64(buffer, Check(index) * sizeof(double))); }
			set { Marshal.WriteInt64(buffer, Check(index) * sizeof(double), BitConverter.DoubleToInt64Bits(value)); }
		}

		int Check(int index)
		{
			if (index < 0 || index >= count)
				throw new IndexOutOfRangeException();
			return index;
		}

		public static explicit operator PVoid(PDouble p) { return new PVoid { Pointer = p.buffer }; }
	}
}
