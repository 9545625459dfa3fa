/*
 * Overlays numeric types on the same eight bytes, so a value written as one type can be read as
 * another or byte by byte.
 */
namespace JalroNia.DB2
{
	using System;

	using System.Runtime.InteropServices;
	
	[StructLayout(LayoutKind.Explicit)]
	internal struct ValueUnion
	{
		/// <summary>
		/// Every typed field starts at offset 0, so writing Short changes only bytes 0 and 1 and
		/// leaves bytes 2 to 7 unchanged.
		/// </summary>
		[FieldOffset( 0)] internal bool  		  Bool;
		[FieldOffset( 0)] internal byte  		  Byte;
		[FieldOffset( 0)] internal sbyte 		  SByte;
		[FieldOffset( 0)] internal short 		  Short;
		[FieldOffset( 0)] internal ushort		  UShort;
		[FieldOffset( 0)] internal int   		  Int;
		[FieldOffset( 0)] internal uint  	   	  UInt;
		[FieldOffset( 0)] internal long  	 	  Long;
		[FieldOffset( 0)] internal ulong 	   	  ULong;
		[FieldOffset( 0)] internal float 		  Float;
		[FieldOffset( 0)] internal double		  Double;
	
		/// <summary>
		/// RawByte aliases Byte; Byte1 to Byte7 follow in memory order, so on a little-endian
		/// machine Int = 0x01020304 gives RawByte 0x04 and Byte3 0x01.
		/// </summary>
		[FieldOffset( 0)] internal byte RawByte;
		[FieldOffset( 1)] internal byte Byte1;
		[FieldOffset( 2)] internal byte Byte2;
		[FieldOffset( 3)] internal byte Byte3;
		[FieldOffset( 4)] internal byte Byte4;
		[FieldOffset( 5)] internal byte Byte5;
		[FieldOffset( 6)] internal byte Byte6;
		[FieldOffset( 7)] internal byte Byte7;
	}
}
