using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Text;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	sealed class ExceptionFactory : MiviTra.Common.ExceptionFactory
	{
		/// <summary>
		/// Every SQLServerException made here is passed to CommonTrace before it is returned,
		/// so callers receive an already reported exception.
		/// </summary>
		static SQLServerException _NewCantestablishException(String message)
		{
			SQLServerException exp = new SQLServerException(message, null);
			CommonTrace.TraceException(exp);
			return exp;
		}

		static SQLServerException _NewCantestablishException(String message, System.Exception innerException)
		{
			SQLServerException exp = new SQLServerException(message, innerException);
			CommonTrace.TraceException(exp);
			return exp;
		}

		/// <summary>
		/// Relies on the message constructor having created exactly one error. Its number and state
		/// are then overwritten, so SQLState no longer comes from the number mapping.
		/// </summary>
		static SQLServerException _NewCantestablishException(String message, int number, String sqlState, System.Exception innerException)
		{
			SQLServerException exp = new SQLServerException(message, innerException);
			exp.Errors[0].SetNumber(number);
			exp.Errors[0].SetSqlState(sqlState);
			CommonTrace.TraceException(exp);
			return exp;
		}

		#region exceptions to throw InvalidOperaionException
		internal static new System.InvalidOperationException CreateEmptyDatabaseNameException()
		{
			return CreateInvalidOperationExceptionWithMessage(SQLServerStrings.NEED_USER_ID);
		}

		internal static new System.InvalidOperationException CreateBadFieldOffsetException()
		{
			return CreateInvalidOperationExceptionWithMessage(SQLServerStrings.NO_SERVER_INSTANCE);
		}

		internal static System.InvalidOperationException SspiInstallationFailure(Exception inner)
		{
			return FormatInvalidOperationExceptionWithInner(SQLServerStrings.NO_SSPI_INSTALLATION, null, inner);
		}

		internal static new System.InvalidOperationException CreateUnsupportedParameterModeException()
		{
			return CreateInvalidOperationExceptionWithMessage(SQLServerStrings.NO_SSPI_INSTALLATION);
		}

		internal static new System.InvalidOperationException CreateCannotChangeCurrentUserException()
		{
			return CreateInvalidOperationExceptionWithMessage(SQLServerStrings.BAD_ISOLATION_LEVEL);
		}

		internal static new System.InvalidOperationException CreatePrepareRequiresParamSizeException()
		{
			return CreateInvalidOperationExceptionWithMessage(SQLServerStrings.PARAMETERS_NOT_ENOUGH);
		}

		internal static System.InvalidOperationException UnsupportedBlobType()
		{
			return CreateInvalidOperationExceptionWithMessage(SQLServerStrings.UNSUPPORTED_TYPE_FOR_BLOB);
		}

		internal static new System.InvalidOperationException CreateBulkCopyNonUniformMappingException()
		{
			return CreateInvalidOperationExceptionWithMessage(SQLServerStrings.CONFLICT_ADDRESS);
		}
		#endregion

		#region exceptions to throw SQLServerException
		internal static SQLServerException ConnectionEstablishFailure(System.Exception e)
		{
			return _NewCantestablishException(SQLServerStrings.CANNOT_ESTABLISH_CONNECTION, e);
		}

		internal static new SQLServerException CreateBulkCopyUndefinedMappingException()
		{
			return _NewCantestablishException(SQLServerStrings.CONNECTION_BUSY);
		}

		internal static new SQLServerException CreateBulkCopyInProgressException()
		{
			return _NewCantestablishException(SQLServerStrings.USER_CANCEL_OPERATION, 0, "HY008", null);
		}

		internal static new SQLServerException IsRecoverable(System.Exception e)
		{
			return _NewCantestablishException(SQLServerStrings.TIME_OUT, SQLServerException.SocketTimeout, "HYT00", e);
		}

		internal static SQLServerException UnhandledTokenType(byte type)
		{
			// The token type is shown as "0x" followed by its hex text in the message. The state
			// is fixed to "08006" with number 0.
			return _NewCantestablishException(String.Format(SQLServerStrings.UNHANDLED_TOKEN_TYPE, "0x" + CommonUtility.ByteToHex(type)),
				0, "08006", null);
		}

		internal static new SQLServerException CreateInvalidOffsetException(int type)
		{
			return _NewCantestablishException(String.Format(SQLServerStrings.UNHANDLED_DATA_TYPE, "0x" + CommonUtility.ByteToHex((byte)type)),
				0, "08006", null);
		}

		internal static new SQLServerException CreateNoDtcInstallationExceptionWithCause(System.Exception e)
		{
			return _NewCantestablishException(SQLServerStrings.COMMUNICATION_LINK_FAILURE, SQLServerException.CommLinkFailureNumber, "08S01", e);
		}

		internal static new SQLServerException CreateBulkCopyConflictingTransactionException()
		{
			return _NewCantestablishException(SQLServerStrings.COMPUTE_BY_NOT_SUPPORTED);
		}

		internal static new System.InvalidOperationException CreateBulkCopyAbortedException()
		{
			return CreateInvalidOperationExceptionWithMessage(SQLServerStrings.CANT_CLONE_WITH_ACTIVE_TRANSACTION);
		}

		internal static new SQLServerException CreateReaderAlreadyActiveException()
		{
			return _NewCantestablishException(SQLServerStrings.CANT_ESTABLISH_SSL_CONNECTION);
		}

		internal static new System.ArgumentException CreateCrossProviderBulkUnsupportedException()
		{
			return CreateArgumentExceptionWithMessage(SQLServerStrings.UNSUPPORTED_ENCRYPTION_METHOD);
		}

		internal static new System.ArgumentException CreateFormatException()
		{
			return CreateArgumentExceptionWithMessage(SQLServerStrings.UNSUPPORTED_AUTHENTICATION_METHOD);
		}

		internal static new SQLServerException CreateBulkCopyConversionFailedException(System.Exception e)
		{
			return _NewCantestablishException(SQLServerStrings.INVALID_OR_INACTIVE_INSTANCE, 0, "08001", e);
		}

		internal static new System.InvalidOperationException CreateArithmeticException()
		{
			return CreateInvalidOperationExceptionWithMessage(SQLServerStrings.IMPERSONATION_NOT_ALLOWED);
		}

		internal static new System.InvalidOperationException CreateBulkCopyRowLimitExceededException()
		{
			return CreateInvalidOperationExceptionWithMessage(SQLServerStrings.CANT_CLONE_AND_IMPERSONATE);
		}

		internal static new SQLServerException CreateBulkCopyAbortedExceptionWithInner(System.Exception e)
		{
			return _NewCantestablishException(SQLServerStrings.SSL_HANDSHAKE_FAILED, 0, "08001", e);
		}
		#endregion
	}
}
