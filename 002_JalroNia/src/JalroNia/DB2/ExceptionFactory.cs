/*
 * Builds the DB2 provider's exceptions on top of the shared Database.Common factory. Reason-based
 * helpers resolve a message for a DB2ExceptionReason and let DB2Exception's switch pick the
 * exception type. The coded helpers pair a resource string with a fixed SQLCODE and SQLSTATE and
 * build a DB2Exception through CreateSimpleException. The argument and invalid-operation helpers
 * use the base factory's format methods. Callers that cast a result to a narrower type depend on
 * the reason mapping to that type in DB2Exception.
 */
using System;
using System.Resources;
using System.IO;
using System.Security;
using Database.Common;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
    internal class ExceptionFactory : Database.Common.ExceptionFactory
	{
        internal static Exception CreateReasonException(DB2ExceptionReason reasonEnum, params string[] args)
        {
            return CreateReasonExceptionWithCause(reasonEnum, null, args);
        }
        internal static Exception CreateReasonExceptionWithCause(DB2ExceptionReason reasonEnum, Exception inner,
            params string[] args)
        {
            // When a cause is given with no format arguments, the cause's message becomes the only
            // argument. For example, a cause whose Message is "reset" fills {0} with "reset".
            // Otherwise args are used unchanged.
            if ( inner != null && args.Length == 0 )
            {
                return DB2Exception.CreateReasonExceptionWithTextAndCause(reasonEnum, DB2Exception.BuildReasonMessage(reasonEnum, 
                    new string[] {inner.Message}), inner);
            }
            else
            {
                return DB2Exception.CreateReasonExceptionWithTextAndCause(reasonEnum, DB2Exception.BuildReasonMessage(reasonEnum, args), inner);
            }
        }

        /// <summary>
        /// The message arguments come from the server's delimited variable string through
        /// SplitMessageArguments, and code and sqlState become the error's Number and SQLState.
        /// </summary>
        internal static DB2Exception CreateConnectionException(
            ConnectionSession session, 
            int code, 
            int subClass,
            string sqlState, 
            string variables)
        {
            // The cast holds because CreateServerMessageException always constructs a
            // DB2Exception.
            return (DB2Exception) DB2Exception.CreateServerMessageException(session, code, sqlState, variables);
        }

        /// <summary>
        /// The message is a composite format string filled from args. A placeholder with no
        /// matching argument makes string.Format throw FormatException.
        /// </summary>
        internal static  DB2Exception CreateFormattedException(string message, int code, string sqlState,params string[] args)
        {
            DB2Exception ex = DB2Exception.CreateSimpleException(string.Format (message, args), code, sqlState);
            return ex;
        }

        internal static  DB2Exception CreateWrappedException(string message, int code, string sqlState, Exception innerException)
        {
            // The cast holds because DB2Exception.CreateWrappedException always builds a
            // DB2Exception, with error position 0 and the given inner exception.
            DB2Exception ex = (DB2Exception) DB2Exception.CreateWrappedException(message, code, sqlState, innerException);
            return ex;
        }

        internal static  ArgumentException CreateInvalidConnectionPropertyException(String key, String original)
        {
            // The key and its original value fill the resource's two placeholders.
            return CreateArgumentFormat(DB2Strings.CONNECTION_PROP_INVALID, key, original);
        }

        internal static  ArgumentException CreatePropertyRequiredException(String name)
        {
            return CreateArgumentFormat(DB2Strings.CONNECTION_PROP_REQUIRED, name);
        }

        internal static  ArgumentException CreateUnsupportedCertificateStoreException()
        {
            return CreateArgumentFormat(DB2Strings.UNSUPPORTED_CERTIFICATE_STORE_LOCATION);
        }

        internal static  ArgumentException CreateUnsupportedAuthenticationException()
        {
            return CreateArgumentFormat(DB2Strings.UNSUPPORTED_AUTHENTICATION_METHOD);
        }

        internal static  ArgumentException CreateUnsupportedIsolationLevelException()
        {
            return CreateArgumentFormat(DB2Strings.UNSUPPORTED_ISOLATION_LEVEL);
        }

        internal static  ArgumentException CreateUnsupportedEnlistException()
        {
            return CreateArgumentFormat(DB2Strings.UNSUPPORTED_ENLIST_BEHAVIOR);
        }

        internal static  ArgumentException CreateNpwdPoolingNotSupportedException()
        {
            return CreateArgumentFormat(DB2Strings.NPWD_NOT_SUPPORTED_FOR_POOLING);
        }

        internal static ArgumentException CreateDbEncryptionConflictException()
        {
            return CreateArgumentFormat(DB2Strings.CONFLICT_DBENCRYPTION);
        }

        internal static InvalidOperationException CreateXaNotSupportedException()
        {
            return CreateInvalidOperationFormat(DB2Strings.XAMGR_NOT_SUPPORTED);
        }

        internal static  InvalidOperationException CreateNoServersAvailableException()
        {
            return CreateInvalidOperationFormat(DB2Strings.NO_SERVERS_AVAILABLE);
        }

        internal static InvalidOperationException CreateNoSocketException(string machineName, string portNbr)
        {
            return CreateInvalidOperationFormat(DB2Strings.NO_SOCKET, machineName, portNbr);
        }

        internal static InvalidOperationException CreateReauthFailedException()
        {
            return CreateInvalidOperationFormat(DB2Strings.REAUTH_FAILED);
        }

        internal static InvalidOperationException CreateReauthFailedWithCause(Exception inner)
        {
            return CreateInvalidOperationWithInner(DB2Strings.REAUTH_FAILED, "", inner);
        }

        internal static InvalidOperationException CreateCancelErrorException(Exception inner)
        {
            // The inner exception's message fills the placeholder, so inner must not be null.
            return CreateInvalidOperationWithInner(DB2Strings.ERROR_DURING_CANCEL, inner.Message, inner);
        }

        internal static DB2Exception CreateBindProcessActiveException()
        {
            // These SQLCODE and SQLSTATE values are fixed. A SQLSTATE starting "58" passes through
            // DB2Error.SQLState unchanged.
            return CreateFormattedException(DB2Strings.BIND_PROCESS_ACTIVE, -30050, "58011");
        }

        internal static DB2Exception CreateBindProcessNotActiveException()
        {
            return CreateFormattedException(DB2Strings.BIND_PROCESS_NOT_ACTIVE, -30051, "58012");
        }

        internal static DB2Exception CreatePasswordMissingException()
        {
            // DB2Error.SQLState returns "28000" unchanged, because that code has its own branch.
            return CreateFormattedException(DB2Strings.PWD_MISSING, 0, "28000");
        }

        internal static DB2Exception CreateUserIdMissingException()
        {
            // SQLSTATE "08001" starts with "08", so DB2Error.SQLState reports it unchanged.
            return CreateFormattedException(DB2Strings.UID_MISSING, 0, "08001");
        }

        internal static DB2Exception CreateServicePrincipalException()
        {
            return CreateFormattedException(DB2Strings.INVALID_SERVICEPRINCIPAL, 0, "08001");
        }

        internal static DB2Exception CreateCommunicationLinkException()
        {
            return CreateFormattedException(DB2Strings.COMMUNICATION_LINK_FAILURE, 0, "08S01");
        }

        internal static DB2Exception CreateConnectionIOException(ConnectionSession session, string message, IOException ioException)
        {
            // The three-argument overload passes timedOut as false, so the result carries SQLCODE
            // -30081 and SQLSTATE "08001".
            return (DB2Exception) DB2Exception.CreateConnectionIOException(session, message, ioException);
        }

		internal static DB2Exception CreateAccessDatabaseFailedException(String traceMsg)
		{
            // traceMsg fills the placeholder in the access-database message.
            return CreateFormattedException(DB2Strings.ACCRDB_FAILED, -30060 , "08004", traceMsg );
		}

		internal static DB2Exception CreateSecmecNotSupportedException()
		{
			return CreateFormattedException(DB2Strings.SECMEC_NOT_SUPPORTED, -30082 ,"08001");
		}

        internal static DB2Exception CreateUnknownCodePointException(short codePoint)
        {
            // UNHANDLED_CODEPOINT maps to a DB2Exception with number 0 and SQLSTATE "HY000", so
            // the cast holds. The described code point becomes the message argument.
            return (DB2Exception) CreateReasonException(
                DB2ExceptionReason.UNHANDLED_CODEPOINT, CodecUtil.DescribeCodePoint(codePoint));
        }

        internal static DB2Exception CreateGenericException(string message)
        {
            return CreateFormattedException(message, 0, "HY000");
        }

        internal static DB2Exception CreateRequestTimedOutException(DB2Exception inner)
        {
            return CreateFormattedException(DB2Strings.REQUEST_TIMEDOUT, 0, "HYT00");
        }

        internal static DB2Exception CreateUnexpectedTypeException(string name, DB2DbType type)
        {
            // The name and the type's enum name fill the message's two placeholders.
            return CreateFormattedException(DB2Strings.UNEXPECTED_COLUMN_OR_PARAMETER_TYPE, 0, "HY000",
                name, type.ToString());
        }

        internal static DB2Exception CreateConversionException(string value)
        {
            return CreateFormattedException(DB2Strings.DRDACONVERSION_ERROR, 0, "HY000", value);
        }

        internal static InvalidOperationException CreateParameterCountMismatchException()
        {
            // PARAMETER_COUNT_MISMATCH maps to an InvalidOperationException in DB2Exception's
            // switch, which is what makes this cast valid.
            return (InvalidOperationException) CreateReasonException(DB2ExceptionReason.PARAMETER_COUNT_MISMATCH);
        }

        internal static ArgumentException CreateThreePartNameException()
        {
            // THREEPARTNAME_NOT_SUPPORTED maps to an ArgumentException, so the cast holds.
            return (ArgumentException) CreateReasonException(DB2ExceptionReason.THREEPARTNAME_NOT_SUPPORTED);
        }

        internal static Exception CreateCodedException(string value)
        {
            // CODED_ERROR has no case of its own, so it falls to the default branch and becomes a
            // DB2Exception with SQLSTATE "HY000".
            return CreateReasonException(DB2ExceptionReason.CODED_ERROR, value);
        }

        /// <summary>
        /// This exception is supposed to indicate that an input parameter is missing. 
        /// </summary>
        /// <returns>An exception of type System.InvalidOperationException</returns>
        internal static InvalidOperationException CreateParameterMissingException()
        {
            // PARAMETER_MISSING maps to an InvalidOperationException, so the cast holds.
            return (InvalidOperationException) CreateReasonException(DB2ExceptionReason.PARAMETER_MISSING);
        }

        internal static DB2Exception CreateReasonCodeException(string value)
        {
            // This goes straight to DB2Exception's reason path. With no cause, the result matches
            // this class's version. REASON_CODE falls to the default DB2Exception branch, so the
            // cast holds.
            return (DB2Exception) DB2Exception.CreateReasonException(DB2ExceptionReason.REASON_CODE, value);
        }

        internal static DB2Exception CreateNoMoreStatementsException()
        {
            // With no arguments, the message is the resolved NO_MORE_STATEMENTS string formatted
            // with an empty argument array.
            return (DB2Exception) DB2Exception.CreateReasonException(DB2ExceptionReason.NO_MORE_STATEMENTS);
        }

		internal static Exception CreateBulkCopyFatalException(Exception innerException)
		{
            // The inner exception's message is put into the bulk-copy text, and the exception is
            // kept as InnerException, under SQLCODE -1 and SQLSTATE "08000". innerException must
            // not be null.
            return DB2Exception.CreateWrappedException(
                String.Format(DB2Strings.FATAL_ERROR_BULK_COPY, innerException.Message), 
                -1, 
                "08000", 
                innerException);
		}
	}
}
