/*
 * Builds the exceptions for the Oracle provider, one static method per error condition; none of
 * them throws. Methods returning OracleException go through CreateException, which prefixes a
 * nonzero error code to the message and passes the exception to Tracer. The other methods hand a
 * resource string from OracleStrings to helpers on the ExceptionFactory base. CreateTnsError
 * chooses its resource key at run time from the error number.
 */
using System;
using System.Data.Common;
using System.Resources;
using MiviTra.Common;
using JalroNia.Oracle.Wire;

namespace JalroNia.Oracle
{
	internal class OracleExceptionFactory : ExceptionFactory
	{
        /// <summary>
        /// Error code shared by both communication-link failure builders, so their messages read
        /// [3113] followed by the resource text.
        /// </summary>
        internal const int EndOfFileErrorCode = 3113;

        /// <summary>
        /// The class has only static members, and this private constructor keeps it from being
        /// instantiated.
        /// </summary>
        private OracleExceptionFactory()
		{
		}

		/// <summary>
		/// Example: errorCode 1013 turns message M into [1013] M, formatted with the invariant
		/// culture, while errorCode 0 leaves M unchanged. Tracing happens here, before the caller
		/// decides whether to throw.
		/// </summary>
		private static OracleException CreateException(string message, int errorCode, int errorPosition, int cursorNumber, string sqlState, System.Exception innerException)
		{
			if (errorCode != 0)
			{
				message = string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0}] {1}", new object[]
				{
					errorCode,
					message
				});
			}
            OracleException dbException = new OracleException(message, errorCode, errorPosition, cursorNumber, sqlState, innerException);
			Tracer.TraceException(dbException);
			return dbException;
		}
		/// <summary>
		/// Fixes error position 0 and cursor -1, with no SQL state and no inner exception.
		/// </summary>
		private static OracleException CreateWithErrorCode(string message, int errorCode)
		{
			return OracleExceptionFactory.CreateException(message, errorCode, 0, -1, null, null);
		}

		/// <summary>
		/// Uses error code 0, so the message gets no bracketed prefix and only the SQL state marks
		/// the failure.
		/// </summary>
		private static OracleException CreateWithSqlState(string message, string sqlState)
		{
			return OracleExceptionFactory.CreateException(message, 0, 0, -1, sqlState, null);
		}

		/// <summary>
		/// Same as CreateWithErrorCode, but keeps the causing exception as the inner exception.
		/// </summary>
		private static OracleException CreateWithErrorCodeAndInner(string message, int errorCode, System.Exception innerException)
		{
			return OracleExceptionFactory.CreateException(message, errorCode, 0, -1, null, innerException);
		}

		internal static OracleException NumericOverflowError()
		{
			// Wire-level overflow, protocol and password-encryption errors share SQL state 08S01
			// and have no error code.
			return  OracleExceptionFactory.CreateWithSqlState(OracleStrings.TTC_NUMERIC_OVERFLOW, "08S01");
		}

		internal static OracleException Net8ProtocolError()
		{
			return  OracleExceptionFactory.CreateWithSqlState(OracleStrings.NET8_PROTOCOL_ERROR, "08S01");
		}

		internal static OracleException WireProtocolVersionNotSupportedForServer()
		{
			// Uses SQL state 08000, unlike the 08S01 of the neighbouring wire errors.
			return OracleExceptionFactory.CreateWithSqlState(OracleStrings.WIRE_PROTOCOL_VERSION_NOT_SUPPORTED_FOR_SERVER, "08000");
		}

		internal static System.InvalidOperationException WireProtocolVersionNotSupportedForAuthentication()
		{
			// Returns a plain InvalidOperationException from the base helper, so there is no code
			// prefix and no Tracer call here; the same holds for every builder below that does not
			// return OracleException.
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.WIRE_PROTOCOL_VERSION_NOT_SUPPORTED_FOR_AUTHENTICATION_METHOD);
		}

		internal static OracleException Net8PasswordEncryptionError()
		{
			return OracleExceptionFactory.CreateWithSqlState(OracleStrings.NET8_PWDENCRYPTION_ERROR, "08S01");
		}

		internal static System.InvalidOperationException BadIsolationLevelError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.ORACLE_BAD_ISOLATION_LEVEL);
		}

		internal static System.InvalidOperationException ParameterCountMismatchError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.ORACLE_PARAMETER_COUNT_MISMATCH);
		}

		internal static System.InvalidOperationException SpParameterCountMismatchError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.ORACLE_SP_PARAMETER_COUNT_MISMATCH);
		}

		internal static System.InvalidOperationException BadParameterDirectionError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.ORACLE_BAD_PARAMETER_DIRECTION);
		}

		internal static System.InvalidOperationException LiteralForInputOnlyError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.ORACLE_LITERAL_FOR_INPUT_ONLY);
		}

		internal static System.InvalidOperationException CommandTypeNotStoredProcError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.ORACLE_COMMAND_TYPE_NOT_SP);
		}

		internal static System.ArgumentOutOfRangeException BadDataTypeError()
		{
			// Names OracleDbType as the offending parameter and passes no format arguments.
			return ExceptionFactory.CreateArgumentOutOfRangeFormatted("OracleDbType", OracleStrings.ORACLE_BAD_DATA_TYPE, new object[0]);
		}

		internal static OracleException UserCanceledOperationError()
		{
			// Message becomes [1013] followed by the resource text.
			return OracleExceptionFactory.CreateWithErrorCode(OracleStrings.USER_CANCELED_OPERATION, 1013);
		}

		internal static OracleException CommunicationLinkFailureError()
		{
			return OracleExceptionFactory.CreateWithErrorCode(OracleStrings.COMMUNICATION_LINK_FAILURE, OracleExceptionFactory.EndOfFileErrorCode);
		}

		internal static OracleException CommunicationLinkFailureWithInner(System.Exception innerException)
		{
			// Same code and message as CommunicationLinkFailureError, but keeps the underlying
			// failure as the inner exception.
			return OracleExceptionFactory.CreateWithErrorCodeAndInner(OracleStrings.COMMUNICATION_LINK_FAILURE, OracleExceptionFactory.EndOfFileErrorCode, innerException);
		}

		internal static System.InvalidOperationException TnsNamesAccessError(string fileName, System.Exception innerException)
		{
			// Passes the file name to the base helper together with the inner exception.
			return ExceptionFactory.CreateInvalidOperationWithInner(OracleStrings.TNS_NAMES_ACCESS_ERROR, fileName, innerException);
		}

		internal static System.ArgumentException ServerNameNotFoundError(string serverName)
		{
			// The server name is the single value formatted into the message.
			return ExceptionFactory.CreateArgumentFormatted(OracleStrings.SERVER_NAME_NOT_FOUND, new object[]
			{
				serverName
			});
		}

		internal static System.InvalidOperationException UnableToParseTnsNamesError(System.Exception innerException)
		{
			// Passes null where TnsNamesAccessError passes a file name.
			return ExceptionFactory.CreateInvalidOperationWithInner(OracleStrings.UNABLE_TO_PARSE_TNSNAMES_FILE, null, innerException);
		}

		internal static System.ArgumentException ConflictAddressError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.CONFLICT_ADDRESS);
		}

		internal static System.InvalidOperationException NoTcpAddressFoundError(string serverName)
		{
			return ExceptionFactory.CreateInvalidOperationFormatted(OracleStrings.NO_TCP_ADDRESS_FOUND, new object[]
			{
				serverName
			});
		}

		internal static System.InvalidOperationException CannotUseLongWithArrayBind()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.CANNOT_USE_LONG_WITH_ARRAY_BIND);
		}

		internal static System.InvalidOperationException CannotUseOutParamsWithArrayBind()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.CANNOT_USE_OUT_PARMS_WITH_ARRAY_BIND);
		}

		internal static System.InvalidOperationException PlsqlBooleanTypeNotSupported()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.PLSQL_BOOLEAN_TYPE_NOT_SUPPORTED);
		}

		internal static System.InvalidOperationException PlsqlRecordTypeNotSupported()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.PLSQL_RECORD_TYPE_NOT_SUPPORTED);
		}

		internal static System.InvalidOperationException ProcedureNotFoundError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.PROCEDURE_NOT_FOUND);
		}

		internal static System.InvalidOperationException ReturningIntoForDmlOnly()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.RETURNING_INTO_FOR_DML_ONLY);
		}

		internal static System.InvalidOperationException OutputArrayBindOnlyForSp()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.OUTPUT_ARRAY_BIND_ONLY_FOR_SP);
		}

		internal static System.ArgumentException ConflictSidError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.CONFLICT_SID);
		}

		internal static System.ArgumentException BadServerTypeError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.BAD_SERVER_TYPE);
		}

		internal static System.InvalidOperationException OsAuthNotSupportedError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.OS_AUTH_NOT_SUPPORTED);
		}

		internal static System.InvalidOperationException OverloadNotFoundError()
		{
			// The four Overload builders differ only in their resource text.
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.OVERLOAD_NOT_FOUND);
		}

		internal static System.InvalidOperationException OverloadAmbiguousError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.OVERLOAD_AMBIGOUS);
		}

		internal static System.InvalidOperationException OverloadRequiresBindByName()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.OVERLOAD_REQUIRES_BIND_BY_NAME);
		}

		internal static System.InvalidOperationException OverloadNoLiterals()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.OVERLOAD_NO_LITERALS);
		}

		internal static System.InvalidOperationException CantConvertError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.CANT_CONVERT);
		}

		internal static System.InvalidOperationException ManualEnlistmentDisabledError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.MANUAL_ENLISTEMENT_DISABLED);
		}

		internal static System.ArgumentException LinksEnlistConflictError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.LINKS_ENLIST_CONFLICT);
		}

		internal static System.ArgumentException UnsupportedCommitBehaviorError()
		{
			// Every builder from here through UidAndPwdRequiredError returns an ArgumentException
			// carrying only a fixed resource message.
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.UNSUPPORTED_COMMIT_BEHAVIOR);
		}

		internal static System.ArgumentException UnsupportedUserIdPrivilegeError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.UNSUPPORTED_USER_ID_PRIVILEGE);
		}

		internal static System.ArgumentException UnsupportedAuthenticationMethodError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.UNSUPPORTED_AUTHENTICATION_METHOD);
		}

		internal static System.ArgumentException UnsupportedEncryptionMethodError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.UNSUPPORTED_ENCRYPTION_METHOD);
		}

		internal static System.ArgumentException UnsupportedCertificateStoreLocationError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.UNSUPPORTED_CERTIFICATE_STORE_LOCATION);
		}

		internal static System.ArgumentException UnsupportedFloatingPointParameterBehaviorError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.UNSUPPORTED_FLOATING_POINT_PARAMETER_BEHAVIOR);
		}

		internal static System.ArgumentException UnsupportedEnlistBehaviorError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.UNSUPPORTED_ENLIST_BEHAVIOR);
		}

		internal static System.ArgumentException GssClientNotRootedError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.GSS_CLIENT_NOT_ROOTED);
		}

		internal static System.ArgumentException UnsupportedBatchUpdateBehaviorError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.UNSUPPORTED_BATCH_UPDATE_BEHAVIOR);
		}

		internal static System.ArgumentException UidAndPwdRequiredError()
		{
			return ExceptionFactory.CreateArgumentWithMessage(OracleStrings.UID_AND_PWD_REQUIRED);
		}

		internal static System.InvalidOperationException MissingRequiredKerberosInfoError(string missingInfo)
		{
			// The text describing what is missing is formatted into the message.
			return ExceptionFactory.CreateInvalidOperationFormatted(OracleStrings.MISSING_REQUIRED_KERBEROS_INFO, new object[]
			{
				missingInfo
			});
		}

		internal static System.InvalidOperationException CannotParseEncodedTicketError(int errorCode)
		{
			// Formats the integer code into the message text; the result is an
			// InvalidOperationException, not an OracleException with an error code.
			return ExceptionFactory.CreateInvalidOperationFormatted(OracleStrings.CANNOT_PARSE_ENCODED_TICKET, new object[]
			{
				errorCode
			});
		}

		internal static System.InvalidOperationException ServerErrorForKerberosError(int errorCode)
		{
			// Uses the same formatting as CannotParseEncodedTicketError, with the code reported by
			// the server.
			return ExceptionFactory.CreateInvalidOperationFormatted(OracleStrings.SERVER_ERROR_FOR_KERBEROS, new object[]
			{
				errorCode
			});
		}

		internal static System.InvalidOperationException ImpersonationNotAllowedError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.IMPERSONATION_NOT_ALLOWED);
		}

		internal static System.InvalidOperationException ImplicitRefCursorModeError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.IMPLICIT_REF_CURSOR_MODE);
		}

		internal static System.InvalidOperationException RefCursorMustBeNullError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.REF_CURSOR_MUST_BE_NULL);
		}

		internal static System.InvalidOperationException RefCursorNotForSqlError()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.REF_CURSOR_NOT_FOR_SQL);
		}

		internal static System.InvalidOperationException CannotChangePwdWithAuthenticationMethod()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.CANNOT_CHANGE_PWD_WITH_AUTHENTICATION_METHOD);
		}

		internal static System.InvalidOperationException CannotChangePwdWithWireProtocolVersion()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.CANNOT_CHANGE_PWD_WITH_WIRE_PROTOCOL_VERSION);
		}

		internal static System.InvalidOperationException TtcOra12645Error()
		{
			// Each of these four builders has its own resource, and TtcOraGenericError covers any
			// other number.
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.TTC_ORA_12645);
		}

		internal static System.InvalidOperationException TtcOra12650Error()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.TTC_ORA_12650);
		}

		internal static System.InvalidOperationException TtcOra12660Error()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.TTC_ORA_12660);
		}

		internal static System.InvalidOperationException TtcOra12656Error()
		{
			return ExceptionFactory.CreateInvalidOperationWithMessage(OracleStrings.TTC_ORA_12656);
		}

		internal static System.InvalidOperationException TtcOraGenericError(string errorNumber)
		{
			// Prepends ORA- to the number text, so 12345 appears as ORA-12345 in the formatted
			// message.
			return ExceptionFactory.CreateInvalidOperationFormatted(OracleStrings.TTC_ORA_GEN, new object[]
			{
				"ORA-" + errorNumber
			});
		}

		internal static System.InvalidOperationException TtcUnexpectedServiceError(string serviceName)
		{
			return ExceptionFactory.CreateInvalidOperationFormatted(OracleStrings.TTC_UNEXPECTED_SERVICE, new object[]
			{
				serviceName
			});
		}

		internal static System.NotSupportedException DataTypeNotSupportedError()
		{
			// The only builder here that produces a NotSupportedException.
			return ExceptionFactory.CreateNotSupportedWithMessage(OracleStrings.DATA_TYPE_NOT_SUPPORTED);
		}

		internal static OracleException CreateTnsError(int errorNumber, System.Exception innerException)
		{
			// Example: errorNumber 500 looks up key TNS500; if no such resource exists, the
			// TNS_GENERIC text is formatted with 500 instead. CreateException then prefixes [500],
			// and the cursor number here is 0 rather than the -1 used by the other builders.
			string resourceKey = "TNS" + errorNumber;
			string text = OracleStrings.ResourceManager.GetString(resourceKey);
			if (text == null)
			{
				text = OracleStrings.ResourceManager.GetString("TNS_GENERIC");
				text = string.Format(System.Globalization.CultureInfo.InvariantCulture, text, new object[]
				{
					errorNumber
				});
			}
			return OracleExceptionFactory.CreateException(text, errorNumber, 0, 0, null, innerException);
		}

		internal static OracleException CreateOracleExceptionFromWireError(ErrorInfoResponse errorInfo)
		{
			// Copies message, code, error position and cursor number from the wire response,
			// casting the last two to int; a nonzero code is prefixed to the message.
			return OracleExceptionFactory.CreateException(errorInfo.messageText, errorInfo.errorCode, (int)errorInfo.errorPosition, (int)errorInfo.cursorNumber, null, null);
		}

		internal static System.Exception CreateOracleExceptionFromErrors(OracleErrorCollection errors)
		{
			// Builds from the whole error collection and skips CreateException, so no code prefix
			// is added, but the exception is still traced before it is returned.
			OracleException e = new OracleException(errors);
			Tracer.TraceException(e);
			return e;
		}
	}
}
