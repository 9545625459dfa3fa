/*
 * Builds the exceptions the rest of the code throws, and holds a few small string, null and type
 * checks used next to them. Most factory methods in ExceptionFactory create one .NET exception,
 * fill its message from a JalroNia.Common.CommonStrings template where one is used, pass it to
 * ExceptionTracer.Trace and return it, so the caller still writes the throw. ThrowIfNull is the
 * one method here that throws by itself. The named helpers funnel into a small set of protected
 * Create… and Format… methods, and that is where message formatting and inner-exception wiring
 * happen. RowSetSizeParser and DefaultParser are thin ParserBase subclasses over a ParseContext.
 * WhereClauseBuilder is a base class with overridable clause builders and a small resettable state
 * of schema name, restriction and row index.
 */
namespace MiviTra.Common
{
    using MiviTra.Parser;
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Text;
    using System.Threading;
    using System.Transactions;

    /// <summary>
    /// Every member is static or const, so the class is used without instances. It is not sealed or
    /// static, so derived types can reach its protected helpers. Its static state is set once by
    /// the static constructor and is only read after that.
    /// </summary>
    internal class ExceptionFactory
    {
        internal const string RevisionTag = "$Revision:   1.57.2.0  $";

        /// <summary>
        /// Runs once, before the first use of the class. It caches the four Type objects that
        /// IsRecoverable compares against and works out the platform flags a single time.
        /// IsWindows2000OrLater short-circuits on IsWindows, so on a platform other than Win32NT it
        /// is false without the version being read.
        /// </summary>
        static ExceptionFactory()
        {
            StackOverflowType = typeof(StackOverflowException);
            OutOfMemoryType = typeof(OutOfMemoryException);
            ThreadAbortType = typeof(ThreadAbortException);
            NullReferenceType = typeof(NullReferenceException);
            IsWindows = (PlatformID.Win32NT == Environment.OSVersion.Platform);
            IsWindows2000OrLater = IsWindows && (Environment.OSVersion.Version.Major >= 5);
        }

        /// <summary>
        /// Picks the exception by exact Type equality, so a subclass of a listed type, an unlisted
        /// type and null all fall to the last branch and yield InvalidOperationException. For
        /// example, typeof(ArgumentOutOfRangeException) matches its own branch before the
        /// ArgumentException test is reached, while typeof(FormatException) gives an
        /// InvalidOperationException. Every result carries the default message of its type.
        /// </summary>
        [Obsolete("Use generic methods instead like InvalidOperation or Argument or ...")]
        internal static Exception CreateExceptionOfType(Type ax)
        {
            Exception ba = null;
            if (ax == typeof(IndexOutOfRangeException))
            {
                ba = new IndexOutOfRangeException();
            }
            else if (ax == typeof(ArgumentOutOfRangeException))
            {
                ba = new ArgumentOutOfRangeException();
            }
            else if (ax == typeof(InvalidOperationException))
            {
                ba = new InvalidOperationException();
            }
            else if (ax == typeof(InvalidCastException))
            {
                ba = new InvalidCastException();
            }
            else if (ax == typeof(ArgumentNullException))
            {
                ba = new ArgumentNullException();
            }
            else if (ax == typeof(ArgumentException))
            {
                ba = new ArgumentException();
            }
            else if (ax == typeof(NotSupportedException))
            {
                ba = new NotSupportedException();
            }
            else if (ax == typeof(NullReferenceException))
            {
                ba = new NullReferenceException();
            }
            else if (ax == typeof(OverflowException))
            {
                ba = new OverflowException();
            }
            else
            {
                ba = new InvalidOperationException();
            }
            // Traced here, as in the typed factories below, so this path behaves the same as
            // CreateInvalidOperationException and the others.
            ExceptionTracer.Trace(ba);
            return ba;
        }

        /// <summary>
        /// Returns the ambient System.Transactions transaction, which is null when no transaction
        /// scope is active on the current context.
        /// </summary>
        internal static Transaction CurrentTransaction()
        {
            return Transaction.Current;
        }

        /// <summary>
        /// True for null or a zero-length string. A string of spaces such as " " has a length of 1
        /// and returns false.
        /// </summary>
        internal static bool IsNullOrEmpty(string ax)
        {
            return ((null == ax) || (0 == ax.Length));
        }

        /// <summary>
        /// Treats both a null reference and DBNull.Value as missing. Any other value returns false,
        /// including an empty string or zero.
        /// </summary>
        internal static bool IsNullOrDBNull(object ax)
        {
            if ((null == ax) || (object.Equals(DBNull.Value, ax)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the string != operator, which compares by value. It returns 0 when both strings
        /// hold the same characters, and also when both are null. It returns 1 when they differ or
        /// only one is null. It never returns a negative number, so the result tells equal from not
        /// equal and gives no order.
        /// </summary>
        internal static int CompareStringsForEquality(string ax, string ba)
        {
            if (ax != ba)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Compares under the invariant culture and ignores case, kana type and width. The sign of
        /// the result orders the strings. For example, "abc" against "ABC" gives 0, and a
        /// full-width letter compares equal to its half-width form.
        /// </summary>
        internal static int CompareIgnoringCase(string ax, string ba)
        {
            return System.Globalization.CultureInfo.InvariantCulture.CompareInfo.Compare(ax, ba, ((System.Globalization.CompareOptions.IgnoreCase
                        | System.Globalization.CompareOptions.IgnoreKanaType)
                        | System.Globalization.CompareOptions.IgnoreWidth));
        }

        /// <summary>
        /// When ax is null, it raises an ArgumentNullException that carries ba as the parameter
        /// name. The exception comes from CreateArgumentNullExceptionNamed, so it is traced like
        /// the others.
        /// </summary>
        internal static void ThrowIfNull(object ax, string ba)
        {
            if (null == ax)
            {
                throw CreateArgumentNullExceptionNamed(ba);
            }
        }

        /// <summary>
        /// Returns false only when the exception's runtime type is exactly one of the four cached
        /// types, so a subclass of any of them counts as recoverable. ax must not be null, because
        /// calling GetType on a null reference throws NullReferenceException.
        /// </summary>
        internal static bool IsRecoverable(Exception ax)
        {
            Type ba = ax.GetType();
            return (((((ba != StackOverflowType) && (ba != OutOfMemoryType)) && (ba != ThreadAbortType)) && (ba != NullReferenceType)));
        }

        /// <summary>
        /// Reads the "JalroNia.SQLState" entry from the exception's Data dictionary. A null Data,
        /// an absent entry or a value that is not a string all leave ba null, so the fixed "00000"
        /// is returned. For example, an entry that holds a boxed int fails the as-cast and yields
        /// "00000".
        /// </summary>
        internal static string GetSqlState(DbException ax)
        {
            string ba = null;
            if (null != ax.Data)
            {
                ba = (ax.Data["JalroNia.SQLState"] as string);
            }
            if (null == ba)
            {
                ba = "00000";
            }
            return ba;
        }

        /// <summary>
        /// This is the shape of every parameterless creator in the class: the default message, a
        /// Trace call, and the exception returned to the caller unthrown.
        /// </summary>
        internal static NotSupportedException CreateNotSupportedException()
        {
            NotSupportedException ax = new NotSupportedException();
            ExceptionTracer.Trace(ax);
            return ax;
        }

        /// <summary>
        /// The protected …WithMessage and Format… methods are the shared back end. The internal
        /// named factories further down call them, and derived classes can call them too.
        /// </summary>
        protected static NotSupportedException CreateNotSupportedExceptionWithMessage(string ax)
        {
            NotSupportedException ba = new NotSupportedException(ax);
            ExceptionTracer.Trace(ba);
            return ba;
        }

        /// <summary>
        /// string.Format fills ax's placeholders from ba before the exception is built, so the
        /// message is fixed at creation.
        /// </summary>
        protected static NotSupportedException FormatNotSupportedException(string ax, params object[] ba)
        {
            string bb = string.Format(ax, ba);
            NotSupportedException bc = new NotSupportedException(bb);
            ExceptionTracer.Trace(bc);
            return bc;
        }

        internal static ArgumentException CreateArgumentException()
        {
            ArgumentException ax = new ArgumentException();
            ExceptionTracer.Trace(ax);
            return ax;
        }

        protected static ArgumentException CreateArgumentExceptionWithMessage(string ax)
        {
            ArgumentException ba = new ArgumentException(ax);
            ExceptionTracer.Trace(ba);
            return ba;
        }

        protected static ArgumentException FormatArgumentException(string ax, params object[] ba)
        {
            string bb = string.Format(ax, ba);
            ArgumentException bc = new ArgumentException(bb);
            ExceptionTracer.Trace(bc);
            return bc;
        }

        /// <summary>
        /// Formats a single argument and attaches bb as the inner exception. A null bb leaves
        /// InnerException null, which is what CreateInvalidConnectionOptionException relies on.
        /// </summary>
        protected static ArgumentException FormatArgumentExceptionWithInner(string ax, object ba, Exception bb)
        {
            string bc = string.Format(ax, ba);
            ArgumentException bd = new ArgumentException(bc, bb);
            ExceptionTracer.Trace(bd);
            return bd;
        }

        internal static NullReferenceException CreateNullReferenceException()
        {
            NullReferenceException ax = new NullReferenceException();
            ExceptionTracer.Trace(ax);
            return ax;
        }

        internal static OverflowException CreateOverflowException()
        {
            OverflowException ax = new OverflowException();
            ExceptionTracer.Trace(ax);
            return ax;
        }

        internal static ArgumentNullException CreateArgumentNullException()
        {
            ArgumentNullException ax = new ArgumentNullException();
            ExceptionTracer.Trace(ax);
            return ax;
        }

        /// <summary>
        /// ax becomes ParamName, not the message. The framework builds a default message that
        /// mentions that name.
        /// </summary>
        internal static ArgumentNullException CreateArgumentNullExceptionNamed(string ax)
        {
            ArgumentNullException ba = new ArgumentNullException(ax);
            ExceptionTracer.Trace(ba);
            return ba;
        }

        /// <summary>
        /// Follows the ArgumentNullException(paramName, message) order: ax is the parameter name
        /// and ba is the message.
        /// </summary>
        protected static ArgumentNullException CreateArgumentNullExceptionNamedWithMessage(string ax, string ba)
        {
            ArgumentNullException bb = new ArgumentNullException(ax, ba);
            ExceptionTracer.Trace(bb);
            return bb;
        }

        /// <summary>
        /// ax is the parameter name. ba is the template, formatted with bb to become the message.
        /// </summary>
        protected static ArgumentNullException FormatArgumentNullException(string ax, string ba, params object[] bb)
        {
            string bc = string.Format(ba, bb);
            ArgumentNullException bd = new ArgumentNullException(ax, bc);
            ExceptionTracer.Trace(bd);
            return bd;
        }

        internal static InvalidCastException CreateInvalidCastException()
        {
            InvalidCastException ax = new InvalidCastException();
            ExceptionTracer.Trace(ax);
            return ax;
        }

        protected static InvalidCastException FormatInvalidCastException(string ax, params object[] ba)
        {
            string bb = string.Format(ax, ba);
            InvalidCastException bc = new InvalidCastException(bb);
            ExceptionTracer.Trace(bc);
            return bc;
        }

        internal static InvalidOperationException CreateInvalidOperationException()
        {
            InvalidOperationException ax = new InvalidOperationException();
            ExceptionTracer.Trace(ax);
            return ax;
        }

        protected static InvalidOperationException CreateInvalidOperationExceptionWithMessage(string ax)
        {
            InvalidOperationException ba = new InvalidOperationException(ax);
            ExceptionTracer.Trace(ba);
            return ba;
        }

        protected static InvalidOperationException FormatInvalidOperationException(string ax, params object[] ba)
        {
            string bb = string.Format(ax, ba);
            InvalidOperationException bc = new InvalidOperationException(bb);
            ExceptionTracer.Trace(bc);
            return bc;
        }

        /// <summary>
        /// Same as FormatInvalidOperationException, but takes exactly one format argument and
        /// attaches bb as the inner exception.
        /// </summary>
        protected static InvalidOperationException FormatInvalidOperationExceptionWithInner(string ax, object ba, Exception bb)
        {
            string bc = string.Format(ax, ba);
            InvalidOperationException bd = new InvalidOperationException(bc, bb);
            ExceptionTracer.Trace(bd);
            return bd;
        }

        /// <summary>
        /// Fills two format arguments and attaches an inner exception. It serves messages that show
        /// both a name and the inner error's text, as CreateQueryFailedException does.
        /// </summary>
        protected static InvalidOperationException FormatInvalidOperationExceptionWithTwoArgs(string ax, object ba, object bb, Exception bc)
        {
            string bd = string.Format(ax, ba, bb);
            InvalidOperationException be = new InvalidOperationException(bd, bc);
            ExceptionTracer.Trace(be);
            return be;
        }

        internal static IndexOutOfRangeException CreateIndexOutOfRangeException()
        {
            IndexOutOfRangeException ax = new IndexOutOfRangeException();
            ExceptionTracer.Trace(ax);
            return ax;
        }

        protected static IndexOutOfRangeException CreateIndexOutOfRangeExceptionWithMessage(string ax)
        {
            IndexOutOfRangeException ba = new IndexOutOfRangeException(ax);
            ExceptionTracer.Trace(ba);
            return ba;
        }

        protected static IndexOutOfRangeException FormatIndexOutOfRangeException(string ax, params object[] ba)
        {
            string bb = string.Format(ax, ba);
            IndexOutOfRangeException bc = new IndexOutOfRangeException(bb);
            ExceptionTracer.Trace(bc);
            return bc;
        }

        /// <summary>
        /// Produces an ArgumentOutOfRangeException with no parameter name.
        /// CreateArgumentOutOfRangeExceptionNamed below carries one.
        /// </summary>
        [Obsolete("Use other overload with name of parameter", false)]
        internal static ArgumentOutOfRangeException CreateArgumentOutOfRangeException()
        {
            ArgumentOutOfRangeException ax = new ArgumentOutOfRangeException();
            ExceptionTracer.Trace(ax);
            return ax;
        }

        internal static ArgumentOutOfRangeException CreateArgumentOutOfRangeExceptionNamed(string ax)
        {
            ArgumentOutOfRangeException ba = new ArgumentOutOfRangeException(ax);
            ExceptionTracer.Trace(ba);
            return ba;
        }

        /// <summary>
        /// Arguments come in this order: ax is the parameter name, ba the template and bb the
        /// format arguments.
        /// </summary>
        protected static ArgumentOutOfRangeException FormatArgumentOutOfRangeException(string ax, string ba, params object[] bb)
        {
            string bc = string.Format(ba, bb);
            ArgumentOutOfRangeException bd = new ArgumentOutOfRangeException(ax, bc);
            ExceptionTracer.Trace(bd);
            return bd;
        }

        /// <summary>
        /// ax is used as the message text of the NoNullAllowedException.
        /// </summary>
        protected static NoNullAllowedException CreateNoNullAllowedException(string ax)
        {
            NoNullAllowedException ba = new NoNullAllowedException(ax);
            ExceptionTracer.Trace(ba);
            return ba;
        }

        protected static OperationCanceledException CreateOperationCanceledException(string ax)
        {
            OperationCanceledException ba = new OperationCanceledException(ax);
            ExceptionTracer.Trace(ba);
            return ba;
        }

        protected static OperationCanceledException CreateOperationCanceledExceptionWithInner(string ax, Exception ba)
        {
            OperationCanceledException bb = new OperationCanceledException(ax, ba);
            ExceptionTracer.Trace(bb);
            return bb;
        }

        /// <summary>
        /// From here on, each method pairs one CommonStrings template with an exception type and
        /// goes through the protected helpers above, which trace the result.
        /// </summary>
        internal static ArgumentException CreateKeywordNotSupportedException(string ax)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.KEYWORD_NOT_SUPPORTED, ax);
        }

        /// <summary>
        /// The int ax is boxed into the params array and formatted into the template.
        /// </summary>
        internal static ArgumentException CreateInvalidSizeException(int ax)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.INVALID_SIZE_VALUE, ax);
        }

        internal static InvalidOperationException CreateBadConnectionException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.BAD_CONNECTION);
        }

        internal static InvalidOperationException CreateTransactionNotActiveException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.TXN_NOT_ACTIVE);
        }

        internal static InvalidOperationException CreateReaderOpenException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.READER_OPEN);
        }

        internal static InvalidOperationException CreateConnectionRequiredException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.CONNECTION_REQUIRED_TO_DERIVE_PARAMS);
        }

        internal static InvalidOperationException CreateTransactionRequiredException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.TRANSACTION_REQURED);
        }

        internal static InvalidOperationException CreateTransactionConnectionMismatchException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.TRANSACTION_CONNECTION_MISMATCH);
        }

        internal static InvalidOperationException CreateCommandTextNotInitializedException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.CMDTXT_NOT_INITIALIZED);
        }

        internal static InvalidOperationException CreateConnectionStringNotInitializedException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.CONSTR_NOT_INITIALIZED);
        }

        /// <summary>
        /// The cause is passed as a format argument, so it shows up only in the message text
        /// through its string form and is not set as InnerException. The overload below uses the
        /// template without formatting it.
        /// </summary>
        internal static InvalidOperationException CreateNoDtcInstallationExceptionWithCause(Exception ax)
        {
            return FormatInvalidOperationException(JalroNia.Common.CommonStrings.NO_DTC_INSTALLATION, ax);
        }

        internal static InvalidOperationException CreateNoDtcInstallationException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.NO_DTC_INSTALLATION);
        }

        internal static InvalidOperationException CreateConnectionPoolTimeoutException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.CONNECTION_POOL_TIMEOUT);
        }

        internal static InvalidOperationException CreateConnectionAlreadyOpenException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.CONNECTION_ALREADY_OPEN);
        }

        internal static IndexOutOfRangeException CreateColumnIndexOutOfRangeException()
        {
            return CreateIndexOutOfRangeExceptionWithMessage(JalroNia.Common.CommonStrings.COLUMN_INDEX_OUT_OF_RANGE);
        }

        [Obsolete("Let the System.Array validate index", false)]
        internal static IndexOutOfRangeException CreateInvalidColumnIndexException()
        {
            return CreateIndexOutOfRangeExceptionWithMessage(JalroNia.Common.CommonStrings.INVALID_COLUMN_INDEX);
        }

        internal static ArgumentException CreateInvalidDbTypeException()
        {
            return CreateArgumentExceptionWithMessage(JalroNia.Common.CommonStrings.INVALID_PARAMETER_DBTYPE);
        }

        /// <summary>
        /// ba must not be null, because its runtime type is read here. That type and bb are then
        /// passed on to CreateCollectionNullValueException.
        /// </summary>
        internal static ArgumentNullException CreateNullParameterException(string ax, IDataParameterCollection ba, Type bb)
        {
            return CreateCollectionNullValueException(ax, ba.GetType(), bb);
        }

        internal static ArgumentNullException CreateCollectionNullValueException(string ax, Type ba, Type bb)
        {
            // ax becomes the parameter name, and both types fill the template's arguments.
            return FormatArgumentNullException(ax, JalroNia.Common.CommonStrings.COLLECTION_NULL_VALUE, ba, bb);
        }

        internal static ArgumentException CreateConnectionStringSyntaxException(int ax)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.CONNECTION_STRING_SYNTAX, ax);
        }

        /// <summary>
        /// Passes a null inner exception on, so the resulting ArgumentException has no
        /// InnerException.
        /// </summary>
        internal static ArgumentException CreateInvalidConnectionOptionException(string ax)
        {
            return CreateInvalidConnectionOptionValueException(ax, null);
        }

        internal static ArgumentException CreateInvalidMinMaxPoolSizeException()
        {
            return CreateArgumentExceptionWithMessage(JalroNia.Common.CommonStrings.INVALID_MIN_MAX_POOL_SIZE_VALUES);
        }

        internal static ArgumentException CreateInvalidConnectionOptionValueException(string ax, Exception ba)
        {
            // ax fills the template, and ba, which may be null, becomes the inner exception.
            return FormatArgumentExceptionWithInner(JalroNia.Common.CommonStrings.INVALID_CONNECTION_OPTION_VALUE, ax, ba);
        }

        /// <summary>
        /// Only ConnectionState.Open selects the open wording. Closed, Connecting, Executing,
        /// Fetching, Broken and any flag combination select the closed wording. For example, Open |
        /// Executing is not equal to Open, so it gets the closed text. The property name ax and the
        /// chosen wording then fill the template.
        /// </summary>
        internal static InvalidOperationException CreateOpenConnectionPropertySetException(string ax, System.Data.ConnectionState ba)
        {
            string bb = ((ba == ConnectionState.Open) ? JalroNia.Common.CommonStrings.CONNECTION_STATE_OPEN : JalroNia.Common.CommonStrings.CONNECTION_STATE_CLOSED);
            return FormatInvalidOperationException(JalroNia.Common.CommonStrings.OPEN_CONNECTION_PROPERTY_SET, ax, bb);
        }

        internal static InvalidOperationException CreateTransactionPresentException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.TRANSACTION_PRESENT);
        }

        /// <summary>
        /// ParamName is set to the enum's type name, and the template gets that name and the raw
        /// integer. For example, (CommandType)99 gives ParamName "CommandType" and the arguments
        /// "CommandType" and 99. Values the enum does not define format as plain numbers.
        /// </summary>
        internal static ArgumentOutOfRangeException CreateInvalidEnumerationException(Type ax, int ba)
        {
            return FormatArgumentOutOfRangeException(ax.Name, JalroNia.Common.CommonStrings.INVALID_ENUMERATION_VALUE, ax.Name, ba);
        }

        /// <summary>
        /// This wrapper and the three below cast the enum to int and supply its typeof, so callers
        /// pass only the bad value.
        /// </summary>
        internal static ArgumentOutOfRangeException CreateUpdateRowSourceOutOfRangeException(UpdateRowSource ax)
        {
            return CreateInvalidEnumerationException(typeof(UpdateRowSource), (int)ax);
        }

        internal static ArgumentOutOfRangeException CreateCommandTypeOutOfRangeException(CommandType ax)
        {
            return CreateInvalidEnumerationException(typeof(CommandType), (int)ax);
        }

        internal static ArgumentOutOfRangeException CreateParameterDirectionOutOfRangeException(ParameterDirection ax)
        {
            return CreateInvalidEnumerationException(typeof(ParameterDirection), (int)ax);
        }

        internal static ArgumentOutOfRangeException CreateDataRowVersionOutOfRangeException(DataRowVersion ax)
        {
            return CreateInvalidEnumerationException(typeof(DataRowVersion), (int)ax);
        }

        internal static InvalidOperationException CreateDataReaderNoDataException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.DATA_READER_NO_DATA);
        }

        internal static InvalidOperationException CreateDataReaderClosedException(string ax)
        {
            return FormatInvalidOperationException(JalroNia.Common.CommonStrings.DATA_READER_IS_CLOSED, ax);
        }

        internal static ArgumentException CreateInvalidOffsetException(int ax)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.INVALID_OFFSET_VALUE, ax);
        }

        /// <summary>
        /// Reorders the arguments: bb, the type, comes first, then the literal "ParameterName" as
        /// the label, then the requested name ax, then the collection's runtime type.
        /// </summary>
        internal static IndexOutOfRangeException CreateParameterNameIndexException(string ax, IDataParameterCollection ba, Type bb)
        {
            return CreateCollectionIndexStringException(bb, "ParameterName", ax, ba.GetType());
        }

        internal static IndexOutOfRangeException CreateCollectionIndexStringException(Type ax, string ba, string bb, Type bc)
        {
            // ax is passed as a Type object and formats through Type.ToString, which gives the
            // full name, while bc is reduced to its short Name.
            return FormatIndexOutOfRangeException(JalroNia.Common.CommonStrings.COLLECTION_INDEX_STRING, ax, ba, bb, bc.Name);
        }

        internal static ArgumentException CreateRemoveInvalidObjectException(Type ax, ICollection ba)
        {
            // Both the item type and the collection's runtime type are reduced to their short
            // Name. ba must not be null.
            return FormatArgumentException(JalroNia.Common.CommonStrings.COLLECTION_REMOVE_INVALID_OBJECT, ax.Name, ba.GetType().Name);
        }

        internal static IndexOutOfRangeException CreateCollectionIndexException(int ax, IDataParameterCollection ba)
        {
            // Reads the collection's runtime type and its Count when the error happens, so the
            // message shows the size. For example, index 5 on a three-item collection gives the
            // arguments 5, the type name and 3.
            return CreateCollectionIndexInt32Exception(ax, ba.GetType(), ba.Count);
        }

        internal static IndexOutOfRangeException CreateCollectionIndexInt32Exception(int ax, Type ba, int bb)
        {
            return FormatIndexOutOfRangeException(JalroNia.Common.CommonStrings.COLLECTION_INDEX_INT32, ax, ba.Name, bb);
        }

        internal static ArgumentException CreateIsParentException(Type ax, IDataParameterCollection ba)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.COLLECTION_IS_PARENT, ax.Name, ba.GetType().Name);
        }

        /// <summary>
        /// Builds an ArgumentException but declares Exception as the return type, so callers see
        /// only the base type.
        /// </summary>
        internal static Exception CreateIsNotParentException(Type ax, IDataParameterCollection ba)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.COLLECTION_IS_NOT_PARENT, ax.Name, ba.GetType().Name);
        }

        /// <summary>
        /// Takes the collection's runtime type and passes it on with the expected type and the
        /// rejected value.
        /// </summary>
        internal static Exception CreateInvalidCollectionTypeFromCollection(IDataParameterCollection ax, Type ba, object bb)
        {
            return CreateInvalidCollectionTypeException(ax.GetType(), ba, bb);
        }

        internal static InvalidCastException CreateInvalidCollectionTypeException(Type ax, Type ba, object bb)
        {
            // bb must not be null, because its runtime type name goes into the message. All three
            // types are reduced to their short Name.
            return FormatInvalidCastException(JalroNia.Common.CommonStrings.COLLECTION_INVALID_TYPE, ax.Name, ba.Name, bb.GetType().Name);
        }

        internal static ArgumentException CreateTooManyRestrictionsException(string ax)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.TOO_MANY_RESTRICTIONS, ax);
        }

        internal static InvalidOperationException CreateQueryFailedException(string ax, DbException ba)
        {
            // Passes the DbException's Message as the second argument and the exception itself as
            // the inner one, so the error appears both in the text and in the chain.
            return FormatInvalidOperationExceptionWithTwoArgs(JalroNia.Common.CommonStrings.QUERY_FAILED, ax, ba.Message, ba);
        }

        internal static InvalidOperationException CreateCollectionTimedOutException(string ax, DbException ba)
        {
            // ax fills the template, and the DbException becomes the inner exception.
            return FormatInvalidOperationExceptionWithInner(JalroNia.Common.CommonStrings.COLLECTION_TIMED_OUT, ax, ba);
        }

        internal static ArgumentException CreateUndefinedCollectionException(string ax)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.UNDEFINED_COLLECTION, ax);
        }

        internal static ArgumentException CreateUnsupportedVersionException(string ax)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.UNSUPPORTED_VERSION, ax);
        }

        internal static ArgumentException CreateMissingRestrictionDefaultException()
        {
            return CreateArgumentExceptionWithMessage(JalroNia.Common.CommonStrings.MISSING_RESTRICTION_DEFAULT);
        }

        internal static InvalidOperationException CreateNoParallelTransactionsException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.NO_PARALLEL_TRANSACTIONS);
        }

        internal static InvalidOperationException CreateEnlistFailedException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.ENLIST_FAILED);
        }

        internal static ArgumentException CreateEmptyDatabaseNameException()
        {
            return CreateArgumentExceptionWithMessage(JalroNia.Common.CommonStrings.EMPTY_DATABASE_NAME);
        }

        internal static ArgumentException CreateRequiredRestrictionException(string ax)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.REQUIRED_RESTRICTION_NOT_SPECIFIED, ax);
        }

        /// <summary>
        /// Both integers fill the template in the order given.
        /// </summary>
        internal static InvalidOperationException CreateCpuCountViolationException(int ax, int ba)
        {
            return FormatInvalidOperationException(JalroNia.Common.CommonStrings.CPU_COUNT_VIOLATION, ax, ba);
        }

        internal static ArgumentException CreateBadFieldOffsetException()
        {
            return CreateArgumentExceptionWithMessage(JalroNia.Common.CommonStrings.BAD_FIELD_OFFSET);
        }

        internal static InvalidOperationException CreateNamedParameterMarkerMismatchException(string ax)
        {
            return FormatInvalidOperationException(JalroNia.Common.CommonStrings.NAMED_PARAMETER_MARKER_MISMATCH, ax);
        }

        internal static ArgumentException CreateUnsupportedParameterModeException()
        {
            return CreateArgumentExceptionWithMessage(JalroNia.Common.CommonStrings.UNSUPPORTED_PARAMETER_MODE);
        }

        /// <summary>
        /// Uses the same template as the overload below, but also attaches bb as the inner
        /// exception.
        /// </summary>
        internal static InvalidOperationException CreateHelperNotFoundExceptionWithInner(string ax, string ba, Exception bb)
        {
            return FormatInvalidOperationExceptionWithTwoArgs(JalroNia.Common.CommonStrings.HELPER_NOT_FOUND, ax, ba, bb);
        }

        internal static InvalidOperationException CreateHelperNotFoundException(string ax, string ba)
        {
            return FormatInvalidOperationException(JalroNia.Common.CommonStrings.HELPER_NOT_FOUND, ax, ba);
        }

        internal static InvalidOperationException CreateCannotChangeCurrentUserException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.CANNOT_CHANGE_CURRENTUSER);
        }

        internal static ArgumentException CreateCannotSpecifyOptionAgainException(string ax)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.CANNOT_SPECIFY_OPTION_AGAIN, ax);
        }

        internal static InvalidOperationException CreateGssErrorException(string ax, Exception ba)
        {
            return FormatInvalidOperationExceptionWithInner(JalroNia.Common.CommonStrings.GSS_ERROR, ax, ba);
        }

        internal static ArgumentException CreateSupersededOptionsException(string ax, string ba)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.SUPERSEDED_OPTIONS_CANT_COEXIST, ax, ba);
        }

        internal static InvalidOperationException CreatePrepareRequiresParamSizeException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.PREPARE_REQUIRES_PARAM_SIZE);
        }

        internal static InvalidOperationException CreatePrepareRequiresParamTypeException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.PREPARE_REQUIRES_PARAM_TYPE);
        }

        internal static InvalidOperationException CreateBulkCopyNonUniformMappingException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.BULK_COPY_NON_UNIFORM_COLUMN_MAPPING_COLLECTION);
        }

        internal static InvalidOperationException CreateBulkCopyUndefinedMappingException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.BULK_COPY_UNDEFINED_COLUMN_MAPPING);
        }

        internal static InvalidOperationException CreateBulkCopyInProgressException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.BULK_COPY_IN_PROGRESS_CHANGES_PROHIBITED);
        }

        internal static InvalidOperationException CreateBulkCopyConflictingTransactionException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.BULK_COPY_CONFLICTING_TRANSACTION_OPTION);
        }

        internal static InvalidOperationException CreateBulkSourceColumnNotFoundException(string ax)
        {
            return FormatInvalidOperationException(JalroNia.Common.CommonStrings.BULK_SOURCE_COLUMN_NOT_FOUND, ax);
        }

        internal static InvalidOperationException CreateBulkSourceColumnNotFoundExceptionWithInner(string ax, Exception ba)
        {
            return FormatInvalidOperationExceptionWithInner(JalroNia.Common.CommonStrings.BULK_SOURCE_COLUMN_NOT_FOUND, ax, ba);
        }

        /// <summary>
        /// The exception is formatted into the text and not attached as InnerException, unlike
        /// CreateBulkCopyAbortedExceptionWithInner.
        /// </summary>
        internal static InvalidOperationException CreateBulkCopyConversionFailedException(Exception ax)
        {
            return FormatInvalidOperationException(JalroNia.Common.CommonStrings.BULK_COPY_CONVERSION_FAILED, ax);
        }

        /// <summary>
        /// Returns an OperationCanceledException, unlike its bulk-copy neighbours. Code that
        /// catches only InvalidOperationException will not catch it.
        /// </summary>
        internal static OperationCanceledException CreateBulkCopyAbortedException()
        {
            return CreateOperationCanceledException(JalroNia.Common.CommonStrings.BULK_COPY_ABORTED);
        }

        internal static OperationCanceledException CreateBulkCopyAbortedExceptionWithInner(Exception ax)
        {
            return CreateOperationCanceledExceptionWithInner(JalroNia.Common.CommonStrings.BULK_COPY_ABORTED, ax);
        }

        internal static InvalidOperationException CreateBulkCopyInvalidDestinationTableExceptionWithInner(string ax, Exception ba)
        {
            return FormatInvalidOperationExceptionWithInner(JalroNia.Common.CommonStrings.BULK_COPY_INVALID_DESTINATION_TABLE, ax, ba);
        }

        internal static InvalidOperationException FormatBulkCopyInvalidDestinationTableException(string ax)
        {
            return FormatInvalidOperationException(JalroNia.Common.CommonStrings.BULK_COPY_INVALID_DESTINATION_TABLE, ax);
        }

        internal static ArgumentException CreateMutuallyExclusiveOptionsException(string ax, string ba)
        {
            return FormatArgumentException(JalroNia.Common.CommonStrings.MUTUALLY_EXCLUSIVE_OPTIONS, ax, ba);
        }

        internal static InvalidOperationException CreateReaderAlreadyActiveException()
        {
            return CreateInvalidOperationExceptionWithMessage(JalroNia.Common.CommonStrings.READER_ALREADY_ACTIVE_FOR_CONNECTION);
        }

        internal static NotSupportedException CreateCrossProviderBulkUnsupportedException()
        {
            return CreateNotSupportedExceptionWithMessage(JalroNia.Common.CommonStrings.CROSS_PROVIDER_BULK_UNSUPPORTED);
        }

        /// <summary>
        /// These are plain creators for types that have no template here. They use the default
        /// message and are traced.
        /// </summary>
        internal static FormatException CreateFormatException()
        {
            FormatException ax = new FormatException();
            ExceptionTracer.Trace(ax);
            return ax;
        }

        internal static ArithmeticException CreateArithmeticException()
        {
            ArithmeticException ax = new ArithmeticException();
            ExceptionTracer.Trace(ax);
            return ax;
        }

        internal static InvalidOperationException CreateBulkCopyRowLimitExceededException()
        {
            return new InvalidOperationException(JalroNia.Common.CommonStrings.BULK_COPY_ROW_LIMIT_EXCEEDED);
        }

        /// <summary>
        /// The assembly and type variants attach the load failure as the inner exception. The
        /// method variant below formats two strings and has no inner exception.
        /// </summary>
        internal static InvalidOperationException CreateUnableToLoadAssemblyException(string ax, Exception ba)
        {
            return FormatInvalidOperationExceptionWithInner(JalroNia.Common.CommonStrings.UNABLE_TO_LOAD_ASSEMBLY, ax, ba);
        }

        internal static InvalidOperationException CreateUnableToLoadTypeException(string ax, Exception ba)
        {
            return FormatInvalidOperationExceptionWithInner(JalroNia.Common.CommonStrings.UNABLE_TO_LOAD_TYPE, ax, ba);
        }

        internal static InvalidOperationException CreateUnableToLoadMethodException(string ax, string ba)
        {
            return FormatInvalidOperationException(JalroNia.Common.CommonStrings.UNABLE_TO_LOAD_METHOD, ax, ba);
        }
        /// <summary>
        /// Set in the static constructor. IsRecoverable compares against these by exact type.
        /// </summary>
        static readonly Type StackOverflowType;
        static readonly Type OutOfMemoryType;
        static readonly Type ThreadAbortType;
        static readonly Type NullReferenceType;
        /// <summary>
        /// Worked out once from Environment.OSVersion when the class initializes, and never
        /// refreshed after that.
        /// </summary>
        internal static readonly bool IsWindows;
        internal static readonly bool IsWindows2000OrLater;
    }

    /// <summary>
    /// A ParserBase subclass that only forwards its ParseContext to the base and adds a static
    /// keyword test.
    /// </summary>
    internal class RowSetSizeParser : ParserBase
    {
        internal const string RevisionTag = "$Revision:   1.1.4.0  $";

        internal RowSetSizeParser(ParseContext ax)
            : base(ax)
        {
        }

        /// <summary>
        /// string.Compare with ignoreCase set to true uses the current culture. "rowsetsize" and
        /// "RowSetSize" match, but a value with spaces around it does not. A null argument compares
        /// as non-zero and returns false.
        /// </summary>
        internal static bool IsRowSetSizeKeyword(string ax)
        {
            if (string.Compare(ax, "ROWSETSIZE", true) == 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Adds nothing to ParserBase beyond forwarding the ParseContext to the base constructor.
    /// </summary>
    internal class DefaultParser : ParserBase
    {
        internal const string RevisionTag = "$Revision:   1.2.4.0  $";

        internal DefaultParser(ParseContext ax)
            : base(ax)
        {
        }
    }

    /// <summary>
    /// In this base class, every Build… method returns null and AppendRestrictionValue does
    /// nothing, so any output comes from overrides. The schema name, the restriction and RowIndex
    /// form the state that Reset clears.
    /// </summary>
    internal class WhereClauseBuilder
    {
        internal const string RevisionTag = "$Revision:   1.10.4.0  $";
        internal const int KindNone = 0;
        internal const int KindSingle = 1;
        internal const int KindMultiple = 2;

        /// <summary>
        /// Returns the builder to its starting state. Both strings become null, and RowIndex
        /// becomes -1, the same value its field initializer gives, so a new builder and a reset one
        /// match. An override that skips calling base leaves the old values in place.
        /// </summary>
        internal virtual void Reset()
        {
            schemaName = null;
            this.restriction = null;
            this.RowIndex = -1;
        }

        /// <summary>
        /// The base returns null for this request and for the view, index and column variants
        /// below, so callers get null unless a subclass overrides them.
        /// </summary>
        internal virtual string BuildTableClause(TableSchemaRequest ax)
        {
            return null;
        }

        internal virtual string BuildViewClause(ViewSchemaRequest ax)
        {
            return null;
        }

        internal virtual string BuildIndexClause(IndexSchemaRequest ax)
        {
            return null;
        }

        internal virtual string BuildColumnClause(DefaultParser ax)
        {
            return null;
        }

        /// <summary>
        /// Ignores ax and returns 2 in the base class.
        /// </summary>
        internal virtual int GetMaxRestrictions(int ax)
        {
            return 2;
        }

        /// <summary>
        /// Walks the RestrictionList by calling MoveNext before each read, so the list must start
        /// positioned before its first element. It joins the names with ", " and adds a space and
        /// the qualifier after a name whose qualifier is not null. For example, (ID, null) and
        /// (NAME, "DESC") give "ID, NAME DESC", and an empty list gives "". The bc flag keeps a
        /// separator off the front.
        /// </summary>
        internal virtual string FormatRestrictionList(RestrictionList ax)
        {
            bool bc = true;
            bool bd;
            System.Text.StringBuilder be = new System.Text.StringBuilder("");
            while (true)
            {
                bd = ax.MoveNext();
                if (!bd)
                {
                    break;
                }
                string ba = ax.GetName();
                string bb = ax.GetQualifier();
                if (bc)
                {
                    bc = false;
                }
                else
                {
                    be.Append(", ");
                }
                be.Append(ba);
                // Only null skips the qualifier. An empty qualifier still appends the space, so
                // (ID, "") gives "ID ".
                if (bb != null)
                {
                    be.Append(" ");
                    be.Append(bb);
                }
            }
            return be.ToString();
        }

        /// <summary>
        /// A no-op in the base class. The builder and the index are passed to overrides.
        /// </summary>
        internal virtual void AppendRestrictionValue(System.Text.StringBuilder ax, int ba)
        {
        }

        internal string SchemaName()
        {
            return schemaName;
        }

        internal string Restriction()
        {
            return this.restriction;
        }

        /// <summary>
        /// A read-only view of RowIndex under this name. It is -1 after construction and after
        /// Reset.
        /// </summary>
        internal int _Deleted
        {
            get
            {
                return this.RowIndex;
            }
        }
        /// <summary>
        /// Inside this class, schemaName and restriction are only ever assigned null, in Reset.
        /// SchemaName() and Restriction() return them.
        /// </summary>
        string schemaName;
        string restriction;
        /// <summary>
        /// Internal and writable, so other code in the assembly can set it. -1 is its value at
        /// construction and after Reset.
        /// </summary>
        internal int RowIndex = -1;
    }
}
