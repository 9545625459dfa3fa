/*
 * Builds the provider's exceptions and offers a few shared checks used while raising them. The
 * generic helpers come one group per exception type, in plain, fixed-message, formatted and
 * inner-exception forms. Nearly all of the specific helpers further down pick a CommonStrings text
 * and its arguments and route through one of these, so the trace call sits in the generic layer.
 * Beside them sit stateless utilities: platform flags read once at type load, null and DBNull
 * tests, string comparisons, a fatal-exception filter and a SQLSTATE lookup. CountersEnabled is
 * the only writable shared state.
 */
using System;

using System.Collections;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Threading;
using System.Security.Permissions;
using System.Security;
using CommonStrings = JalroNia.Common.CommonStrings;

namespace Database.Common {
	using System.Diagnostics.CodeAnalysis;

	#region ExceptionFactory

	/// <summary>
	/// Central factory for the exceptions this driver raises. Every helper builds the exception,
	/// hands it to TraceLogger.TraceError and returns it without throwing, so callers write "throw
	/// ExceptionFactory.CreateX()" and the stack trace starts at the caller.
	/// </summary>
	internal class ExceptionFactory {
		/// <summary>
		/// A const, so the literal is copied into any code that references it when that code is
		/// compiled.
		/// </summary>
		internal const string ExceptionFactoryRevision = "$Revision:   1.57.2.0  $";

		/// <summary>
		/// Evaluated once when the class is first initialized; Environment.OSVersion is read at
		/// that moment and not re-read.
		/// </summary>
		internal static readonly bool IsWindowsNt = PlatformID.Win32NT == Environment.OSVersion.Platform;

		/// <summary>
		/// Static initializers run in textual order, so IsWindowsNt must stay declared above this
		/// field; if it were moved below, it would still read false here. A major version of 5 or
		/// above passes when the platform is Win32NT, e.g. 5.0, 6.1 and 10.0 all give true.
		/// </summary>
		internal static readonly bool IsWindows2000OrLater = (IsWindowsNt &&
															(5 <= Environment.OSVersion.Version.Major));

		/// <summary>
		/// Read by CommonCounters before it makes a counter: performance counters are used unless
		/// this is turned off.
		/// </summary>
		internal static bool CountersEnabled = true;

		/// <summary>
		/// Cached Type handles for IsNotFatal, which compares them by exact equality, so a subclass
		/// of any of these types does not match.
		/// </summary>
		private static readonly Type StackOverflowType = typeof(System.StackOverflowException);
		private static readonly Type OutOfMemoryType = typeof(System.OutOfMemoryException);
		private static readonly Type ThreadAbortType = typeof(System.Threading.ThreadAbortException);
		private static readonly Type NullReferenceType = typeof(System.NullReferenceException);

		/// <summary>
		/// With no error flag, the Obsolete attribute gives callers a compiler warning only. Each
		/// listed type is matched exactly and built with its parameterless constructor. Any other
		/// type, including a subclass of a listed one or a null argument, falls through to
		/// InvalidOperationException; e.g. typeof(FormatException) yields an
		/// InvalidOperationException.
		/// </summary>
		[Obsolete("Use generic methods instead like InvalidOperation or Argument or ...")]
		internal static Exception CreateExceptionByType(Type exceptionType) {
			Exception exception = null;
			if (exceptionType == typeof(IndexOutOfRangeException)) {
				exception = new IndexOutOfRangeException();
			}
			else if (exceptionType == typeof(ArgumentOutOfRangeException)) {
				exception = new ArgumentOutOfRangeException();
			}
			else if (exceptionType == typeof(InvalidOperationException)) {
				exception = new InvalidOperationException();
			}
			else if (exceptionType == typeof(InvalidCastException)) {
				exception = new InvalidCastException();
			}
			else if (exceptionType == typeof(ArgumentNullException)) {
				exception = new ArgumentNullException();
			}
			else if (exceptionType == typeof(ArgumentException)) {
				exception = new ArgumentException();
			}
			else if (exceptionType == typeof(NotSupportedException)) {
				exception = new NotSupportedException();
			}
			else if (exceptionType == typeof(NullReferenceException)) {
				exception = new NullReferenceException();
			}
			else if (exceptionType == typeof(OverflowException)) {
				exception = new OverflowException();
			}
			else {
				exception = new InvalidOperationException();
			}
			// Every branch reaches this point, so the exception is traced exactly once whatever
			// type was chosen.
			TraceLogger.TraceError(exception);
			return exception;
		}

		/// <summary>
		/// Returns the ambient System.Transactions transaction, which is null when none is in
		/// effect.
		/// </summary>
		internal static System.Transactions.Transaction CurrentTransaction() {
			return System.Transactions.Transaction.Current;
		}

		/// <summary>
		/// The null test runs first, so Length is never read on a null reference; the answer
		/// matches string.IsNullOrEmpty.
		/// </summary>
		internal static bool IsNullOrEmptyString(string value) {
			return ((null == value) || (0 == value.Length));
		}

		/// <summary>
		/// DBNull.Value is a singleton, so the reference comparison through object == catches every
		/// DBNull value.
		/// </summary>
		internal static bool IsNullOrDBNull(object value) {
			if ((null == value) || (value == DBNull.Value)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only tells equal from unequal: it returns 0 or 1 and never a negative number, so it
		/// cannot order values. The comparison is ordinal through string ==; two nulls give 0, and
		/// null against "" gives 1.
		/// </summary>
		internal static int CompareNotEqual(string value1, string value2) {
			return ((value1 == value2) ? 0 : 1);
		}

		/// <summary>
		/// Uses invariant-culture rules while ignoring case, Hiragana versus Katakana, and half
		/// versus full width, so "abc", "ABC" and full-width "ＡＢＣ" all compare as 0. The sign of
		/// the result orders unequal strings.
		/// </summary>
		internal static int CompareIgnoreCaseKanaWidth(string a, string b) {
			return System.Globalization.CultureInfo.InvariantCulture.CompareInfo.Compare(a, b,
							System.Globalization.CompareOptions.IgnoreCase |
							System.Globalization.CompareOptions.IgnoreKanaType |
							System.Globalization.CompareOptions.IgnoreWidth);
		}

		/// <summary>
		/// Unlike the Create helpers, this method throws by itself. parameterName becomes the
		/// exception's ParamName, and any non-null value passes, including DBNull.Value.
		/// </summary>
		internal static void RequireNotNull(object value, string parameterName) {
			if (value == null) {
				throw CreateArgumentNullWithMessage(parameterName);
			}
		}

		#region IsNotFatal

		/// <summary>
		/// Types are compared exactly, so InsufficientMemoryException, which derives from
		/// OutOfMemoryException, counts as not fatal. NullReferenceException is grouped with the
		/// three runtime failures as fatal. A null e throws from GetType.
		/// </summary>
		internal static bool IsNotFatal(Exception e) {
			Type type = e.GetType();
			return ((type != StackOverflowType) &&
					(type != OutOfMemoryType) &&
					(type != ThreadAbortType) &&
					(type != NullReferenceType));
		}
		#endregion

		#region GetSqlState

		/// <summary>
		/// Reads the SQLSTATE stored in the exception's Data under the key "JalroNia.SQLState". A
		/// missing entry or a value that is not a string gives the generic "00000". The result is
		/// never null.
		/// </summary>
		internal static string GetSqlState(DbException e) {
			string state = null;
			// Return non-null SQLState if the exception
			// carries a non-null SQLState:
			if (e.Data != null) {
				// Exception.Data yields null for an absent key, and as turns a non-string value
				// into null, so both cases reach the default below.
				state = e.Data["JalroNia.SQLState"] as string;
			}
			if (null == state)
				// If not, return the generic value:
				state = "00000";

			return state;
		}

		#endregion

		#region Generic exception helper methods

		#region NotSupportedException factory methods

		/// <summary>
		/// Plain form of the pattern each generic helper follows: construct, trace, return. The
		/// parameterless constructor leaves the framework's default message.
		/// </summary>
		internal static NotSupportedException CreateNotSupported() {
			NotSupportedException e = new NotSupportedException();
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// Protected, so it is reachable from the specific helpers below and from derived classes.
		/// The message is used as given, without formatting, so any braces in it stay literal.
		/// </summary>
		protected static NotSupportedException CreateNotSupportedWithMessage(string message) {
			NotSupportedException e = new NotSupportedException(message);
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// string.Format fills {0}, {1} and so on from re_args in order; e.g. "{0} of {1}" with
		/// ("a", "b") gives "a of b". A placeholder index past the end of re_args throws
		/// FormatException before any exception is built or traced.
		/// </summary>
		protected static NotSupportedException CreateNotSupportedFormat(string re_errorMessage,
																	params object[] re_args) {
			string message = string.Format(re_errorMessage, re_args);
			NotSupportedException e = new NotSupportedException(message);
			TraceLogger.TraceError(e);
			return e;
		}
		#endregion

		#region ArgumentException

		internal static ArgumentException CreateArgument() {
			ArgumentException e = new ArgumentException();
			TraceLogger.TraceError(e);
			return e;
		}

		protected static ArgumentException CreateArgumentWithMessage(string message) {
			ArgumentException e = new ArgumentException(message);
			TraceLogger.TraceError(e);
			return e;
		}

		protected static ArgumentException CreateArgumentFormat(string re_errorMessage,
																	params object[] re_args) {
			string message = string.Format(re_errorMessage, re_args);

			ArgumentException e = new ArgumentException(message);
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// One value fills {0}, and inner becomes InnerException, so the underlying failure stays
		/// reachable; a null value formats as an empty string.
		/// </summary>
		protected static ArgumentException CreateArgumentWithInner(string re_errorMessage,
																	object value,
																	Exception inner) {
			string message = string.Format(re_errorMessage, value);

			ArgumentException e = new ArgumentException(message, inner);
			TraceLogger.TraceError(e);
			return e;

		}
		#endregion

		#region NullReferenceException

		internal static NullReferenceException CreateNullReference() {
			NullReferenceException e = new NullReferenceException();
			TraceLogger.TraceError(e);
			return e;
		}
		#endregion

		#region OverflowException            

		internal static OverflowException CreateOverflow() {
			OverflowException e = new OverflowException();
			TraceLogger.TraceError(e);
			return e;
		}
		#endregion

		#region ArgumentNullException

		internal static ArgumentNullException CreateArgumentNull() {
			ArgumentNullException e = new ArgumentNullException();
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// The single string goes to ArgumentNullException's parameter-name constructor, so it sets
		/// ParamName and the message stays the framework default.
		/// </summary>
		internal static ArgumentNullException CreateArgumentNullWithMessage(string parameterName) {
			ArgumentNullException e = new ArgumentNullException(parameterName);
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// Sets both ParamName and a literal message through the (paramName, message) constructor.
		/// </summary>
		protected static ArgumentNullException CreateArgumentNullWithParam(string parameterName,
															string message) {
			ArgumentNullException e = new ArgumentNullException(parameterName, message);
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// Works like the other formatted helpers, but the built text becomes the message while
		/// parameterName stays separate as ParamName.
		/// </summary>
		protected static ArgumentNullException CreateArgumentNullFormat(string parameterName,
															string re_errorMessage,
															params object[] re_args) {
			string message = string.Format(re_errorMessage, re_args);
			ArgumentNullException e = new ArgumentNullException(parameterName, message);
			TraceLogger.TraceError(e);
			return e;
		}
		#endregion

		#region FormatException and ArithmeticException

		internal static FormatException CreateFormatError() {
			FormatException e = new FormatException();
			TraceLogger.TraceError(e);
			return e;
		}

		internal static ArithmeticException CreateArithmeticError() {
			ArithmeticException e = new ArithmeticException();
			TraceLogger.TraceError(e);
			return e;
		}
		#endregion

		#region InvalidCastException

		internal static InvalidCastException CreateInvalidCast() {
			InvalidCastException e = new InvalidCastException();
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// Formats in the same way as CreateArgumentFormat; CreateCollectionInvalidType builds its
		/// cast error through it.
		/// </summary>
		protected static InvalidCastException CreateInvalidCastFormat(string re_errorMessage,
																		 params object[] re_args) {
			string message = string.Format(re_errorMessage, re_args);
			InvalidCastException e = new InvalidCastException(message);
			TraceLogger.TraceError(e);
			return e;
		}
		#endregion

		#region InvalidOperationException

		internal static InvalidOperationException CreateInvalidOperation() {
			InvalidOperationException e = new InvalidOperationException();
			TraceLogger.TraceError(e);
			return e;
		}

		protected static InvalidOperationException CreateInvalidOperationWithMessage(string message) {
			InvalidOperationException e = new InvalidOperationException(message);
			TraceLogger.TraceError(e);
			return e;
		}

		protected static InvalidOperationException CreateInvalidOperationFormat(string re_errorMessage,
																	params object[] re_args) {
			string message = string.Format(re_errorMessage, re_args);

			InvalidOperationException e = new InvalidOperationException(message);
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// Same shape as CreateArgumentWithInner: one formatted value plus a chained inner
		/// exception.
		/// </summary>
		protected static InvalidOperationException CreateInvalidOperationWithInner(string re_errorMessage,
																	object value,
																	Exception inner) {
			string message = string.Format(re_errorMessage, value);

			InvalidOperationException e = new InvalidOperationException(message, inner);
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// Two values fill {0} and {1}; CreateQueryFailed and CreateHelperNotFoundWithInner use it.
		/// </summary>
		protected static InvalidOperationException CreateInvalidOperationWithTwoArgsAndInner(string re_errorMessage,
																	object value1,
																	object value2,
																	Exception inner) {
			string message = string.Format(re_errorMessage, value1, value2);

			InvalidOperationException e = new InvalidOperationException(message, inner);
			TraceLogger.TraceError(e);
			return e;
		}
		#endregion

		#region IndexOutOfRangeException

		internal static IndexOutOfRangeException CreateIndexOutOfRange() {
			IndexOutOfRangeException e = new IndexOutOfRangeException();
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// CreateColumnIndexOutOfRange and CreateInvalidColumnIndex pass their CommonStrings text
		/// through here unformatted.
		/// </summary>
		protected static IndexOutOfRangeException CreateIndexOutOfRangeWithMessage(string message) {
			IndexOutOfRangeException e = new IndexOutOfRangeException(message);
			TraceLogger.TraceError(e);
			return e;
		}

		protected static IndexOutOfRangeException CreateIndexOutOfRangeFormat(string re_errorMessage,
																	params object[] re_args) {
			string message = string.Format(re_errorMessage, re_args);

			IndexOutOfRangeException e = new IndexOutOfRangeException(message);
			TraceLogger.TraceError(e);
			return e;
		}
		#endregion

		#region ArgumentOutOfRangeException

		/// <summary>
		/// The false in the attribute makes use a warning, not an error; the result carries no
		/// ParamName.
		/// </summary>
		[Obsolete("Use other overload with name of parameter", false)]
		internal static ArgumentOutOfRangeException CreateArgumentOutOfRange() {
			ArgumentOutOfRangeException e = new ArgumentOutOfRangeException();
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// As with CreateArgumentNullWithMessage, the string is a parameter name, not message text:
		/// it fills ParamName, and the framework supplies the message.
		/// </summary>
		internal static ArgumentOutOfRangeException CreateArgumentOutOfRangeWithMessage(string parameterName) {
			ArgumentOutOfRangeException e = new ArgumentOutOfRangeException(parameterName);
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// The formatted text is the message and parameterName is the ParamName;
		/// CreateInvalidEnumValue passes the enum's type name as both.
		/// </summary>
		protected static ArgumentOutOfRangeException CreateArgumentOutOfRangeFormat(string parameterName,
																	string re_errorMessage,
																	params object[] re_args) {
			string message = string.Format(re_errorMessage, re_args);

			ArgumentOutOfRangeException e = new ArgumentOutOfRangeException(parameterName, message);
			TraceLogger.TraceError(e);
			return e;
		}
		#endregion


		#region NoNullAllowedException
		/// <summary>
		/// NoNullAllowedException comes from System.Data; its message is used unformatted.
		/// </summary>
		protected static NoNullAllowedException CreateNoNullAllowed(string message) {
			NoNullAllowedException e = new NoNullAllowedException(message);
			TraceLogger.TraceError(e);
			return e;
		}
		#endregion

		#region OperationCanceledException

		protected static OperationCanceledException CreateOperationCanceled(string message) {
			OperationCanceledException e = new OperationCanceledException(message);
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// Keeps innerException as the cause; CreateBulkCopyAbortedWithInner builds through it.
		/// </summary>
		protected static OperationCanceledException CreateOperationCanceledWithInner(string message, Exception innerException) {
			OperationCanceledException e = new OperationCanceledException(message, innerException);
			TraceLogger.TraceError(e);
			return e;
		}
		#endregion

		#endregion Generic exception helper methods

		#region Specific exception helper methods

		// Operation Errors

		internal static ArgumentException CreateKeywordNotSupported(string keyword) {
			// Each specific helper from here on picks one CommonStrings text and hands its
			// arguments to a generic helper, which does the tracing.
			return CreateArgumentFormat(CommonStrings.KEYWORD_NOT_SUPPORTED, keyword);
		}

		internal static ArgumentException CreateInvalidSize(int value) {
			return CreateArgumentFormat(CommonStrings.INVALID_SIZE_VALUE, value);
		}

		internal static InvalidOperationException CreateBadConnection() {
			return CreateInvalidOperationWithMessage(CommonStrings.BAD_CONNECTION);
		}

		internal static InvalidOperationException CreateTransactionNotActive() {
			return CreateInvalidOperationWithMessage(CommonStrings.TXN_NOT_ACTIVE);
		}

		internal static InvalidOperationException CreateReaderOpen() {
			return CreateInvalidOperationWithMessage(CommonStrings.READER_OPEN);
		}

		internal static InvalidOperationException CreateConnectionRequiredForDeriveParams() {
			return CreateInvalidOperationWithMessage(CommonStrings.CONNECTION_REQUIRED_TO_DERIVE_PARAMS);
		}

		internal static InvalidOperationException CreateTransactionRequired() {
			return CreateInvalidOperationWithMessage(CommonStrings.TRANSACTION_REQURED);
		}

		internal static InvalidOperationException CreateTransactionConnectionMismatch() {
			return CreateInvalidOperationWithMessage(CommonStrings.TRANSACTION_CONNECTION_MISMATCH);
		}

		internal static InvalidOperationException CreateCommandTextNotInitialized() {
			return CreateInvalidOperationWithMessage(CommonStrings.CMDTXT_NOT_INITIALIZED);
		}

		internal static InvalidOperationException CreateConnectionStringNotInitialized() {
			return CreateInvalidOperationWithMessage(CommonStrings.CONSTR_NOT_INITIALIZED);
		}

		internal static InvalidOperationException CreateNoDtcInstallationWithCause(Exception e) {
			// The cause is formatted into the message through its ToString, not attached, so
			// InnerException stays null.
			return CreateInvalidOperationFormat(CommonStrings.NO_DTC_INSTALLATION, e);
		}

		internal static InvalidOperationException CreateNoDtcInstallation() {
			// Uses the same text as the overload above, but passes it without formatting.
			return CreateInvalidOperationWithMessage(CommonStrings.NO_DTC_INSTALLATION);
		}

		internal static InvalidOperationException CreateConnectionPoolTimeout() {
			return CreateInvalidOperationWithMessage(CommonStrings.CONNECTION_POOL_TIMEOUT);
		}

		internal static InvalidOperationException CreateConnectionAlreadyOpen() {
			return CreateInvalidOperationWithMessage(CommonStrings.CONNECTION_ALREADY_OPEN);
		}

		internal static IndexOutOfRangeException CreateColumnIndexOutOfRange() {
			return CreateIndexOutOfRangeWithMessage(CommonStrings.COLUMN_INDEX_OUT_OF_RANGE);
		}

		[Obsolete("Let the System.Array validate index", false)]
		internal static IndexOutOfRangeException CreateInvalidColumnIndex() {
			return CreateIndexOutOfRangeWithMessage(CommonStrings.INVALID_COLUMN_INDEX);
		}

		// Parameter Errors

		internal static ArgumentException CreateInvalidParameterDbType() {
			return CreateArgumentWithMessage(CommonStrings.INVALID_PARAMETER_DBTYPE);
		}


		// Collection Errors

		internal static ArgumentNullException CreateArgumentNullForCollection(string parameterName, IDataParameterCollection collection, Type type) {
			// Reports the collection's runtime type through GetType, so collection must be
			// non-null.
			return CreateArgumentNullForCollectionTypes(parameterName, collection.GetType(), type);
		}

		internal static ArgumentNullException CreateArgumentNullForCollectionTypes(string parameterName, Type collectionType, Type type) {
			// collectionType and type go in as Type objects, so Format prints their full names
			// through ToString.
			return CreateArgumentNullFormat(parameterName, CommonStrings.COLLECTION_NULL_VALUE, collectionType, type);
		}

		internal static ArgumentException CreateConnectionStringSyntax(int index) {
			return CreateArgumentFormat(CommonStrings.CONNECTION_STRING_SYNTAX, index);
		}

		internal static ArgumentException CreateInvalidConnectionOption(string keyword) {
			// Delegates with a null inner, so the message matches the inner-exception form but
			// InnerException is null.
			return CreateInvalidConnectionOptionWithInner(keyword, null);
		}

		internal static ArgumentException CreateInvalidMinMaxPoolSize() {
			return CreateArgumentWithMessage(CommonStrings.INVALID_MIN_MAX_POOL_SIZE_VALUES);
		}

		internal static ArgumentException CreateInvalidConnectionOptionWithInner(string keyword, Exception inner) {
			// keyword fills {0}; inner, when non-null, becomes InnerException.
			return CreateArgumentWithInner(CommonStrings.INVALID_CONNECTION_OPTION_VALUE, keyword, inner);
		}

		internal static InvalidOperationException CreateOpenConnectionPropertySet(string property, System.Data.ConnectionState state) {
			// Only Open selects the open wording; every other state, e.g. Connecting or Broken,
			// gets the closed wording.
			String state2 = (state == System.Data.ConnectionState.Open) ?
				CommonStrings.CONNECTION_STATE_OPEN : CommonStrings.CONNECTION_STATE_CLOSED;
			// property fills {0} and the chosen state text fills {1}.
			return CreateInvalidOperationFormat(CommonStrings.OPEN_CONNECTION_PROPERTY_SET, property, state2);
		}

		internal static InvalidOperationException CreateTransactionPresent() {
			return CreateInvalidOperationWithMessage(CommonStrings.TRANSACTION_PRESENT);
		}

		internal static ArgumentOutOfRangeException CreateInvalidEnumValue(Type type, int value) {
			// type.Name serves as both ParamName and {0}, and the raw number fills {1}; e.g.
			// (CommandType)99 gives ParamName "CommandType" with the arguments "CommandType" and
			// 99.
			return CreateArgumentOutOfRangeFormat(type.Name, CommonStrings.INVALID_ENUMERATION_VALUE, type.Name, value);
		}

		internal static ArgumentOutOfRangeException CreateInvalidUpdateRowSource(UpdateRowSource value) {
			// The int cast keeps the raw value, so an undefined member still prints as its number.
			return CreateInvalidEnumValue(typeof(UpdateRowSource), (int)value);
		}

		internal static ArgumentOutOfRangeException CreateInvalidCommandType(CommandType value) {
			return CreateInvalidEnumValue(typeof(CommandType), (int)value);
		}

		internal static ArgumentOutOfRangeException CreateInvalidParameterDirection(ParameterDirection value) {
			return CreateInvalidEnumValue(typeof(ParameterDirection), (int)value);
		}

		internal static ArgumentOutOfRangeException CreateInvalidDataRowVersion(DataRowVersion value) {
			return CreateInvalidEnumValue(typeof(DataRowVersion), (int)value);
		}

		internal static InvalidOperationException CreateDataReaderNoData() {
			return CreateInvalidOperationWithMessage(CommonStrings.DATA_READER_NO_DATA);
		}

		internal static InvalidOperationException CreateDataReaderClosed(string method) {
			return CreateInvalidOperationFormat(CommonStrings.DATA_READER_IS_CLOSED, method);
		}

		internal static ArgumentException CreateInvalidOffset(int value) {
			return CreateArgumentFormat(CommonStrings.INVALID_OFFSET_VALUE, value);
		}

		internal static IndexOutOfRangeException CreateParameterNameIndexOutOfRange(string name, IDataParameterCollection collection, Type type) {
			// Fixes the second argument to the literal "ParameterName" and reads the collection's
			// runtime type, so collection must be non-null.
			return CreateCollectionIndexStringOutOfRange(type, "ParameterName", name, collection.GetType());
		}

		internal static IndexOutOfRangeException CreateCollectionIndexStringOutOfRange(Type type, string message, string name, Type collectionType) {
			// The arguments fill {0} to {3} in order: type as a Type object, so its full name
			// prints, then message, name, and collectionType.Name, which is only the short name.
			return CreateIndexOutOfRangeFormat(CommonStrings.COLLECTION_INDEX_STRING, type, message, name, collectionType.Name);
		}

		internal static ArgumentException CreateCollectionRemoveInvalid(Type expectedType, ICollection collection) {
			// Both types appear by their short Name; collection must be non-null.
			return CreateArgumentFormat(CommonStrings.COLLECTION_REMOVE_INVALID_OBJECT, expectedType.Name, collection.GetType().Name);
		}

		internal static IndexOutOfRangeException CreateCollectionIndexIntOutOfRange(int index, IDataParameterCollection collection) {
			// The collection's current Count goes into the message next to the bad index; e.g.
			// index 5 on a 3-item collection gives the arguments 5, the type name and 3.
			return CreateCollectionIndexIntDetailed(index, collection.GetType(), collection.Count);
		}

		internal static IndexOutOfRangeException CreateCollectionIndexIntDetailed(int index, Type type, int collectionCount) {
			return CreateIndexOutOfRangeFormat(CommonStrings.COLLECTION_INDEX_INT32, index, type.Name, collectionCount);
		}

		internal static ArgumentException CreateCollectionIsParent(Type expectedType, IDataParameterCollection collection) {
			return CreateArgumentFormat(CommonStrings.COLLECTION_IS_PARENT, expectedType.Name, collection.GetType().Name);
		}

		/// <summary>
		/// Declared as Exception although an ArgumentException is built, so callers see only the
		/// base type unless they cast.
		/// </summary>
		internal static Exception CreateCollectionIsNotParent(Type expectedType, IDataParameterCollection collection) {
			return CreateArgumentFormat(CommonStrings.COLLECTION_IS_NOT_PARENT, expectedType.Name, collection.GetType().Name);
		}

		/// <summary>
		/// Returns Exception, so the static type hides that the built object is an
		/// InvalidCastException.
		/// </summary>
		internal static Exception CreateCollectionInvalidTypeFromCollection(IDataParameterCollection collection, Type itemType, object value) {
			return CreateCollectionInvalidType(collection.GetType(), itemType, value);
		}

		internal static InvalidCastException CreateCollectionInvalidType(Type collectionType, Type itemType, object value) {
			// value.GetType() requires a non-null value; the arguments are the collection, item
			// and actual value type names, in that order.
			return CreateInvalidCastFormat(CommonStrings.COLLECTION_INVALID_TYPE, collectionType.Name, itemType.Name, value.GetType().Name);
		}

		// DbMetaDataFactory Errors

		internal static ArgumentException CreateTooManyRestrictions(string collectionName) {
			return CreateArgumentFormat(CommonStrings.TOO_MANY_RESTRICTIONS, collectionName);
		}

		internal static InvalidOperationException CreateQueryFailed(string collectionName, DbException e) {
			// The DbException's Message fills {1}, and the DbException itself becomes
			// InnerException, so its text shows both in the message and in the chain.
			return CreateInvalidOperationWithTwoArgsAndInner(CommonStrings.QUERY_FAILED, collectionName, e.Message, e);
		}

		internal static InvalidOperationException CreateCollectionTimedOut(string collectionName, DbException e) {
			// Only collectionName is formatted; e is kept solely as InnerException.
			return CreateInvalidOperationWithInner(CommonStrings.COLLECTION_TIMED_OUT, collectionName, e);
		}

		internal static ArgumentException CreateUndefinedCollection(string collectionName) {
			return CreateArgumentFormat(CommonStrings.UNDEFINED_COLLECTION, collectionName);
		}

		internal static ArgumentException CreateUnsupportedVersion(string collectionName) {
			return CreateArgumentFormat(CommonStrings.UNSUPPORTED_VERSION, collectionName);
		}

		internal static ArgumentException CreateMissingRestrictionDefault() {
			return CreateArgumentWithMessage(CommonStrings.MISSING_RESTRICTION_DEFAULT);
		}

		internal static InvalidOperationException CreateNoParallelTransactions() {
			return CreateInvalidOperationWithMessage(CommonStrings.NO_PARALLEL_TRANSACTIONS);
		}
		internal static InvalidOperationException CreateEnlistFailed() {
			return CreateInvalidOperationWithMessage(CommonStrings.ENLIST_FAILED);
		}

		internal static ArgumentException CreateEmptyDatabaseName() {
			return CreateArgumentWithMessage(CommonStrings.EMPTY_DATABASE_NAME);
		}

		internal static ArgumentException CreateRequiredRestrictionNotSpecified(string collectionName) {
			return CreateArgumentFormat(CommonStrings.REQUIRED_RESTRICTION_NOT_SPECIFIED, collectionName);
		}

		internal static InvalidOperationException CreateCpuCountViolation(int cpuCount, int actualCount) {
			// cpuCount fills {0} and actualCount fills {1}.
			return CreateInvalidOperationFormat(CommonStrings.CPU_COUNT_VIOLATION, cpuCount, actualCount);
		}

		internal static ArgumentException CreateBadFieldOffset() {
			return CreateArgumentWithMessage(CommonStrings.BAD_FIELD_OFFSET);
		}

		internal static InvalidOperationException CreateNamedParameterMarkerMismatch(string paramName) {
			return CreateInvalidOperationFormat(CommonStrings.NAMED_PARAMETER_MARKER_MISMATCH, paramName);
		}

		internal static ArgumentException CreateUnsupportedParameterMode() {
			return CreateArgumentWithMessage(CommonStrings.UNSUPPORTED_PARAMETER_MODE);
		}

		internal static InvalidOperationException CreateHelperNotFoundWithInner(string className, string helperName, Exception e) {
			// Shares the HELPER_NOT_FOUND text with CreateHelperNotFound below; this overload also
			// chains e as InnerException.
			return CreateInvalidOperationWithTwoArgsAndInner(CommonStrings.HELPER_NOT_FOUND, className, helperName, e);
		}

		internal static InvalidOperationException CreateHelperNotFound(string className, string helperName) {
			return CreateInvalidOperationFormat(CommonStrings.HELPER_NOT_FOUND, className, helperName);
		}

		internal static InvalidOperationException CreateCannotChangeCurrentUser() {
			return CreateInvalidOperationWithMessage(CommonStrings.CANNOT_CHANGE_CURRENTUSER);
		}

		internal static ArgumentException CreateCannotSpecifyOptionAgain(string optName) {
			return CreateArgumentFormat(CommonStrings.CANNOT_SPECIFY_OPTION_AGAIN, optName);
		}

		internal static InvalidOperationException CreateGssError(string desc, Exception e) {
			// desc fills {0}, and e is chained as InnerException.
			return CreateInvalidOperationWithInner(CommonStrings.GSS_ERROR, desc, e);
		}

		internal static ArgumentException CreateSupersededOptionsConflict(string newOpt, string otherOpt) {
			// newOpt fills {0} and otherOpt fills {1}.
			return CreateArgumentFormat(
					CommonStrings.SUPERSEDED_OPTIONS_CANT_COEXIST, newOpt, otherOpt);
		}

		internal static InvalidOperationException CreatePrepareRequiresParamSize() {
			return CreateInvalidOperationWithMessage(CommonStrings.PREPARE_REQUIRES_PARAM_SIZE);
		}

		internal static InvalidOperationException CreatePrepareRequiresParamType() {
			return CreateInvalidOperationWithMessage(CommonStrings.PREPARE_REQUIRES_PARAM_TYPE);
		}

		internal static InvalidOperationException CreateBulkCopyNonUniformColumnMapping() {
			return CreateInvalidOperationWithMessage(CommonStrings.BULK_COPY_NON_UNIFORM_COLUMN_MAPPING_COLLECTION);
		}

		internal static InvalidOperationException CreateBulkCopyUndefinedColumnMapping() {
			return CreateInvalidOperationWithMessage(CommonStrings.BULK_COPY_UNDEFINED_COLUMN_MAPPING);
		}

		internal static InvalidOperationException CreateBulkCopyInProgressChangesProhibited() {
			return CreateInvalidOperationWithMessage(CommonStrings.BULK_COPY_IN_PROGRESS_CHANGES_PROHIBITED);
		}

		internal static InvalidOperationException CreateBulkCopyConflictingTransaction() {
			return CreateInvalidOperationWithMessage(CommonStrings.BULK_COPY_CONFLICTING_TRANSACTION_OPTION);
		}

		internal static InvalidOperationException CreateBulkSourceColumnNotFound(string cName) {
			return CreateInvalidOperationFormat(CommonStrings.BULK_SOURCE_COLUMN_NOT_FOUND, cName);
		}

		internal static InvalidOperationException CreateBulkSourceColumnNotFoundWithInner(string cName, Exception e) {
			// Same text as CreateBulkSourceColumnNotFound, plus e as InnerException.
			return CreateInvalidOperationWithInner(CommonStrings.BULK_SOURCE_COLUMN_NOT_FOUND, cName, e);
		}

		internal static InvalidOperationException CreateBulkCopyConversionFailed(Exception e) {
			// e is formatted into the message through ToString and is not kept as InnerException.
			return CreateInvalidOperationFormat(CommonStrings.BULK_COPY_CONVERSION_FAILED, e);
		}

		internal static OperationCanceledException CreateBulkCopyAborted() {
			// An OperationCanceledException, not an InvalidOperationException like the other
			// bulk-copy helpers; neither type derives from the other, so a catch for one does not
			// catch the other.
			return CreateOperationCanceled(CommonStrings.BULK_COPY_ABORTED);
		}

		internal static OperationCanceledException CreateBulkCopyAbortedWithInner(Exception innerException) {
			return CreateOperationCanceledWithInner(CommonStrings.BULK_COPY_ABORTED, innerException);
		}

		internal static InvalidOperationException CreateBulkCopyInvalidDestinationWithInner(string table, Exception e) {
			return CreateInvalidOperationWithInner(CommonStrings.BULK_COPY_INVALID_DESTINATION_TABLE, table, e);
		}

		internal static InvalidOperationException CreateBulkCopyInvalidDestination(string table) {
			// table fills {0}; unlike the overload above, there is no inner exception.
			return CreateInvalidOperationFormat(CommonStrings.BULK_COPY_INVALID_DESTINATION_TABLE, table);
		}

		internal static ArgumentException CreateMutuallyExclusiveOptions(string firstOption, string secondOption) {
			return CreateArgumentFormat(CommonStrings.MUTUALLY_EXCLUSIVE_OPTIONS, firstOption, secondOption);
		}

		internal static InvalidOperationException CreateReaderAlreadyActive() {
			return CreateInvalidOperationWithMessage(CommonStrings.READER_ALREADY_ACTIVE_FOR_CONNECTION);
		}

		internal static NotSupportedException CreateCrossProviderBulkUnsupported() {
			// Unlike the helpers around it, this yields a NotSupportedException.
			return CreateNotSupportedWithMessage(CommonStrings.CROSS_PROVIDER_BULK_UNSUPPORTED);
		}


		#region Missing generic exceptions
		/// <summary>
		/// Builds the same default-message FormatException as CreateFormatError.
		/// </summary>
		internal static FormatException CreateFormatException() {
			FormatException e = new FormatException();
			TraceLogger.TraceError(e);
			return e;
		}

		/// <summary>
		/// Builds the same default-message ArithmeticException as CreateArithmeticError.
		/// </summary>
		internal static ArithmeticException CreateArithmeticException() {
			ArithmeticException e = new ArithmeticException();
			TraceLogger.TraceError(e);
			return e;
		}
		#endregion

		internal static InvalidOperationException CreateBulkCopyRowLimitExceeded() {
			// Unlike the other helpers, this exception is created without being passed to
			// TraceLogger.TraceError.
			return new InvalidOperationException(CommonStrings.BULK_COPY_ROW_LIMIT_EXCEEDED);
		}

		internal static InvalidOperationException CreateUnableToLoadAssembly(string assemblyName, Exception innerException) {
			// assemblyName fills {0}, and innerException becomes InnerException.
			return CreateInvalidOperationWithInner(CommonStrings.UNABLE_TO_LOAD_ASSEMBLY, assemblyName, innerException);
		}

		internal static InvalidOperationException CreateUnableToLoadType(string typeName, Exception innerException) {
			return CreateInvalidOperationWithInner(CommonStrings.UNABLE_TO_LOAD_TYPE, typeName, innerException);
		}

		internal static InvalidOperationException CreateUnableToLoadMethod(string assemblyName, string methodName) {
			// No inner exception is kept; both names are formatted into the text.
			return CreateInvalidOperationFormat(CommonStrings.UNABLE_TO_LOAD_METHOD, assemblyName, methodName);
		}

		#endregion Specific exception helper methods

	}

	#endregion ExceptionFactory
}
