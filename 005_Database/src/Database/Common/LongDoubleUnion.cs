using System.Runtime.InteropServices;

namespace Database.Common
{
	/// <summary>
	/// Overlays a 64-bit integer and a double in the same memory.
	/// </summary>
	[ StructLayout(LayoutKind.Explicit) ] 
	internal struct LongDoubleUnion 
	{
		// Size of a double and an int64 is the same
		// so the 'AsLong' item is in the same memory location as
		// the 'AsDouble'.
		[ FieldOffset(0) ] internal long AsLong;
		/// <summary>
		/// Writing AsLong and reading AsDouble reinterprets the same eight bytes, giving the raw
		/// bit pattern with no numeric conversion.
		/// </summary>
		[ FieldOffset(0) ] internal double AsDouble;
	}
}
