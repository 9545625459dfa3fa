/*
 * Builds the exceptions that the Oracle provider code throws. Client-side, TNS and server
 * error-packet failures become OracleException objects through Native. Native prefixes a nonzero
 * error number to the message and hands the exception to CommonTrace.TraceException before
 * returning it. Argument and invalid-operation errors are built by the inherited Create* helpers
 * from OracleStrings resource messages. Every method returns the exception rather than throwing
 * it, so the caller does the throw.
 */
using System;
using System.Data;
using System.Resources;
using JalroNia.Oracle.Wire;
using MiviTra.Common;
namespace JalroNia.Oracle
{
	internal class OEM : CEM
	{
		/// <summary>
		/// Shared with callers so they can recognise a broken link by comparing an OracleException
		/// number with this value.
		/// </summary>
		internal const int CommunicationLinkFailureNumber = 3113;   // Occurs when the connection is broken.

		/// <summary>
		/// A nonzero number is put in front of the message, so number 1013 with message "X" gives
		/// "[1013] X", while 0 leaves the message untouched. Tracing happens here, when the
		/// exception is created, not when it is later thrown.
		/// </summary>
		private static OracleException Native( string resString, int number, int errorPosition, int row, Exception innerException ) {
			if ( number != 0 ) {
				resString = string.Format( "[{0}] {1}", number, resString );
			}
			OracleException res = new OracleException( resString, number, errorPosition, row, innerException );
			CommonTrace.TraceException(res);
			return res;
		}

		/// <summary>
		/// Used for errors raised on the client side, which have no statement position or row:
		/// error position 0 and row -1 are used.
		/// </summary>
		private static OracleException NativeFake( string resString, int number ) {
			return Native( resString, number, 0, -1, null );
		}

		private static OracleException NativeFake( string resString, int number, Exception innerException ) {
			return Native( resString, number, 0, -1, innerException );
		}

		//
		// Client errors.
		//

		internal static OracleException WireNumericOverflow()
		{
			// Number 0 means the message carries no bracketed prefix; the same holds for the other
			// wire errors below.
			return NativeFake( OracleStrings.TTC_NUMERIC_OVERFLOW, 0 );
		}

		internal static OracleException WireProtocolError()
		{
			return NativeFake( OracleStrings.NET8_PROTOCOL_ERROR, 0 );
		}

		internal static OracleException WirePasswordEncryptionError()
		{
			return NativeFake( OracleStrings.NET8_PWDENCRYPTION_ERROR, 0 );
		}
		internal static InvalidOperationException BadIsolationLevel()
		{
			return CreateInvalidOperationWithMessage(OracleStrings.ORACLE_BAD_ISOLATION_LEVEL);
		}
		internal static InvalidOperationException ParameterCountMismatch()
		{
			return CreateInvalidOperationWithMessage(OracleStrings.ORACLE_PARAMETER_COUNT_MISMATCH);
		}
		internal static InvalidOperationException ProcedureParameterCountMismatch()
		{
			return CreateInvalidOperationWithMessage(OracleStrings.ORACLE_SP_PARAMETER_COUNT_MISMATCH);
		}
		internal static InvalidOperationException BadParameterDirection() {
			return CreateInvalidOperationWithMessage(OracleStrings.ORACLE_BAD_PARAMETER_DIRECTION);
		}
		internal static InvalidOperationException LiteralForInputOnly() {
			return CreateInvalidOperationWithMessage(OracleStrings.ORACLE_LITERAL_FOR_INPUT_ONLY);
		}
		internal static InvalidOperationException CommandTextNotProcedure() {
			return CreateInvalidOperationWithMessage(OracleStrings.ORACLE_COMMAND_TEXT_NOT_SP);
		}
		internal static InvalidOperationException CommandTypeNotProcedure() {
			return CreateInvalidOperationWithMessage(OracleStrings.ORACLE_COMMAND_TYPE_NOT_SP);
		}
		/// <summary>
		/// The first argument names the offending argument, OracleDbType, for the
		/// ArgumentOutOfRangeException.
		/// </summary>
		internal static ArgumentOutOfRangeException BadDataType() {
			return CreateArgumentOutOfRangeFormat("OracleDbType", OracleStrings.ORACLE_BAD_DATA_TYPE);
		}
		internal static OracleException UserCanceledOperation() {
			// The explicit number 1013 puts "[1013]" at the front of the message and sets it as
			// the exception's number.
			return NativeFake( OracleStrings.USER_CANCELED_OPERATION, 1013 );
		}
		internal static OracleException CommunicationLinkFailure() {
			return NativeFake( OracleStrings.COMMUNICATION_LINK_FAILURE, CommunicationLinkFailureNumber );
		}
		/// <summary>
		/// Same message and number as the overload above, but the causing exception is kept as the
		/// inner exception.
		/// </summary>
		internal static OracleException CommunicationLinkFailure(Exception innerException) {
			return NativeFake( OracleStrings.COMMUNICATION_LINK_FAILURE, CommunicationLinkFailureNumber, innerException );
		}
		internal static InvalidOperationException TnsNamesAccessError( string tnsNames, Exception innerException ) {
			// The tnsNames text goes to the helper together with the inner exception;
			// UnableToParseTnsNamesFile passes null in that place.
			return CreateInvalidOperationWithInner(OracleStrings.TNS_NAMES_ACCESS_ERROR, tnsNames, innerException);
		}
		internal static ArgumentException ServerNameNotFound( string serverName ) {
			return CreateArgumentFormat(OracleStrings.SERVER_NAME_NOT_FOUND, serverName);
		}
		internal static InvalidOperationException UnableToParseTnsNamesFile( Exception innerException ) {
			return CreateInvalidOperationWithInner(OracleStrings.UNABLE_TO_PARSE_TNSNAMES_FILE, null, innerException);
		}
		internal static ArgumentException ConflictAddress() {
			return CreateArgumentWithMessage(OracleStrings.CONFLICT_ADDRESS);
		}
		internal static InvalidOperationException NoTcpAddressFound( string netServiceName ) {
			return CreateInvalidOperationFormat(OracleStrings.NO_TCP_ADDRESS_FOUND, netServiceName);
		}
		internal static InvalidOperationException CannotUseLongWithArrayBind() {
			return CreateInvalidOperationWithMessage(OracleStrings.CANNOT_USE_LONG_WITH_ARRAY_BIND);
		}
		internal static InvalidOperationException CannotUseLongWithProcedure() {
			return CreateInvalidOperationWithMessage(OracleStrings.CANNOT_USE_LONG_WITH_SP);
		}
		internal static InvalidOperationException CannotUseOutParamsWithArrayBind() {
			return CreateInvalidOperationWithMessage(OracleStrings.CANNOT_USE_OUT_PARMS_WITH_ARRAY_BIND);
		}
		internal static InvalidOperationException PlsqlBooleanTypeNotSupported() {
			return CreateInvalidOperationWithMessage(OracleStrings.PLSQL_BOOLEAN_TYPE_NOT_SUPPORTED);
		}
		internal static InvalidOperationException PlsqlRecordTypeNotSupported() {
			return CreateInvalidOperationWithMessage(OracleStrings.PLSQL_RECORD_TYPE_NOT_SUPPORTED);
		}
		internal static InvalidOperationException ProcedureNotFound() {
			return CreateInvalidOperationWithMessage(OracleStrings.PROCEDURE_NOT_FOUND);
		}
		internal static InvalidOperationException OutputArrayBindOnlyForProcedure() {
			return CreateInvalidOperationWithMessage(OracleStrings.OUTPUT_ARRAY_BIND_ONLY_FOR_SP);
		}
		internal static ArgumentException ConflictSID() {
			return CreateArgumentWithMessage(OracleStrings.CONFLICT_SID);
		}
		internal static ArgumentException BadServerType() {
			return CreateArgumentWithMessage(OracleStrings.BAD_SERVER_TYPE);
		}
		internal static InvalidOperationException MaxOutputArrayCountMisuse() {
			return CreateInvalidOperationWithMessage(OracleStrings.MAX_OUTPUT_ARRAY_COUNT_MISUSE);
		}
		internal static InvalidOperationException OSAuthenticationNotSupported() {
			return CreateInvalidOperationWithMessage(OracleStrings.OS_AUTH_NOT_SUPPORTED);
		}
		internal static InvalidOperationException OverloadNotFound() {
			return CreateInvalidOperationWithMessage(OracleStrings.OVERLOAD_NOT_FOUND);
		}
		internal static InvalidOperationException OverloadAmbigous() {
			return CreateInvalidOperationWithMessage(OracleStrings.OVERLOAD_AMBIGOUS);
		}
		internal static InvalidOperationException OverloadRequiresBindByName() {
			return CreateInvalidOperationWithMessage(OracleStrings.OVERLOAD_REQUIRES_BIND_BY_NAME);
		}		
		internal static InvalidOperationException OverloadNoLiterals() {
			return CreateInvalidOperationWithMessage(OracleStrings.OVERLOAD_NO_LITERALS);
		}

		//
		// Native errors.
		//

		internal static OracleException CreateTnsException( int tnsError, Exception innerException ) {
			// The resource key is "TNS" followed by the decimal number, for example 500 gives
			// "TNS500".
			string code = "TNS"+tnsError;
			string format = OracleStrings.ResourceManager.GetString(code);
			// With no specific resource, the TNS_GENERIC format is used with the number filled in.
			// If that resource is also missing, format stays null and Native receives a null
			// message.
			if ( format == null ) {
				format = OracleStrings.ResourceManager.GetString("TNS_GENERIC");
				if ( format != null )
					format = string.Format( format, tnsError );
			}
			// Unlike NativeFake, the row passed here is 0, and a nonzero tnsError always gets the
			// "[n]" prefix.
			return Native( format, tnsError, 0, 0, innerException );
		}
		/// <summary>
		/// Copies the message, return code, error position and current row number straight from the
		/// server's error packet; a nonzero return code gets the bracket prefix.
		/// </summary>
		internal static OracleException Native ( TTIOERDataPacket errorPacket ) { // for single errors
			return Native( errorPacket.errMsg, errorPacket.retCode, errorPacket.errorPosition, errorPacket.curRowNumber, null );
		}
		/// <summary>
		/// The whole collection is wrapped in one exception without any message prefixing, and it
		/// is traced in the same way as single errors.
		/// </summary>
		internal static Exception Native( OracleErrorCollection errors ) { // for batch errors
			OracleException e = new OracleException( errors );
			CommonTrace.TraceException(e);
			return e;
		}
	}

}
