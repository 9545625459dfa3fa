/*
 * Groups the integer codes used on the Net8 wire: packet types, function codes for requests,
 * operation bytes for JTA transaction calls, and data type codes. The class is sealed and holds
 * only const members, so each value is compiled into the code that uses it; changing a number here
 * changes what callers send or compare once they are rebuilt.
 */
using System;

namespace JalroNia.Oracle.Wire
{
/*
** Description: 
**	This class is defines information to be exchanged with Oracle Net8 protocol.
*/
	sealed class OracleNet8Define 
	{
	/*
	** Description:
	**		Package Type Constants
	*/
///////////////////////////////////////
	internal const string footprint = "$Revision:   1.14  $";
////////////////////////////////
		internal const int NSPTCN = 1;                 // connect 			   
		/// <summary>
		/// Packet type codes skip 8, 10 and 15 to 18, so a value in those gaps matches none of
		/// these names.
		/// </summary>
		internal const int NSPTAC = 2;                 // accept
		internal const int NSPTAK = 3;                 // acknowledge
		internal const int NSPTRF = 4;                 // refuse
		internal const int NSPTRD = 5;                 // redirect	   
		internal const int NSPTDA = 6;                 // data
		internal const int NSPTNL = 7;                 // null	   
		internal const int NSPTAB = 9;                 // abort
		internal const int NSPTRS = 11;                // resend
		internal const int NSPTMK = 12;                // marker
		internal const int NSPTAT = 13;                // attention		   
		internal const int NSPTCNL = 14;               // cancel		   
		internal const int NSPTHI = 19;                // high


	//
	// Function Type Constants
	//			   
		internal const int FUN_O3LOGA		= 82;		// logoff with authentication
		/// <summary>
		/// Function codes are neither in numeric order nor contiguous, so they must be matched by
		/// name, not by position; every value in this group is distinct.
		/// </summary>
		internal const int FUN_O3LOGON	= 81;		// login with authentication
		internal const int FUN_OOPEN		= 2;		// open
		internal const int FUN_OFETCH		= 5;		// fetch	
		internal const int FUN_OCLOSE		= 8;		// close 
		internal const int FUN_OLOGOFF	= 9;		// logoff
		internal const int FUN_OCOMON		= 12;		// commit on
		internal const int FUN_OCOMOFF	= 13;		// commit off
		internal const int FUN_OCOMMIT	= 14;		// commit
		internal const int FUN_OROLLBACK	= 15;		// rollback
		internal const int FUN_OCANCEL	= 20;		// cancel
		internal const int FUN_OVERSION	= 59;		// version
		internal const int FUN_OALL7		= 71;		// all7
		internal const int FUN_OALL8		= 94;		// all8
		internal const int FUN_ODNY		= 98;		// do nothing
		internal const int FUN_OLOBOPS	= 96;		// lob ops
		internal const int FUN_OAUTHENTICATE_GETENCRYPTIONKEY	= 118;		// OAUTHENTICATE_GETENCRYPTIONKEY
		internal const int FUN_OAUTHENTICATE_LOGON	= 115;		// OAUTHENTICATE_LOGIN
		internal const int FUN_OJTASTARTEND	= 103;      //JTAStartEnd
		internal const int FUN_OJTATRAN	    = 104;
		internal const int FUN_ORPC		= 67;

		/// <summary>
		/// Operation codes overlap: START and COMMIT are both 1, ROLLBACK and END are both 2, so
		/// the value alone cannot tell these names apart, and one switch statement cannot list both
		/// names of a pair as cases.
		/// </summary>
		internal const byte JTA_OP_START  = 1;
		internal const byte JTA_OP_COMMIT = 1;
		internal const byte JTA_OP_ROLLBACK = 2;
		internal const byte JTA_OP_END    = 2;
		internal const byte JTA_OP_PREPARE    = 3;
		internal const byte JTA_OP_FORGET    = 5;

	//
	// Oracle Data Type Constants
	//
		internal const int ORA_FIXED_CHAR               = 999;  /* should not exceed 999 */
		/// <summary>
		/// Most type codes are small, but 998, 999 and 2007 exceed 255, so one unsigned byte cannot
		/// hold every code in this group.
		/// </summary>
		internal const int ORA_CHAR         = 96;
		internal const int ORA_AVC          = 97;
		internal const int ORA_VARCHAR      =  1;
		internal const int ORA_LONG         =  8;
		internal const int ORA_NUMBER       =  2;
		internal const int ORA_BINARY_INT   =  3;
		internal const int ORA_VARNUM       =  6;
		internal const int ORA_RAW          = 23; 
		internal const int ORA_VBI          = 15; 
		internal const int ORA_LONG_RAW     = 24; 
		internal const int ORA_ROWID        = 104;
		/// <summary>
		/// Similar names carry different values, such as ORA_ROWID2 (11) against ORA_ROWID (104)
		/// and ORA_RSET (116) against ORA_RESULT_SET (102), so choosing the wrong one sends a
		/// different code.
		/// </summary>
		internal const int ORA_ROWID2      = 11;
		internal const int ORA_RESULT_SET   = 102;
		internal const int ORA_RSET         = 116;
		internal const int ORA_DATE         = 12;
		internal const int ORA_BLOB         = 113;
		internal const int ORA_CLOB         = 112; 
		internal const int ORA_BFILE        = 114; 
		internal const int ORA_NAMED_TYPE   = 109; 
		internal const int ORA_BINARY_FLOAT  = 100; 
		internal const int ORA_BINARY_DOUBLE = 101; 
		internal const int ORA_REF_TYPE     = 111;
		internal const int ORA_TIMESTAMP    = 180;
		internal const int ORA_TIMESTAMPTZ  = 181;
		internal const int ORA_TIMESTAMPLTZ = 231;
		internal const int ORA_PLSQL_RECORD = 250;
		internal const int ORA_PLSQL_TABLE  = 251;
		internal const int ORA_PLSQL_BOOLEAN  = 252;    
		internal const int ORA_XMLTYPE		= 2007;
		internal const int ORA_PLSQL_INDEX_TABLE = 998;

	}	
}
