/*
 * Builds the exceptions the driver raises, plus a few small null, string and error-kind checks.
 * Nearly every factory creates an exception, passes it to Tracer.FlowControl and returns it
 * without throwing, so the caller writes the throw and the trace comes first. The protected
 * primitives pair one exception type with an optional String.Format step. The named helpers below
 * them bind a CommonStrings template to one of those primitives. The static constructor fills
 * static fields once: cached exception types for IsRecoverable and operating-system flags.
 */
using System;
using System.Collections;
using JalroNia.Common;

namespace MiviTra.Common
{
    /// <summary>
    /// Has no instance state. Derived classes can reach the protected primitives, while internal
    /// callers use the internal factories.
    /// </summary>
    internal class ExceptionFactory // Helper
    {
        internal const string Revision = "$Revision:   1.58.1.0  $";

        /// <summary>
        /// Cached Type objects that IsRecoverable compares against. They are set once by the static
        /// constructor and never reassigned.
        /// </summary>
        private static readonly Type StackOverflowType;

        private static readonly Type OutOfMemoryType;

        private static readonly Type ThreadAbortType;

        private static readonly Type NullReferenceType;

        /// <summary>
        /// True when Environment.OSVersion reports the Win32NT platform, computed once when the
        /// type loads.
        /// </summary>
        internal static readonly bool IsWindowsNt;

        /// <summary>
        /// Needs IsWindowsNt and a major version of at least 5. For example, version 6.1 on Win32NT
        /// gives true, while a non-NT platform gives false whatever its version.
        /// </summary>
        internal static readonly bool IsWindows2000OrLater;

        /// <summary>
        /// Runs once before the class is first used, so the type caches and OS flags stay fixed for
        /// the life of the process.
        /// </summary>
        static ExceptionFactory()
        {
            StackOverflowType = typeof(StackOverflowException);
            OutOfMemoryType = typeof(OutOfMemoryException);
            ThreadAbortType = typeof(System.Threading.ThreadAbortException);
            NullReferenceType = typeof(NullReferenceException);
            IsWindowsNt = (PlatformID.Win32NT == Environment.OSVersion.Platform);
            // IsWindowsNt must be assigned before this line because this line reads it; swapping
            // the two assignments would make this flag always false.
            IsWindows2000OrLater = (IsWindowsNt && (5 <= Environment.OSVersion.Version.Major));
        }

        #region Various error checks

        /// <summary>
        /// Maps a Type to a new parameterless instance by exact Type equality, so subclasses never
        /// match. ObjectDisposedException, an unknown type or null all fall through to
        /// InvalidOperationException. The result is traced and returned, not thrown.
        /// </summary>
        [Obsolete("Use generic methods instead like InvalidOperation or Argument or ...")]
        internal static Exception CreateExceptionForType(Type exceptionType)
        {
            Exception e1 = null;
            // Each test is exact equality, so the relative order of the ArgumentNullException and
            // ArgumentException branches does not change the outcome.
            if (exceptionType == typeof(IndexOutOfRangeException))
                e1 = new IndexOutOfRangeException();
            else if (exceptionType == typeof(ArgumentOutOfRangeException))
                e1 = new ArgumentOutOfRangeException();
            else if (exceptionType == typeof(InvalidOperationException))
                e1 = new InvalidOperationException();
            else if (exceptionType == typeof(InvalidCastException))
                e1 = new InvalidCastException();
            else if (exceptionType == typeof(ArgumentNullException))
                e1 = new ArgumentNullException();
            else if (exceptionType == typeof(ArgumentException))
                e1 = new ArgumentException();
            else if (exceptionType == typeof(NotSupportedException))
                e1 = new NotSupportedException();
            else if (exceptionType == typeof(NullReferenceException))
                e1 = new NullReferenceException();
            else if (exceptionType == typeof(OverflowException))
                e1 = new OverflowException();
            else
                e1 = new InvalidOperationException();
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Returns the ambient System.Transactions transaction of the current context, or null when
        /// none is active.
        /// </summary>
        internal static System.Transactions.Transaction CurrentTransaction()
        {
            return System.Transactions.Transaction.Current;
        }

        /// <summary>
        /// Behaves like String.IsNullOrEmpty: null and "" give true, while whitespace such as " "
        /// gives false.
        /// </summary>
        internal static bool IsNullOrEmpty(string value)
        {
            return (null == value || 0 == value.Length);
        }

        /// <summary>
        /// DBNull.Value is a singleton, so this reference comparison catches every DBNull. An empty
        /// string or a boxed zero gives false.
        /// </summary>
        internal static bool IsNullOrDbNull(object value)
        {
            return (null == value || DBNull.Value == value);
        }

        /// <summary>
        /// This is not an ordering. Static object.Equals treats two nulls as equal and otherwise
        /// uses the string's ordinal, case-sensitive Equals, so "a" vs "A" gives 1 and "a" vs "a"
        /// gives 0. It never returns a negative number, so it only suits equality tests.
        /// </summary>
        internal static int CompareStringInequality(string left, string right)
        {
            return (!Equals(left, right) ? 1 : 0);
        }

        /// <summary>
        /// Returns a negative, zero or positive result using invariant-culture rules that ignore
        /// case, hiragana versus katakana, and half versus full width. For example, "abc" against
        /// "ABC" gives 0, and full-width "Ａ" against "a" also gives 0.
        /// </summary>
        internal static int CompareIgnoringCaseKanaWidth(string left, string right)
        {
            return System.Globalization.CultureInfo.InvariantCulture.CompareInfo.Compare(
                left, right,
                System.Globalization.CompareOptions.IgnoreCase |
                System.Globalization.CompareOptions.IgnoreKanaType |
                System.Globalization.CompareOptions.IgnoreWidth);
        }

        /// <summary>
        /// Throws instead of returning. The exception comes from CreateArgumentNullForParam, so it
        /// is traced before the throw and carries paramName as its ParamName.
        /// </summary>
        internal static void ThrowIfNull(object value, string paramName)
        {
            if (null == value)
            {
                throw CreateArgumentNullForParam(paramName);
            }
        }

        #endregion

        /// <summary>
        /// Treats an exception as recoverable unless its exact runtime type is
        /// StackOverflowException, OutOfMemoryException, ThreadAbortException or
        /// NullReferenceException. Because the match is exact, InsufficientMemoryException, which
        /// derives from OutOfMemoryException, counts as recoverable. The argument must be non-null,
        /// because GetType is called on it.
        /// </summary>
        internal static bool IsRecoverable(Exception exception)
        {
            Type e1 = exception.GetType();
            if (e1 != StackOverflowType && e1 != OutOfMemoryType && e1 != ThreadAbortType)
            {
                return e1 != NullReferenceType;
            }
            return false;
        }

        /// <summary>
        /// Reads the SQLSTATE that the driver stores under the "JalroNia.SQLState" key of
        /// Exception.Data. When the key is absent or its value is not a string, this falls back to
        /// "00000".
        /// </summary>
        internal static string GetSqlState(System.Data.Common.DbException dbException)
        {
            string result = null;

            // The Data indexer returns null for a missing key instead of throwing, and the as-cast
            // returns null for a non-string value, so the single null check below covers both
            // cases.
            if (null != dbException.Data)
                result = dbException.Data["JalroNia.SQLState"] as String;
            if (null == result)
                result = "00000";
            return result;
        }

        /// <summary>
        /// Like the other traced factories, this returns the exception for the caller to throw. The
        /// stack trace is recorded at the caller's throw site, not here.
        /// </summary>
        internal static NotSupportedException CreateNotSupported()
        {
            NotSupportedException e1 = new NotSupportedException();
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Protected primitive for derived classes. The message is passed through unchanged, so
        /// braces in it are not read as format placeholders.
        /// </summary>
        protected static NotSupportedException CreateNotSupportedWithMessage(string message)
        {
            NotSupportedException e1 = new NotSupportedException(message);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Formats with String.Format under the current culture before constructing. A template
        /// with more placeholders than args, such as "{0} {1}" with one arg, throws FormatException
        /// here instead of returning this exception.
        /// </summary>
        protected static NotSupportedException CreateNotSupportedFormatted(string format, params object[] args)
        {
            string message = String.Format(format, args);
            NotSupportedException e1 = new NotSupportedException(message);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// ApplyPropertyAssignment uses this when ROWSETSIZE cannot be parsed. The message is the
        /// framework default and no ParamName is set.
        /// </summary>
        internal static ArgumentException CreateArgument()
        {
            ArgumentException e1 = new ArgumentException();
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Used by helpers whose CommonStrings template takes no arguments, so the template text
        /// goes in as stored.
        /// </summary>
        protected static ArgumentException CreateArgumentWithMessage(string message)
        {
            ArgumentException e1 = new ArgumentException(message);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Backs the ArgumentException helpers that need placeholders. For example,
        /// CreateInvalidSizeValue(-1) passes -1 as the single format argument.
        /// </summary>
        protected static ArgumentException CreateArgumentFormatted(string format, params object[] args)
        {
            string message = String.Format(format, args);
            ArgumentException e1 = new ArgumentException(message);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Takes exactly one format argument and keeps inner as InnerException, so the cause's own
        /// message and stack trace stay reachable from the wrapper.
        /// </summary>
        protected static ArgumentException CreateArgumentWithInner(string format, object arg, Exception inner)
        {
            string message = String.Format(format, arg);
            ArgumentException e1 = new ArgumentException(message, inner);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Carries no message and no inner exception, so the framework's default text is used.
        /// </summary>
        internal static NullReferenceException CreateNullReference()
        {
            NullReferenceException e1 = new NullReferenceException();
            Tracer.FlowControl(e1);
            return e1;
        }

        internal static OverflowException CreateOverflow()
        {
            OverflowException e1 = new OverflowException();
            Tracer.FlowControl(e1);
            return e1;
        }

        internal static ArgumentNullException CreateArgumentNull()
        {
            ArgumentNullException e1 = new ArgumentNullException();
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// The single string is the parameter name, not a message; the framework builds the message
        /// around it. ThrowIfNull relies on this.
        /// </summary>
        internal static ArgumentNullException CreateArgumentNullForParam(string paramName)
        {
            ArgumentNullException e1 = new ArgumentNullException(paramName);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Sets both ParamName and a caller-supplied message. The message is not formatted.
        /// </summary>
        protected static ArgumentNullException CreateArgumentNullNamed(string paramName, string message)
        {
            ArgumentNullException e1 = new ArgumentNullException(paramName, message);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// paramName is not part of args: only format is expanded with args, and then both strings
        /// go to the two-string constructor. CreateCollectionNullValueForTypes passes two Types as
        /// args.
        /// </summary>
        protected static ArgumentNullException CreateArgumentNullFormatted(string paramName, string format, params object[] args)
        {
            string message = String.Format(format, args);
            ArgumentNullException e1 = new ArgumentNullException(paramName, message);
            Tracer.FlowControl(e1);
            return e1;
        }

        internal static InvalidCastException CreateInvalidCast()
        {
            InvalidCastException e1 = new InvalidCastException();
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// CreateCollectionInvalidType calls this with three type names as args.
        /// </summary>
        protected static InvalidCastException CreateInvalidCastFormatted(string format, params object[] args)
        {
            string message = String.Format(format, args);
            InvalidCastException e1 = new InvalidCastException(message);
            Tracer.FlowControl(e1);
            return e1;
        }

        internal static InvalidOperationException CreateInvalidOperation()
        {
            InvalidOperationException e1 = new InvalidOperationException();
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Most InvalidOperationException helpers below route through here, each with one
        /// CommonStrings constant and no formatting.
        /// </summary>
        protected static InvalidOperationException CreateInvalidOperationWithMessage(string message)
        {
            InvalidOperationException e1 = new InvalidOperationException(message);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Expands format with args first. CreateConnectionStateError, for example, supplies a
        /// property name and a state word.
        /// </summary>
        protected static InvalidOperationException CreateInvalidOperationFormatted(string format, params object[] args)
        {
            string message = String.Format(format, args);
            InvalidOperationException e1 = new InvalidOperationException(message);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Takes one format argument plus an inner exception. The inner exception is attached, not
        /// formatted into the message.
        /// </summary>
        protected static InvalidOperationException CreateInvalidOperationWithInner(string format, object arg, Exception inner)
        {
            string message = String.Format(format, arg);
            InvalidOperationException e1 = new InvalidOperationException(message, inner);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Takes two format arguments and an inner exception. CreateQueryFailed uses it to put the
        /// collection name and the inner error's Message into the text while also keeping that
        /// error as InnerException.
        /// </summary>
        protected static InvalidOperationException CreateInvalidOperationWithArgs(string format, object arg0, object arg1,
                                                              Exception inner)
        {
            string message = String.Format(format, arg0, arg1);
            InvalidOperationException e1 = new InvalidOperationException(message, inner);
            Tracer.FlowControl(e1);
            return e1;
        }

        internal static IndexOutOfRangeException CreateIndexOutOfRange()
        {
            IndexOutOfRangeException e1 = new IndexOutOfRangeException();
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Used by CreateColumnIndexOutOfRange and CreateInvalidColumnIndex with fixed texts.
        /// </summary>
        protected static IndexOutOfRangeException CreateIndexOutOfRangeWithMessage(string message)
        {
            IndexOutOfRangeException e1 = new IndexOutOfRangeException(message);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Used by the collection index helpers, which pass up to four values to format.
        /// </summary>
        protected static IndexOutOfRangeException CreateIndexOutOfRangeFormatted(string format, params object[] args)
        {
            string message = String.Format(format, args);
            IndexOutOfRangeException e1 = new IndexOutOfRangeException(message);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Builds the exception with no parameter name and no message. The attribute only warns, so
        /// existing callers still compile.
        /// </summary>
        [Obsolete("Use other overload with name of parameter", false)]
        internal static ArgumentOutOfRangeException CreateArgumentOutOfRange()
        {
            ArgumentOutOfRangeException e1 = new ArgumentOutOfRangeException();
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Despite the name, the string goes to the single-string constructor, which treats it as
        /// ParamName. ApplyPropertyAssignment passes "ROWSETSIZE" this way, and the message stays
        /// the framework default.
        /// </summary>
        internal static ArgumentOutOfRangeException CreateArgumentOutOfRangeWithMessage(string paramName)
        {
            ArgumentOutOfRangeException e1 = new ArgumentOutOfRangeException(paramName);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// ParamName comes from paramName, and the message comes from format expanded with args.
        /// CreateInvalidEnumValue fills it.
        /// </summary>
        protected static ArgumentOutOfRangeException CreateArgumentOutOfRangeFormatted(string paramName, string format, params object[] args)
        {
            string message = String.Format(format, args);
            ArgumentOutOfRangeException e1 = new ArgumentOutOfRangeException(paramName, message);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Wraps System.Data.NoNullAllowedException with an unformatted message.
        /// </summary>
        protected static System.Data.NoNullAllowedException CreateNoNullAllowed(string message)
        {
            System.Data.NoNullAllowedException e1 = new System.Data.NoNullAllowedException(message);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// The message is used unformatted and no CancellationToken is attached.
        /// </summary>
        protected static OperationCanceledException CreateOperationCanceled(string message)
        {
            OperationCanceledException e1 = new OperationCanceledException(message);
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Same as above, but also keeps inner as InnerException.
        /// </summary>
        protected static OperationCanceledException CreateOperationCanceledWithInner(string message, Exception inner)
        {
            OperationCanceledException e1 = new OperationCanceledException(message, inner);
            Tracer.FlowControl(e1);
            return e1;
        }

        #region Helpers

        /// <summary>
        /// Each helper in this region pairs one CommonStrings template with a primitive above, so
        /// its exception type and tracing come from that primitive. Here the keyword is the single
        /// format argument.
        /// </summary>
        internal static ArgumentException CreateKeywordNotSupported(string keyword)
        {
            return CreateArgumentFormatted(CommonStrings.KEYWORD_NOT_SUPPORTED, keyword);
        }

        internal static ArgumentException CreateInvalidSizeValue(int size)
        {
            return CreateArgumentFormatted(CommonStrings.INVALID_SIZE_VALUE, size);
        }

        internal static InvalidOperationException CreateBadConnection()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.BAD_CONNECTION);
        }

        internal static InvalidOperationException CreateTransactionNotActive()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.TXN_NOT_ACTIVE);
        }

        internal static InvalidOperationException CreateReaderOpen()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.READER_OPEN);
        }

        internal static InvalidOperationException CreateConnectionRequiredForParams()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.CONNECTION_REQUIRED_TO_DERIVE_PARAMS);
        }

        internal static InvalidOperationException CreateTransactionRequired()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.TRANSACTION_REQURED);
        }

        internal static InvalidOperationException CreateTransactionConnectionMismatch()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.TRANSACTION_CONNECTION_MISMATCH);
        }

        internal static InvalidOperationException CreateCommandTextNotInitialized()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.CMDTXT_NOT_INITIALIZED);
        }

        internal static InvalidOperationException CreateConnectionStringNotInitialized()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.CONSTR_NOT_INITIALIZED);
        }

        /// <summary>
        /// cause is a format argument, not an InnerException. String.Format inserts
        /// cause.ToString(), which includes its type, message and stack trace; a null cause formats
        /// as an empty string.
        /// </summary>
        internal static InvalidOperationException CreateNoDtcInstallationWithCause(Exception cause)
        {
            return CreateInvalidOperationFormatted(CommonStrings.NO_DTC_INSTALLATION, cause);
        }

        /// <summary>
        /// Uses the same template without formatting, so the text appears as stored, including any
        /// placeholder it contains.
        /// </summary>
        internal static InvalidOperationException CreateNoDtcInstallation()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.NO_DTC_INSTALLATION);
        }

        internal static InvalidOperationException CreateConnectionPoolTimeout()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.CONNECTION_POOL_TIMEOUT);
        }

        internal static InvalidOperationException CreateConnectionAlreadyOpen()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.CONNECTION_ALREADY_OPEN);
        }

        internal static IndexOutOfRangeException CreateColumnIndexOutOfRange()
        {
            return CreateIndexOutOfRangeWithMessage(CommonStrings.COLUMN_INDEX_OUT_OF_RANGE);
        }

        [Obsolete("Let the System.Array validate index", false)]
        internal static IndexOutOfRangeException CreateInvalidColumnIndex()
        {
            return CreateIndexOutOfRangeWithMessage(CommonStrings.INVALID_COLUMN_INDEX);
        }

        internal static ArgumentException CreateInvalidParameterDbType()
        {
            return CreateArgumentWithMessage(CommonStrings.INVALID_PARAMETER_DBTYPE);
        }

        /// <summary>
        /// collection must be non-null because its runtime type is read. The work is passed on to
        /// CreateCollectionNullValueForTypes.
        /// </summary>
        internal static ArgumentNullException CreateCollectionNullValue(string paramName, System.Data.IDataParameterCollection collection, Type itemType)
        {
            return CreateCollectionNullValueForTypes(paramName, collection.GetType(), itemType);
        }

        /// <summary>
        /// The two Types are formatted with Type.ToString, which gives namespace-qualified names,
        /// unlike the helpers that pass .Name.
        /// </summary>
        internal static ArgumentNullException CreateCollectionNullValueForTypes(string paramName, Type collectionType, Type itemType)
        {
            return CreateArgumentNullFormatted(paramName, CommonStrings.COLLECTION_NULL_VALUE, collectionType, itemType);
        }

        /// <summary>
        /// position is the only format argument.
        /// </summary>
        internal static ArgumentException CreateConnectionStringSyntax(int position)
        {
            return CreateArgumentFormatted(CommonStrings.CONNECTION_STRING_SYNTAX, position);
        }

        /// <summary>
        /// Passes a null inner, so the resulting ArgumentException has no InnerException.
        /// </summary>
        internal static ArgumentException CreateInvalidConnectionOption(string option)
        {
            return CreateInvalidConnectionOptionValue(option, null);
        }

        internal static ArgumentException CreateInvalidMinMaxPoolSize()
        {
            return CreateArgumentWithMessage(CommonStrings.INVALID_MIN_MAX_POOL_SIZE_VALUES);
        }

        /// <summary>
        /// option is the single format argument, and inner, which may be null, becomes
        /// InnerException.
        /// </summary>
        internal static ArgumentException CreateInvalidConnectionOptionValue(string option, Exception inner)
        {
            return CreateArgumentWithInner(CommonStrings.INVALID_CONNECTION_OPTION_VALUE, option, inner);
        }

        /// <summary>
        /// Only ConnectionState.Open selects the open text; any other value, including Connecting,
        /// Executing or Broken, selects the closed text. For example, ("ConnectionString", Open)
        /// formats OPEN_CONNECTION_PROPERTY_SET with "ConnectionString" and the open text.
        /// </summary>
        internal static InvalidOperationException CreateConnectionStateError(string propertyName, System.Data.ConnectionState state)
        {
            string stateText = ((System.Data.ConnectionState.Open == state)
                                   ? CommonStrings.CONNECTION_STATE_OPEN
                                   : CommonStrings.CONNECTION_STATE_CLOSED);
            return CreateInvalidOperationFormatted(CommonStrings.OPEN_CONNECTION_PROPERTY_SET, propertyName, stateText);
        }

        internal static InvalidOperationException CreateTransactionPresent()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.TRANSACTION_PRESENT);
        }

        /// <summary>
        /// enumType.Name serves both as ParamName and as the first format argument, with the
        /// numeric value second. For example, CommandType with value 99 gives ParamName
        /// "CommandType" and args ("CommandType", 99).
        /// </summary>
        internal static ArgumentOutOfRangeException CreateInvalidEnumValue(Type enumType, int value)
        {
            return CreateArgumentOutOfRangeFormatted(enumType.Name, CommonStrings.INVALID_ENUMERATION_VALUE, enumType.Name, value);
        }

        /// <summary>
        /// The enum is cast to int, so a value with no named member still prints as its number.
        /// </summary>
        internal static ArgumentOutOfRangeException CreateInvalidUpdateRowSource(System.Data.UpdateRowSource value)
        {
            return CreateInvalidEnumValue(typeof(System.Data.UpdateRowSource), (int)value);
        }

        internal static ArgumentOutOfRangeException CreateInvalidCommandType(System.Data.CommandType value)
        {
            return CreateInvalidEnumValue(typeof(System.Data.CommandType), (int)value);
        }

        internal static ArgumentOutOfRangeException CreateInvalidParameterDirection(System.Data.ParameterDirection value)
        {
            return CreateInvalidEnumValue(typeof(System.Data.ParameterDirection), (int)value);
        }

        internal static ArgumentOutOfRangeException CreateInvalidDataRowVersion(System.Data.DataRowVersion value)
        {
            return CreateInvalidEnumValue(typeof(System.Data.DataRowVersion), (int)value);
        }

        internal static InvalidOperationException CreateDataReaderNoData()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.DATA_READER_NO_DATA);
        }

        /// <summary>
        /// methodName is the single format argument.
        /// </summary>
        internal static InvalidOperationException CreateDataReaderClosed(string methodName)
        {
            return CreateInvalidOperationFormatted(CommonStrings.DATA_READER_IS_CLOSED, methodName);
        }

        internal static ArgumentException CreateInvalidOffset(int offset)
        {
            return CreateArgumentFormatted(CommonStrings.INVALID_OFFSET_VALUE, offset);
        }

        /// <summary>
        /// The property name is fixed to "ParameterName", and parameterName becomes the value named
        /// in the message. collection must be non-null.
        /// </summary>
        internal static IndexOutOfRangeException CreateParameterIndexOutOfRange(string parameterName, System.Data.IDataParameterCollection collection, Type itemType)
        {
            return CreateCollectionIndexError(itemType, "ParameterName", parameterName, collection.GetType());
        }

        /// <summary>
        /// itemType is formatted whole, so Type.ToString gives its full name, while collectionType
        /// contributes only its Name; the two therefore appear in different forms.
        /// </summary>
        internal static IndexOutOfRangeException CreateCollectionIndexError(Type itemType, string propertyName, string value, Type collectionType)
        {
            return CreateIndexOutOfRangeFormatted(CommonStrings.COLLECTION_INDEX_STRING, itemType, propertyName, value, collectionType.Name);
        }

        /// <summary>
        /// Both types appear by their short Name. collection must be non-null.
        /// </summary>
        internal static ArgumentException CreateRemoveInvalidObject(Type itemType, ICollection collection)
        {
            return CreateArgumentFormatted(CommonStrings.COLLECTION_REMOVE_INVALID_OBJECT, itemType.Name, collection.GetType().Name);
        }

        /// <summary>
        /// Reads collection.Count at the time of the call, so the message reports the size at that
        /// moment. For example, index 5 on a three-item collection formats 5, the type name and 3.
        /// </summary>
        internal static IndexOutOfRangeException CreateCollectionIndexForParams(int index, System.Data.IDataParameterCollection collection)
        {
            return CreateCollectionIndexInt32(index, collection.GetType(), collection.Count);
        }

        internal static IndexOutOfRangeException CreateCollectionIndexInt32(int index, Type collectionType, int count)
        {
            return CreateIndexOutOfRangeFormatted(CommonStrings.COLLECTION_INDEX_INT32, index, collectionType.Name, count);
        }

        internal static ArgumentException CreateCollectionIsParent(Type itemType, System.Data.IDataParameterCollection collection)
        {
            return CreateArgumentFormatted(CommonStrings.COLLECTION_IS_PARENT, itemType.Name, collection.GetType().Name);
        }

        /// <summary>
        /// Declared to return Exception even though it builds an ArgumentException, so callers
        /// needing the concrete type must cast.
        /// </summary>
        internal static Exception CreateCollectionIsNotParent(Type itemType, System.Data.IDataParameterCollection collection)
        {
            return CreateArgumentFormatted(CommonStrings.COLLECTION_IS_NOT_PARENT, itemType.Name, collection.GetType().Name);
        }

        /// <summary>
        /// Declared to return Exception even though the forwarded call builds an
        /// InvalidCastException.
        /// </summary>
        internal static Exception CreateCollectionInvalidTypeCast(System.Data.IDataParameterCollection collection, Type itemType, object value)
        {
            return CreateCollectionInvalidType(collection.GetType(), itemType, value);
        }

        /// <summary>
        /// value must be non-null, because its runtime type's Name is formatted. The collection and
        /// item types also appear by Name.
        /// </summary>
        internal static InvalidCastException CreateCollectionInvalidType(Type collectionType, Type itemType, object value)
        {
            return CreateInvalidCastFormatted(CommonStrings.COLLECTION_INVALID_TYPE, collectionType.Name, itemType.Name, value.GetType().Name);
        }

        internal static ArgumentException CreateTooManyRestrictions(string collectionName)
        {
            return CreateArgumentFormatted(CommonStrings.TOO_MANY_RESTRICTIONS, collectionName);
        }

        /// <summary>
        /// dbException is used twice: its Message goes into the text as the second argument, and
        /// the exception itself becomes InnerException.
        /// </summary>
        internal static InvalidOperationException CreateQueryFailed(string collectionName, System.Data.Common.DbException dbException)
        {
            return CreateInvalidOperationWithArgs(CommonStrings.QUERY_FAILED, collectionName, dbException.Message, dbException);
        }

        /// <summary>
        /// Only collectionName is formatted. The DbException is attached as InnerException.
        /// </summary>
        internal static InvalidOperationException CreateCollectionTimedOut(string collectionName, System.Data.Common.DbException dbException)
        {
            return CreateInvalidOperationWithInner(CommonStrings.COLLECTION_TIMED_OUT, collectionName, dbException);
        }

        internal static ArgumentException CreateUndefinedCollection(string collectionName)
        {
            return CreateArgumentFormatted(CommonStrings.UNDEFINED_COLLECTION, collectionName);
        }

        internal static ArgumentException CreateUnsupportedVersion(string collectionName)
        {
            return CreateArgumentFormatted(CommonStrings.UNSUPPORTED_VERSION, collectionName);
        }

        internal static ArgumentException CreateMissingRestrictionDefault()
        {
            return CreateArgumentWithMessage(CommonStrings.MISSING_RESTRICTION_DEFAULT);
        }

        internal static InvalidOperationException CreateNoParallelTransactions()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.NO_PARALLEL_TRANSACTIONS);
        }

        internal static InvalidOperationException CreateEnlistFailed()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.ENLIST_FAILED);
        }

        internal static ArgumentException CreateEmptyDatabaseName()
        {
            return CreateArgumentWithMessage(CommonStrings.EMPTY_DATABASE_NAME);
        }

        internal static ArgumentException CreateRequiredRestrictionMissing(string restrictionName)
        {
            return CreateArgumentFormatted(CommonStrings.REQUIRED_RESTRICTION_NOT_SPECIFIED, restrictionName);
        }

        /// <summary>
        /// licensed and actual are passed in that order as the two format arguments.
        /// </summary>
        internal static InvalidOperationException CreateCpuCountViolation(int licensed, int actual)
        {
            return CreateInvalidOperationFormatted(CommonStrings.CPU_COUNT_VIOLATION, licensed, actual);
        }

        internal static ArgumentException CreateBadFieldOffset()
        {
            return CreateArgumentWithMessage(CommonStrings.BAD_FIELD_OFFSET);
        }

        internal static InvalidOperationException CreateNamedParameterMarkerMismatch(string parameterName)
        {
            return CreateInvalidOperationFormatted(CommonStrings.NAMED_PARAMETER_MARKER_MISMATCH, parameterName);
        }

        internal static ArgumentException CreateUnsupportedParameterMode()
        {
            return CreateArgumentWithMessage(CommonStrings.UNSUPPORTED_PARAMETER_MODE);
        }

        /// <summary>
        /// Both HELPER_NOT_FOUND variants format the same two arguments; this one also attaches
        /// inner.
        /// </summary>
        internal static InvalidOperationException CreateHelperNotFoundWithInner(string helperName, string detail, Exception inner)
        {
            return CreateInvalidOperationWithArgs(CommonStrings.HELPER_NOT_FOUND, helperName, detail, inner);
        }

        internal static InvalidOperationException CreateHelperNotFoundWithArgs(string helperName, string detail)
        {
            return CreateInvalidOperationFormatted(CommonStrings.HELPER_NOT_FOUND, helperName, detail);
        }

        internal static InvalidOperationException CreateCannotChangeCurrentUser()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.CANNOT_CHANGE_CURRENTUSER);
        }

        internal static ArgumentException CreateOptionAlreadySpecified(string option)
        {
            return CreateArgumentFormatted(CommonStrings.CANNOT_SPECIFY_OPTION_AGAIN, option);
        }

        /// <summary>
        /// detail is formatted into GSS_ERROR, and inner is kept as the cause.
        /// </summary>
        internal static InvalidOperationException CreateGssError(string detail, Exception inner)
        {
            return CreateInvalidOperationWithInner(CommonStrings.GSS_ERROR, detail, inner);
        }

        internal static ArgumentException CreateSupersededOptions(string option, string supersededOption)
        {
            return CreateArgumentFormatted(CommonStrings.SUPERSEDED_OPTIONS_CANT_COEXIST, option, supersededOption);
        }

        internal static InvalidOperationException CreatePrepareRequiresParamSize()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.PREPARE_REQUIRES_PARAM_SIZE);
        }

        internal static InvalidOperationException CreatePrepareRequiresParamType()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.PREPARE_REQUIRES_PARAM_TYPE);
        }

        internal static InvalidOperationException CreateBulkCopyNonUniformMapping()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.BULK_COPY_NON_UNIFORM_COLUMN_MAPPING_COLLECTION);
        }

        internal static InvalidOperationException CreateBulkCopyUndefinedMapping()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.BULK_COPY_UNDEFINED_COLUMN_MAPPING);
        }

        internal static InvalidOperationException CreateBulkCopyInProgressProhibited()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.BULK_COPY_IN_PROGRESS_CHANGES_PROHIBITED);
        }

        internal static InvalidOperationException CreateBulkCopyConflictingTxn()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.BULK_COPY_CONFLICTING_TRANSACTION_OPTION);
        }

        internal static InvalidOperationException CreateBulkSourceColumnNotFound(string columnName)
        {
            return CreateInvalidOperationFormatted(CommonStrings.BULK_SOURCE_COLUMN_NOT_FOUND, columnName);
        }

        /// <summary>
        /// Same template as CreateBulkSourceColumnNotFound, plus an InnerException.
        /// </summary>
        internal static InvalidOperationException CreateBulkSourceColumnNotFoundWithInner(string columnName, Exception inner)
        {
            return CreateInvalidOperationWithInner(CommonStrings.BULK_SOURCE_COLUMN_NOT_FOUND, columnName, inner);
        }

        /// <summary>
        /// As with CreateNoDtcInstallationWithCause, cause is formatted through its ToString rather
        /// than attached as InnerException.
        /// </summary>
        internal static InvalidOperationException CreateBulkCopyConversionFailed(Exception cause)
        {
            return CreateInvalidOperationFormatted(CommonStrings.BULK_COPY_CONVERSION_FAILED, cause);
        }

        /// <summary>
        /// An abort surfaces as OperationCanceledException, which does not derive from
        /// InvalidOperationException, so catch blocks for InvalidOperationException do not catch
        /// it.
        /// </summary>
        internal static OperationCanceledException CreateBulkCopyAborted()
        {
            return CreateOperationCanceled(CommonStrings.BULK_COPY_ABORTED);
        }

        internal static OperationCanceledException CreateBulkCopyAbortedWithInner(Exception inner)
        {
            return CreateOperationCanceledWithInner(CommonStrings.BULK_COPY_ABORTED, inner);
        }

        /// <summary>
        /// Two forms of the same template: this one attaches an inner exception, and the next
        /// formats the table name only.
        /// </summary>
        internal static InvalidOperationException CreateBulkCopyInvalidDestTable(string tableName, Exception inner)
        {
            return CreateInvalidOperationWithInner(CommonStrings.BULK_COPY_INVALID_DESTINATION_TABLE, tableName, inner);
        }

        internal static InvalidOperationException CreateBulkCopyInvalidDestTableName(string tableName)
        {
            return CreateInvalidOperationFormatted(CommonStrings.BULK_COPY_INVALID_DESTINATION_TABLE, tableName);
        }

        internal static ArgumentException CreateMutuallyExclusiveOptions(string option, string otherOption)
        {
            return CreateArgumentFormatted(CommonStrings.MUTUALLY_EXCLUSIVE_OPTIONS, option, otherOption);
        }

        internal static InvalidOperationException CreateReaderAlreadyActive()
        {
            return CreateInvalidOperationWithMessage(CommonStrings.READER_ALREADY_ACTIVE_FOR_CONNECTION);
        }

        /// <summary>
        /// FormatException with the default message, traced like the others.
        /// </summary>
        internal static FormatException CreateFormatError()
        {
            FormatException e1 = new FormatException();
            Tracer.FlowControl(e1);
            return e1;
        }

        internal static ArithmeticException CreateArithmeticError()
        {
            ArithmeticException e1 = new ArithmeticException();
            Tracer.FlowControl(e1);
            return e1;
        }

        /// <summary>
        /// Built directly instead of through a primitive, so this exception is returned without a
        /// Tracer.FlowControl call.
        /// </summary>
        internal static InvalidOperationException CreateBulkCopyRowLimitExceeded()
        {
            return new InvalidOperationException(CommonStrings.BULK_COPY_ROW_LIMIT_EXCEEDED);
        }

        /// <summary>
        /// assemblyName is formatted into the message and inner is kept as InnerException.
        /// </summary>
        internal static InvalidOperationException CreateUnableToLoadAssembly(string assemblyName, Exception inner)
        {
            return CreateInvalidOperationWithInner(CommonStrings.UNABLE_TO_LOAD_ASSEMBLY, assemblyName, inner);
        }

        internal static InvalidOperationException CreateUnableToLoadType(string typeName, Exception inner)
        {
            return CreateInvalidOperationWithInner(CommonStrings.UNABLE_TO_LOAD_TYPE, typeName, inner);
        }

        /// <summary>
        /// Two format arguments and no inner exception.
        /// </summary>
        internal static InvalidOperationException CreateUnableToLoadMethod(string typeName, string methodName)
        {
            return CreateInvalidOperationFormatted(CommonStrings.UNABLE_TO_LOAD_METHOD, typeName, methodName);
        }

        #endregion
    }
}
