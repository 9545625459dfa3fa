/*
 * Builds, but does not throw, the exceptions raised by the Sybase client; callers throw what they
 * receive. The private CreateException overloads wrap a message in a SybaseException, can set a
 * number and SQLSTATE on its first error, and always trace the exception through TraceLogger
 * before returning it. Other methods delegate to ExceptionFactory helpers for
 * InvalidOperationException, NoNullAllowedException and ArgumentException. Methods marked new hide
 * base members of the same name, so which one runs depends on the class named at the call.
 */
using System;
using System.Data;
using Database.Common;

namespace Sybase.Client
{
    /// <summary>
    /// Creates the exceptions raised by the Sybase provider.
    /// </summary>
    internal sealed class SybaseExceptionFactory : ExceptionFactory
    {
        private static SybaseException CreateException(String message, Exception innerException)
        {
            SybaseException exception = new SybaseException(message, innerException);
            // Tracing happens when the exception is built, so an exception created here is logged
            // even if it is never thrown.
            TraceLogger.TraceError(exception);
            return exception;
        }

        private static SybaseException CreateException(String message)
        {
            // No inner exception, number or SQLSTATE is set.
            return CreateException(message, null);
        }

        private static SybaseException CreateException(String message, int number, String sqlState, Exception innerException)
        {
            SybaseException exception = new SybaseException(message, innerException);
            // The number and SQLSTATE go on the first entry of the exception's Errors collection.
            exception.Errors[0].SetNumber(number);
            exception.Errors[0].SetSqlState(sqlState);
            TraceLogger.TraceError(exception);
            return exception;
        }

        internal static InvalidOperationException NeedUserIdError()
        {
            return ExceptionFactory.CreateInvalidOperationWithMessage(SybaseStrings.NEED_USER_ID);
        }

        /// <summary>
        /// The new modifier hides ExceptionFactory's member; a call through the base class name
        /// reaches the base version instead. The message used is SybaseStrings.NO_INTERFACE_FILE.
        /// </summary>
        internal static new InvalidOperationException CreateNoParallelTransactions()
        {
            return ExceptionFactory.CreateInvalidOperationWithMessage(SybaseStrings.NO_INTERFACE_FILE);
        }

        internal static new InvalidOperationException CreateEnlistFailed()
        {
            return ExceptionFactory.CreateInvalidOperationWithMessage(SybaseStrings.NO_SERVER_NAME);
        }

        internal static new InvalidOperationException CreateEmptyDatabaseName()
        {
            return ExceptionFactory.CreateInvalidOperationWithMessage(SybaseStrings.BAD_ISOLATION_LEVEL);
        }

        internal static new InvalidOperationException CreateBadFieldOffset()
        {
            return ExceptionFactory.CreateInvalidOperationWithMessage(SybaseStrings.PARAMETERS_NOT_ENOUGH);
        }

        internal static new InvalidOperationException CreateUnsupportedParameterMode()
        {
            return ExceptionFactory.CreateInvalidOperationWithMessage(SybaseStrings.UNSUPPORTED_TYPE_FOR_BLOB);
        }

        internal static new InvalidOperationException CreateCannotChangeCurrentUser()
        {
            return ExceptionFactory.CreateInvalidOperationWithMessage(SybaseStrings.CONFLICT_ADDRESS);
        }

        internal static new InvalidOperationException CreateConnectionStringSyntax(int length)
        {
            // The length is passed as the single format argument of
            // SybaseStrings.PARAMETER_TOO_LONG.
            return ExceptionFactory.CreateInvalidOperationFormat(SybaseStrings.PARAMETER_TOO_LONG, new object[] { length });
        }

        internal static new NoNullAllowedException CreatePrepareRequiresParamSize()
        {
            return ExceptionFactory.CreateNoNullAllowed(SybaseStrings.NULL_BIT_COLUMN);
        }

        internal static new SybaseException CreatePrepareRequiresParamType()
        {
            return CreateException(SybaseStrings.ERROR_NEGOTIATED_LOGON);
        }

        /// <summary>
        /// Despite its name, this member returns an exception wrapping innerException with
        /// SybaseStrings.CANNOT_ESTABLISH_CONNECTION. Calls written as ExceptionFactory.IsNotFatal
        /// bind to the base member instead.
        /// </summary>
        internal static new SybaseException IsNotFatal(Exception innerException)
        {
            return CreateException(SybaseStrings.CANNOT_ESTABLISH_CONNECTION, innerException);
        }

        internal static new SybaseException CreateBulkCopyNonUniformColumnMapping()
        {
            return CreateException(SybaseStrings.CONNECTION_BUSY);
        }

        internal static new SybaseException CreateBulkCopyUndefinedColumnMapping()
        {
            // Number 0 with SQLSTATE HY008 and the user-cancel message.
            return CreateException(SybaseStrings.USER_CANCEL_OPERATION, 0, "HY008", null);
        }

        internal static new SybaseException CreateNoDtcInstallationWithCause(Exception innerException)
        {
            // SybaseException.SocketTimeout as the number and SQLSTATE HYT00, keeping the inner
            // exception.
            return CreateException(SybaseStrings.TIME_OUT, SybaseException.SocketTimeout, "HYT00", innerException);
        }

        internal static new SybaseException CreateBulkCopyInProgressChangesProhibited()
        {
            return CreateException(SybaseStrings.TIME_OUT_NO_CANCEL);
        }

        internal static SybaseException UnhandledTokenTypeError(byte tokenType)
        {
            // The token byte is shown as 0x plus its hex text, with number 0 and SQLSTATE 08006.
            return CreateException(String.Format(SybaseStrings.UNHANDLED_TOKEN_TYPE, "0x" + MiviTra.Utility.UtilDataConversions.byteToHex(tokenType)), 0, "08006", null);
        }

        internal static new SybaseException CreateInvalidOffset(int dataType)
        {
            // Only the low byte of dataType is formatted because of the cast; for example, 0x1FF
            // is shown as 0xFF.
            return CreateException(String.Format(SybaseStrings.UNHANDLED_DATA_TYPE, "0x" + MiviTra.Utility.UtilDataConversions.byteToHex((byte)dataType)), 0, "08006", null);
        }

        internal static new SybaseException CreateBulkCopyConversionFailed(Exception innerException)
        {
            // SybaseException.CommLinkFailureNumber as the number and SQLSTATE 08S01, keeping the
            // inner exception.
            return CreateException(SybaseStrings.COMMUNICATION_LINK_FAILURE, SybaseException.CommLinkFailureNumber, "08S01", innerException);
        }

        internal static new SybaseException CreateBulkCopyConflictingTransaction()
        {
            return CreateException(SybaseStrings.COMPUTE_BY_NOT_SUPPORTED);
        }

        internal static new InvalidOperationException CreateBulkCopyAborted()
        {
            return ExceptionFactory.CreateInvalidOperationWithMessage(SybaseStrings.CANT_CLONE_WITH_ACTIVE_TRANSACTION);
        }

        internal static new InvalidOperationException CreateReaderAlreadyActive()
        {
            return ExceptionFactory.CreateInvalidOperationWithMessage(SybaseStrings.NAME_BINDING_UNSUPPORTED);
        }

        internal static new ArgumentException CreateCrossProviderBulkUnsupported()
        {
            return ExceptionFactory.CreateArgumentWithMessage(SybaseStrings.UNSUPPORTED_ENCRYPTION_METHOD);
        }

        internal static new ArgumentException CreateFormatException()
        {
            return ExceptionFactory.CreateArgumentWithMessage(SybaseStrings.UNSUPPORTED_AUTHENTICATION_METHOD);
        }

        internal static new ArgumentException CreateArithmeticException()
        {
            return ExceptionFactory.CreateArgumentWithMessage(SybaseStrings.UNSUPPORTED_ENLIST_BEHAVIOR);
        }

        internal static new SybaseException CreateBulkCopyAbortedWithInner(Exception innerException)
        {
            // Number 0 and SQLSTATE 08001 with the SSL handshake message, keeping the inner
            // exception.
            return CreateException(SybaseStrings.SSL_HANDSHAKE_FAILED, 0, "08001", innerException);
        }

        internal static new InvalidOperationException CreateBulkCopyRowLimitExceeded()
        {
            // Delegates to the base helper with
            // SybaseStrings.DISTRIBUTED_TRANSACTIONS_NOT_SUPPORTED, so no Sybase-specific tracing
            // is added here.
            return ExceptionFactory.CreateInvalidOperationWithMessage(SybaseStrings.DISTRIBUTED_TRANSACTIONS_NOT_SUPPORTED);
        }
    }
}
