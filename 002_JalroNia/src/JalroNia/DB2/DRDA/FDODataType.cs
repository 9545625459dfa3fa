/*
 * Assigns byte codes to data type names; each member whose name is another member's name with a
 * leading N is that value plus 128, so only the high bit differs, as BYTES = 1 and NBYTES = 129.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum FDODataType: byte
	{
		UNK = (byte)0,	BYTES	= (byte)1,	NBYTES	=(byte)129,
		VBYTES	=(byte)2,	NVBYTES	=(byte)130,
		/// <summary>
		/// NTBYTES already begins with N, so its plus-128 partner is NNTBYTES at 131.
		/// </summary>
		NTBYTES	=(byte)3,	NNTBYTES=(byte)131,
		SBYTES	=(byte)7,	NSBYTES	=(byte)135,
		CHAR	=(byte)16,	NCHAR	=(byte)144,
		VCHAR	=(byte)17,	NVCHAR	=(byte)145,
		NTCHAR	=(byte)20,	NNTCHAR	=(byte)148,
		SCHAR	=(byte)25,	NSCHAR	=(byte)153,
		UINT	=(byte)34,	NUINT	=(byte)162,
		INT	=(byte)35,	NINT	=(byte)163,
		LEINT	=(byte)36,	NLEINT	=(byte)164,
		DEC	=(byte)48,	NDEC	=(byte)176,
		SBINFIXED=(byte)49,	NSBINFIXED=(byte)177,
		NUMCHAR	=(byte)50,	NNUMCHAR=(byte)178,
		ZONED	=(byte)51,	NZONED	=(byte)179,
		UDEC	=(byte)52,	NUDEC=(byte)180,
		COB2ZONED=(byte)53,	NCOB2ZONED=(byte)181,
		HEXFLOAT=(byte)64,	NHEXFLOAT=(byte)192,
		LEIEEEFLOAT=(byte)71,	NLEIEEEFLOAT=(byte)199,
		IEEEFLOAT=(byte)72,	NIEEEFLOAT=(byte)200,
		VAXFLOAT=(byte)73,	NVAXFLOAT=(byte)201,
		GENBYTES=(byte)80,	NGENBYTES=(byte)208,
		GENCHAR	=(byte)81,	NGENCHAR=(byte)209,
	}
}
