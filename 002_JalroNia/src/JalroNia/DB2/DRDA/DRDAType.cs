/*
 * Assigns short codes to DRDA data type names; each member whose name is another member's name
 * with a leading N sits one above it, as NI4 = 3 after I4 = 2.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum DRDAType: short
	{
		UNK = 0,
		I4	= 2,	NI4     = 3,	I2	= 4,
		NI2	= 5,	I1	= 6,	NI1	= 7,
		BF16	= 8,	NBF16	= 9,	BF8	= 10,
		NBF8	= 11,	BF4	= 12,	NBF4	= 13,
		FD	= 14,	NFD	= 15, 	ZD	= 16,
		NZD	= 17,	N	= 18,	NN	= 19,
		RSL	= 20,	NRSL	= 21,	I8	= 22,
		NI8	= 23,	OBL	= 24,	NOBL	= 25,
		OCL	= 26,	NOCL	= 27,	OCDL	= 28,
		NOCDL	= 29,	RI	= 30,	NRI	= 31,
		D	= 32,	ND	= 33,	T	= 34,
		NT	= 35,	TS	= 36,	NTS	= 37,
		FB	= 38,	NFB	= 39,	VB	= 40,
		NVB	= 41,	LVB	= 42,	NLVB	= 43,
		NTB	= 44,	NNTB	= 45,	NTCS	= 46,
		NNTCS	= 47,	FCS	= 48,	NFCS	= 49,
		VCS	= 50,	NVCS	= 51,	LVCS	= 52,
		NLVCS	= 53,	FCD	= 54,	NFCD	= 55,
		VCD	= 56,	NVCD	= 57,	LVCD	= 58,
		NLVCD	= 59,	FCM	= 60,	NFCM	= 61,
		VCM	= 62,	NVCM	= 63,	LVCM	= 64,
		NLVCM	= 65,	NTM	= 66,	NNTM	= 67,
		PLB	= 68,	NPLB	= 69,	PLS	= 70,
		NPLS	= 71,	PLM	= 72,	NPLM	= 73,
		/// <summary>
		/// No member takes 74 or 75, and after 79 the codes jump to 200.
		/// </summary>
		DLS	= 76,	NDLS	= 77,	DLM	= 78,
		NDLM	= 79,	OB	= 200,	NOB	= 201,
		OCS	= 202,	NOCS	= 203,	OCD	= 204,
		NOCD	= 205,	OCM	= 206,	NOCM	= 207,
	}
}
