namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// Each non-nullable type has an even value, and its nullable twin (N prefix) is that value
	/// plus one, e.g. I4 = 2, NI4 = 3. The low bit can therefore serve as the nullable flag, so new
	/// pairs must keep this even/odd layout.
	/// </summary>
	internal enum DRDAType: short
	{
		UNK = (short)0,
		I4	= (short)2,	NI4     = (short)3,	I2	= (short)4,
		NI2	= (short)5,	I1	= (short)6,	NI1	= (short)7,
		BF16	= (short)8,	NBF16	= (short)9,	BF8	= (short)10,
		NBF8	= (short)11,	BF4	= (short)12,	NBF4	= (short)13,
		FD	= (short)14,	NFD	= (short)15, 	ZD	= (short)16,
		NZD	= (short)17,	N	= (short)18,	NN	= (short)19,
		RSL	= (short)20,	NRSL	= (short)21,	I8	= (short)22,
		NI8	= (short)23,	OBL	= (short)24,	NOBL	= (short)25,
		OCL	= (short)26,	NOCL	= (short)27,	OCDL	= (short)28,
		NOCDL	= (short)29,	RI	= (short)30,	NRI	= (short)31,
		D	= (short)32,	ND	= (short)33,	T	= (short)34,
		NT	= (short)35,	TS	= (short)36,	NTS	= (short)37,
		FB	= (short)38,	NFB	= (short)39,	VB	= (short)40,
		NVB	= (short)41,	LVB	= (short)42,	NLVB	= (short)43,
		NTB	= (short)44,	NNTB	= (short)45,	NTCS	= (short)46,
		NNTCS	= (short)47,	FCS	= (short)48,	NFCS	= (short)49,
		VCS	= (short)50,	NVCS	= (short)51,	LVCS	= (short)52,
		NLVCS	= (short)53,	FCD	= (short)54,	NFCD	= (short)55,
		VCD	= (short)56,	NVCD	= (short)57,	LVCD	= (short)58,
		NLVCD	= (short)59,	FCM	= (short)60,	NFCM	= (short)61,
		VCM	= (short)62,	NVCM	= (short)63,	LVCM	= (short)64,
		NLVCM	= (short)65,	NTM	= (short)66,	NNTM	= (short)67,
		PLB	= (short)68,	NPLB	= (short)69,	PLS	= (short)70,
		NPLS	= (short)71,	PLM	= (short)72,	NPLM	= (short)73,
		DLS	= (short)76,	NDLS	= (short)77,	DLM	= (short)78,
		/// <summary>
		/// The OB..NOCM group starts at 200 but follows the same even/odd pairing, e.g. OCS = 202,
		/// NOCS = 203.
		/// </summary>
		NDLM	= (short)79,	OB	= (short)200,	NOB	= (short)201,
		OCS	= (short)202,	NOCS	= (short)203,	OCD	= (short)204,
		NOCD	= (short)205,	OCM	= (short)206,	NOCM	= (short)207,
	}
}
