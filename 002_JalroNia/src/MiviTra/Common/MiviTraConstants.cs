/*
 * Two integer enums: a three-state value that adds NULL to FALSE and TRUE, and numbered codes for
 * connection, command, parameter, reader, transaction and distributed-transaction error
 * conditions.
 */
namespace MiviTra.Common
{
	internal enum CommonTertiary : int
	{
		/// <summary>
		/// These members are numbered implicitly: NULL is 0, FALSE 1 and TRUE 2, so
		/// default(CommonTertiary) is NULL rather than FALSE.
		/// </summary>
		NULL,
		FALSE,
		TRUE
	}

	internal enum CEMR : int
	{
		/// <summary>
		/// Codes run from 0 to 33 with no gaps, each written out.
		/// </summary>
		BAD_CONNECTION					= 0,
		OBJECT_DISPOSED					= 1,
		COLUMN_INDEX_OUT_OF_RANGE		= 2,
		TXN_NOT_ACTIVE					= 3,
		CONNECTION_ALREADY_OPEN			= 4,
		CANNOT_GENERATE_DELETE			= 5,
		CANNOT_GENERATE_UPDATE			= 6,
		CANNOT_UPDATE_JOIN				= 7,
		CANNOT_GENERATE_COMMAND			= 8,
		NEED_ADAPTER					= 9,
		READER_OPEN						= 10,
		INVALID_PARAMETER_DIRECTION		= 11,
		INVALID_PARAMETER_SOURCE		= 12,
		INVALID_PARAMETER_SIZE			= 13,
		INVALID_PARAMETER_DBTYPE		= 14,
		REQUIRED_ARGUMENT_WAS_NULL		= 15,
		CONNECTION_REQUIRED_TO_DERIVE_PARAMS = 16,
		INVALID_COLUMN_INDEX			= 17,
		READER_NOT_ON_ROW				= 18,
		CONNECTION_REQUIRED				= 19,
		TRANSACTION_REQUIRED			= 20,
		TRANSACTION_CONNECTION_MISMATCH	= 21,
		TRANSACTION_ZOMBIED				= 22,
		CMDTXT_NOT_INITIALIZED			= 23,
		CANNOT_GENERATE_UPDATE2			= 24,
		NO_DTC_LICENSE					= 25,
		NO_DTC_INSTALLATION				= 26,
		NO_DTC_TRANSACTION				= 27,
		ENLIST_FAILED					= 28,
		NO_DTC_SUPPORT_PLATFORM			= 29,
		ODBC_CALL_ESCAPE_NOT_SUPPORTED	= 30,
		CANNOT_USE_ARRAY_BINDING		= 31,
		CONNECTION_POOL_TIMEOUT			= 32,
		CONSTR_NOT_INITIALIZED			= 33,
	}
}
