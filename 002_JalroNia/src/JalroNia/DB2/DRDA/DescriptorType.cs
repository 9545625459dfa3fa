namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// Short-backed and sparse: 0x01, 0x4A, 0x4B, 0xBC and 0xBD have no name.
	/// </summary>
	internal enum DescriptorType: short
	{
		Type00 = (short)0x0000,

		Type02 = (short)0x0002,
		Type03 = (short)0x0003,
		Type04 = (short)0x0004,
		Type05 = (short)0x0005,
		Type06 = (short)0x0006,
		Type07 = (short)0x0007,
		Type08 = (short)0x0008,
		Type09 = (short)0x0009,
		Type0A = (short)0x000A,
		Type0B = (short)0x000B,
		Type0C = (short)0x000C,
		Type0D = (short)0x000D,
		Type0E = (short)0x000E,
		Type0F = (short)0x000F,

		Type10 = (short)0x0010,
		Type11 = (short)0x0011,
		Type12 = (short)0x0012,
		Type13 = (short)0x0013,
		Type14 = (short)0x0014,
		Type15 = (short)0x0015,
		Type16 = (short)0x0016,
		Type17 = (short)0x0017,
		Type18 = (short)0x0018,
		Type19 = (short)0x0019,
		Type1A = (short)0x001A,
		Type1B = (short)0x001B,
		Type1C = (short)0x001C,
		Type1D = (short)0x001D,
		Type1E = (short)0x001E,
		Type1F = (short)0x001F,

		Type20 = (short)0x0020,
		Type21 = (short)0x0021,
		Type22 = (short)0x0022,
		Type23 = (short)0x0023,
		Type24 = (short)0x0024,
		Type25 = (short)0x0025,
		Type26 = (short)0x0026,
		Type27 = (short)0x0027,
		Type28 = (short)0x0028,
		Type29 = (short)0x0029,
		Type2A = (short)0x002A,
		Type2B = (short)0x002B,
		Type2C = (short)0x002C,
		Type2D = (short)0x002D,
		Type2E = (short)0x002E,
		Type2F = (short)0x002F,

		Type30 = (short)0x0030,
		Type31 = (short)0x0031,
		Type32 = (short)0x0032,
		Type33 = (short)0x0033,
		Type34 = (short)0x0034,
		Type35 = (short)0x0035,
		Type36 = (short)0x0036,
		Type37 = (short)0x0037,
		Type38 = (short)0x0038,
		Type39 = (short)0x0039,
		Type3A = (short)0x003A,
		Type3B = (short)0x003B,
		Type3C = (short)0x003C,
		Type3D = (short)0x003D,
		Type3E = (short)0x003E,
		Type3F = (short)0x003F,

		Type40 = (short)0x0040,
		Type41 = (short)0x0041,
		Type42 = (short)0x0042,
		Type43 = (short)0x0043,
		Type44 = (short)0x0044,
		Type45 = (short)0x0045,
		Type46 = (short)0x0046,
		Type47 = (short)0x0047,
		Type48 = (short)0x0048,
		Type49 = (short)0x0049,

		Type4C = (short)0x004C,
		Type4D = (short)0x004D,
		Type4E = (short)0x004E,
		Type4F = (short)0x004F,

		/// <summary>
		/// This group comes before 0xBA to 0xC7 in the source, so the declaration order is not
		/// sorted by value.
		/// </summary>
		TypeC8 = (short)0x00C8,
		TypeC9 = (short)0x00C9,
		TypeCA = (short)0x00CA,
		TypeCB = (short)0x00CB,
		TypeCC = (short)0x00CC,
		TypeCD = (short)0x00CD,
		TypeCE = (short)0x00CE,
		TypeCF = (short)0x00CF,

		TypeBA = (short)0x00BA,
		TypeBB = (short)0x00BB,

		TypeBE = (short)0x00BE,
		TypeBF = (short)0x00BF,
		TypeC0 = (short)0x00C0,
		TypeC1 = (short)0x00C1,
		TypeC2 = (short)0x00C2,
		TypeC3 = (short)0x00C3,
		TypeC4 = (short)0x00C4,
		TypeC5 = (short)0x00C5,
		TypeC6 = (short)0x00C6,
		TypeC7 = (short)0x00C7
	}
}
