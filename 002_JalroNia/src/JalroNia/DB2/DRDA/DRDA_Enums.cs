/*
 * Fixed numeric codes for DRDA protocol fields, one enum per field. Each enum sets its underlying
 * integer type, so a cast gives a number of exactly that width. Every value is written out, so
 * reordering members changes no code, and gaps in a sequence stay as listed.
 */
namespace JalroNia.DB2.DRDA
{
	internal enum DRDAAtmInd : short
	{
		ATOMIC				= 0,
		NONATOMIC			= 1
	};

	internal enum DRDABoolean : byte
	{
		/// <summary>
		/// This boolean is a one-byte code with FALSE at 0xF0 and TRUE at 0xF1, so casting 0 or 1
		/// to it gives an unnamed value.
		/// </summary>
		FALSE				= 0xF0,
		TRUE				= 0xF1,
	};

	internal enum DRDAPrepareKeepOption : byte
	{
	    /// <summary>
	    /// FALSE shares the byte 0xF0 with DRDABoolean.FALSE, so both produce the same byte.
	    /// </summary>
	    FALSE               = 0xF0,
		KEEP_COMMIT_ONLY	= 0xF1,
		KEEP_ROLLBACK_ONLY	= 0xF2,
		KEEP_BOTH			= 0xF3
	};
	
	internal enum DRDAQrySnsAttrib : short
	{
		QRYUNK				= 0,
		QRYINS				= 1,
		QRYSNSSTC			= 2,
		QRYSNSDYN			= 3
	};
	
	internal enum DRDAQryUpdAttrib : short
	{
		QRYUNK				= 0,
		QRYRDO				= 1,
		QRYDEL				= 2,
		/// <summary>
		/// QRYUPD is 4, not 3, so these codes are not consecutive.
		/// </summary>
		QRYUPD				= 4
	};
	
	internal enum DRDAQueryProtocolType : short
	{
		LIMIT_BLOCK			= 0x2417,
		FIXED_ROW			= 0x2418
	};
	
	internal enum DRDAResultType : short
	{
		RESULT_TYPE_UNKNOWN	 = 0,
		RESULT_NO_MORE_RESULTS = 1,
		RESULT_RESULTSET	 = 2,
		RESULT_ROWS_AFFECTED = 3
	};
	
	internal enum DRDASecMec : short
	{
		UNKNOWN				= 0,
		DCESEC				= 1,
		/// <summary>
		/// Value 2 has no member here, so casting 2 gives an unnamed DRDASecMec.
		/// </summary>
		USRIDPWD			= 3,
		USRIDONL			= 4,
		USRIDNWPWD			= 5,
		USRSBSPWD			= 6,
		USRENCPWD			= 7,
		USRSSBPWD			= 8,
		EUSRIDPWD			= 9,
		EUSRIDNWPWD			= 10,
		KERSEC				= 11,
		EUSRIDDTA			= 12,
		EUSRPWDDTA			= 13,
		EUSRNPWDDTA			= 14,
		PLGIN				= 15
	}

	internal enum DRDASecRc : short
	{
		OK					= 0,
		SECMECINV			= 1,
		DCEINFSTAT			= 2,
		DCERTYERR			= 3,
		DCEERR				= 4,
		GSSINFSTAT			= 5,
		GSSRTYERR			= 6,
		GSSERR				= 7,
		LSSINFSTAT			= 8,
		LSSRTYERR			= 9,
		LSSERR				= 10,
		SECTKNMISS			= 11,
		/// <summary>
		/// Values 12 and 13 are skipped here, and 17 further down.
		/// </summary>
		PASSEXP				= 14,
		PASSINV				= 15,
		PASSMISS			= 16,
		USRIDMISS			= 18,
		USRIDINV			= 19,
		USRIDREV			= 20,
		NPASSINV			= 21,
		PLGINAUTHFAIL		= 22,
		GSSINVCRED			= 23,
		GSSCREDEXP			= 24
	}
	/// <summary>
	/// Unlike the other enums in this file, this one keeps the default int underlying type.
	/// </summary>
	internal enum DRDASectionState
	{
		SECTION_FREE		= 0,
		SECTION_IN_USE		= 1,
		SECTION_MARKED_FOR_CLOSE = 2
	}
	
	internal enum DRDASqldaType : byte
	{
		STANDARD_OUTPUT_SQLDA		= 0, 
		STANDARD_INPUT_SQLDA		= 1,
		LIGHT_OUTPUT_SQLDA			= 2, 
		LIGHT_INPUT_SQLDA			= 3,
		EXTENDED_OUTPUT_SQLDA		= 4, 
		EXTENDED_INPUT_SQLDA		= 5
	}
	
	internal enum DRDAStaticStmtType : short
	{
		/// <summary>
		/// Codes start at 3, so default(DRDAStaticStmtType) is 0 and matches no member.
		/// </summary>
		READ_CLOB					= 3,
		READ_CLOB_LENGTH			= 4,
		READ_BLOB					= 5,
		READ_BLOB_LENGTH			= 6,
		READ_DBCLOB					= 7,
		READ_DBCLOB_LENGTH			= 8
	};
	
	internal enum DRDASyncType : sbyte
	{
		NONE						= 0,
		PREPARE_TO_COMMIT			= 1,
		MIGRATE_TO_RESYNC_SERVER	= 2,
		UOW_COMMITED				= 3,
		UOW_ROLLEDBACK				= 4,
		REQUEST_TO_COMMIT_UOW		= 5,
		FORGET_UOW					= 6,
		REQUEST_LOG_INFO			= 8,
		NEW_UOW						= 9,
		MIGRATED_RESYNC				= 10,
		END_ASSOC_WITH_UOW			= 11,
		LIST_XIDS_TO_RECOVER		= 12
	};
	
	internal enum DRDATypDefNam : short
	{
		QTDSQL370					= 0,
		QTDSQL400					= 1,
		QTDSQLX86					= 2,
		QTDSQLASC					= 3,
		QTDSQLVAX					= 4,
		QTDSQLJVM					= 5
	};
}
