/*
 * Short-backed descriptor codes whose names spell their own hexadecimal value, so TypeC8 is
 * 0x00C8, that is 200. The set has holes: 0x01, 0x4A, 0x4B, 0xBC, 0xBD and 0x50 through 0xB9 have
 * no member.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum DescriptorType: short
	{
		/// <summary>
		/// Type00 is zero, so a default or uninitialized DescriptorType equals it.
		/// </summary>
		Type00 = 0x0000,

		Type02 = 0x0002,
		Type03 = 0x0003,
		Type04 = 0x0004,
		Type05 = 0x0005,
		Type06 = 0x0006,
		Type07 = 0x0007,
		Type08 = 0x0008,
		Type09 = 0x0009,
		Type0A = 0x000A,
		Type0B = 0x000B,
		Type0C = 0x000C,
		Type0D = 0x000D,
		Type0E = 0x000E,
		Type0F = 0x000F,

		Type10 = 0x0010,
		Type11 = 0x0011,
		Type12 = 0x0012,
		Type13 = 0x0013,
		Type14 = 0x0014,
		Type15 = 0x0015,
		Type16 = 0x0016,
		Type17 = 0x0017,
		Type18 = 0x0018,
		Type19 = 0x0019,
		Type1A = 0x001A,
		Type1B = 0x001B,
		Type1C = 0x001C,
		Type1D = 0x001D,
		Type1E = 0x001E,
		Type1F = 0x001F,

		Type20 = 0x0020,
		Type21 = 0x0021,
		Type22 = 0x0022,
		Type23 = 0x0023,
		Type24 = 0x0024,
		Type25 = 0x0025,
		Type26 = 0x0026,
		Type27 = 0x0027,
		Type28 = 0x0028,
		Type29 = 0x0029,
		Type2A = 0x002A,
		Type2B = 0x002B,
		Type2C = 0x002C,
		Type2D = 0x002D,
		Type2E = 0x002E,
		Type2F = 0x002F,

		Type30 = 0x0030,
		Type31 = 0x0031,
		Type32 = 0x0032,
		Type33 = 0x0033,
		Type34 = 0x0034,
		Type35 = 0x0035,
		Type36 = 0x0036,
		Type37 = 0x0037,
		Type38 = 0x0038,
		Type39 = 0x0039,
		Type3A = 0x003A,
		Type3B = 0x003B,
		Type3C = 0x003C,
		Type3D = 0x003D,
		Type3E = 0x003E,
		Type3F = 0x003F,

		Type40 = 0x0040,
		Type41 = 0x0041,
		Type42 = 0x0042,
		Type43 = 0x0043,
		Type44 = 0x0044,
		Type45 = 0x0045,
		Type46 = 0x0046,
		Type47 = 0x0047,
		Type48 = 0x0048,
		Type49 = 0x0049,

		/// <summary>
		/// Type4A and Type4B are skipped; casting such an unlisted short yields an unnamed value
		/// for which Enum.IsDefined returns false and ToString prints the number.
		/// </summary>
		Type4C = 0x004C,
		Type4D = 0x004D,
		Type4E = 0x004E,
		Type4F = 0x004F,

		/// <summary>
		/// The C8 to CF block precedes BA to C7 in source; declaration order does not affect
		/// values, and Enum.GetValues returns them sorted by value.
		/// </summary>
		TypeC8 = 0x00C8,
		TypeC9 = 0x00C9,
		TypeCA = 0x00CA,
		TypeCB = 0x00CB,
		TypeCC = 0x00CC,
		TypeCD = 0x00CD,
		TypeCE = 0x00CE,
		TypeCF = 0x00CF,

		TypeBA = 0x00BA,
		TypeBB = 0x00BB,

		TypeBE = 0x00BE,
		TypeBF = 0x00BF,
		TypeC0 = 0x00C0,
		TypeC1 = 0x00C1,
		TypeC2 = 0x00C2,
		TypeC3 = 0x00C3,
		TypeC4 = 0x00C4,
		TypeC5 = 0x00C5,
		TypeC6 = 0x00C6,
		TypeC7 = 0x00C7
	}
}
