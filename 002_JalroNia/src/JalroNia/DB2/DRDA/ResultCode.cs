/*
 * Int-backed result codes with non-negative members first and negative ones last; gaps such as 1,
 * 2, 11 and 12 have no name.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum ResultCode
	{
		XA_OK = 0,
		XA_RDONLY = 3,

		XA_RETRY = 4,
		XA_HEURMIX = 5,
		XA_HEURRB = 6,
		XA_HEURCOM = 7,
		XA_HEURHAZ = 8,

		XA_NOMIGRATE = 9,
		XA_RETRY_COMMFAIL = 10,

		XA_TWOPHASE = 13,


		XA_LCSNOTSUPP = 99,
		XA_RBROLLBACK = 100,
		XA_RBCOMMFAIL = 101,
		XA_RBDEADLOCK = 102,
		XA_RBINTEGRITY = 103,

		XA_RBTIMEOUT = 106,
		XA_NODISSOCIATE = 108,

		/// <summary>
		/// Members below zero start here; casting -1 or -2 gives an unnamed value.
		/// </summary>
		XAER_RMERR = -3,
		XAER_NOTA = -4,
		XAER_INVAL = -5,
		XAER_PROTO = -6,
		XAER_RMFAIL = -7,
		XAER_DUPID = -8,
		XAER_OUTSIDE = -9
	}
}
