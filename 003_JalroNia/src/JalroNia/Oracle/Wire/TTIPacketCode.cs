namespace JalroNia.Oracle.Wire
{
	/// <summary>
	/// Byte-sized codes; the values are not contiguous, so check a value before casting a raw byte
	/// to this type.
	/// </summary>
	internal enum TTIPacketCode : byte
	{
		TTIPRO   =  1,
		TTIDTY   =  2,
		TTIFUN   =  3,
		TTIOER   =  4,
		TTIRXH   =  6,
		TTIRXD   =  7,
		TTIRPA   =  8,
		TTISTA   =  9,
		TTIIOV   = 11,
		TTIUDS   = 12,
		TTIOAC   = 13,
		TTILOBD  = 14,
		TTIDCB   = 16,
		TTISCV   = 21,
		TTICWARN = 15,

		TTIANO = 222,

		// These are just mnemonics. They do not indicate an actual protocol code.
		NOERROR = 128,
		NODATA = 129
	}
}
