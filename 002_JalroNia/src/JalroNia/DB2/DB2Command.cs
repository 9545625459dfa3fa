/*
 * Runs SQL text, table reads and stored procedure calls over a DB2 session for ADO.NET callers.
 * Each public Execute method checks the connection, the transaction, open readers and the text,
 * then locks the session and calls the private ExecuteReader. If that fails and the connection's
 * HandleException allows it, the call is retried once. The private method prepares lazily:
 * PrepareStatement parses only when the text, type or behavior has changed, producing either
 * procedure call information (SpInfo) or a ParseListener whose markers are rewritten to '?'.
 * GetBoundParameters then lines the user's parameters up with those markers, and the statement
 * goes out through a reused DrdaTextRequest or DrdaStatement. A procedure's parameters can be
 * derived from the server catalog, and array binds run row by row when the server cannot array
 * bind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Threading;
using JalroNia.DB2.DRDA;
using Database.Common;
using Sql.Parser;

namespace JalroNia.DB2
{
    /// <summary>Represents a SQL statement that is executed while connected to a DB2 database. This class cannot be inherited.</summary>
    /// <remarks>
    /// <para>A DB2Command can be used to supply parameters, execute a statement (SELECT, INSERT, DELETE, UPDATE or CALL), or fetch the result set.</para>
    /// </remarks>
    [DefaultEvent("RecordsAffected")]
    public sealed partial class DB2Command : DbCommand, ICloneable
    {
        /// <summary>Build time version info.</summary>
        internal const string RevisionTag = "$Revision:   1.83.1.5  $";

        /// <summary>
        /// Never null, because the CommandText setter turns null into an empty string.
        /// GuardOnCommandSet then rejects that empty string when the command is executed.
        /// </summary>
        private string commandText;
        /// <summary>
        /// True once CommandTimeout has been assigned explicitly, as opposed to keeping the default
        /// of 30 set by the parameterless constructor. The copy constructor carries it over.
        /// </summary>
        private bool commandTimeoutSet;
        private int commandTimeout;
        private CommandType commandType;
        private CommandBehavior commandBehavior;
        /// <summary>
        /// Stored inverted: the DesignTimeVisible getter returns its negation, so the field's
        /// default of false reads as visible.
        /// </summary>
        private bool designTimeVisible;
        /// <summary>
        /// Shared by every command in the process. The public constructor increments it atomically
        /// to give each command its own commandId.
        /// </summary>
        private static int commandCounter;
        private UpdateRowSource updatedRowSource;
        private DB2Transaction transaction;
        private DB2Connection db2Connection;
        internal DB2ParameterCollection parameterCollection; // user-specified collection
        private DB2Parameter[] preparedParameters;
        /// <summary>
        /// Holds one entry per array-bound row; every entry starts as Failed and SetRowStatus sets
        /// it to OK when that row succeeds. It is null while ArrayBindCount is 0.
        /// </summary>
        private DB2RowStatus[] rowStatus;
        private int recordsAffected;
        private int rowSetSize;
        private int arrayBindCount;
        /// <summary>
        /// Snapshot of the text, type and behavior last prepared. HasCommandChanged compares the
        /// current values against these three to decide whether PrepareStatement must parse again.
        /// </summary>
        private string lastCommandText;
        private CommandType lastCommandType;
        private CommandBehavior lastCommandBehavior;
        internal bool needsRebind;
        private DB2StatementCacheBehavior statementCacheBehavior;
        /// <summary>
        /// Records that ParameterMode was assigned through its setter. The copy constructor copies
        /// this flag together with the mode itself.
        /// </summary>
        private bool parameterModeSet;
        private ParameterMarkerMode parameterMode;
        /// <summary>
        /// When set, ParserDialect returns parserDialect as stored instead of deriving a dialect
        /// from ParameterMode. CreateParser sets it whenever it switches dialect automatically.
        /// </summary>
        private bool parserDialectSet;
        private DialectOptions parserDialect;
        private DrdaDataReader dataReader;
        private ParseListener parser;
        /// <summary>
        /// Rebuilt with the current Session before each parse in PrepareStatement and
        /// CreateCustomSelectText, and handed to the parser as its host.
        /// </summary>
        private LiteralFormatter literalFormatter;
        private DB2StoredProcedureInfo spInfo;
        /// <summary>
        /// Cleared whenever the Parser or SpInfo setter receives a different object, so text cached
        /// for the old target does not outlive it.
        /// </summary>
        private string cachedCommandText;
        internal bool bindFlag;
        private bool prepareModeEnabled;
        /// <summary>
        /// Created on the first execute that has bound parameters and reused afterwards. Its state
        /// is reset before every use and by CloseStatementInPrep.
        /// </summary>
        private DrdaStatement statement;
        /// <summary>
        /// Created on the first execute, with a new dynamic context of the session, and reused
        /// afterwards. A DrdaStatement built later shares that same context.
        /// </summary>
        private DrdaTextRequest textRequest;
        /// <summary>
        /// Assigned only in the public parameterless constructor, directly or through constructor
        /// chaining; the copy constructor leaves it at 0.
        /// </summary>
        private readonly long commandId;
        /// <summary>
        /// Holds the open reader weakly, so a reader the caller drops can still be garbage
        /// collected. The noOpenReader flag decides whether the slot is consulted at all.
        /// </summary>
        private WeakReference readerReference = new WeakReference(null);
        private bool noOpenReader = true;
        private int cachedIndex = -1;

        /// <summary>Returns/Sets the parameter marker mode.</summary>
        internal ParameterMarkerMode ParameterMode
        {
            get
            {
                return parameterMode;
            }
            set
            {
                // Setting the mode also marks it as chosen explicitly. ParserDialect reads the
                // mode on every access unless a dialect override exists.
                parameterMode = value;
                parameterModeSet = true;
            }
        }
        /// <summary>Returns the parser dialect for parsing the last command.</summary>
        /// <remarks>
        /// <para>If ParserDialect was overridden, returns its value, else returns
        /// None for a ParameterMode of Positional and Db2 otherwise.</para>
        /// </remarks>
        internal DialectOptions ParserDialect
        {
            get
            {
                // Example: with no override and BindByName false, ParameterMode is Positional and
                // the dialect is None, so GetBoundParameters keeps the collection order. With
                // BindByName true the dialect is Db2. A dialect set here, or by CreateParser's
                // automatic switch, takes precedence over both.
                if (parserDialectSet)
                    return parserDialect;
                if (ParameterMode == ParameterMarkerMode.Positional)
                    return DialectOptions.None;
                return DialectOptions.Db2;
            }
            set
            {
                parserDialectSet = true;
                parserDialect = value;
            }
        }
        /// <summary>Gets/Sets whether parameters for the next execute are passed by name.</summary>
        /// <remarks>
        /// <para>Parameters are passed by position otherwise.</para>
        /// </remarks>
        public bool BindByName
        {
            get
            {
                // Only Named reads as true; every other ParameterMarkerMode value reads as false.
                return ParameterMode == ParameterMarkerMode.Named;
            }
            set
            {
                // Assigning either value goes through ParameterMode, so the mode is also marked as
                // explicitly set.
                if (value)
                    ParameterMode = ParameterMarkerMode.Named;
                else
                    ParameterMode = ParameterMarkerMode.Positional;
            }
        }
        /// <summary>Returns/Sets the parser of the command text.</summary>
        internal ParseListener Parser
        {
            get
            {
                return parser;
            }
            set
            {
                // The comparison is by reference: assigning the same parser object keeps the
                // cached text, while any different object, including null, clears it.
                if (!object.ReferenceEquals(parser, value))
                {
                    cachedCommandText = null;
                }
                parser = value;
            }
        }
        /// <summary>Returns/Sets information about the stored procedure being prepared.</summary>
        internal DB2StoredProcedureInfo SpInfo
        {
            get
            {
                return spInfo;
            }
            set
            {
                // Same rule as the Parser setter: only a different object, including null, clears
                // the cached text.
                if (!object.ReferenceEquals(spInfo, value))
                {
                    cachedCommandText = null;
                }
                spInfo = value;
            }
        }
        /// <summary>
        /// Returns the procedure information for procedures, else the parser.
        /// </summary>
        /// <remarks>
        /// <para>Setting one of the two clears the other.</para>
        /// </remarks>
        internal object ParserObject
        {
            get
            {
                // IsProcedure tests SpInfo, so a procedure target wins. When neither target is
                // set, this returns the null parser.
                if (IsProcedure)
                    return spInfo;
                return parser;
            }
            set
            {
                // Writes the fields directly, bypassing the Parser and SpInfo setters, so
                // cachedCommandText is not cleared here. A null value falls into the else branch
                // and clears both targets.
                if (value is ParseListener)
                {
                    parser = (ParseListener)value;
                    spInfo = null;
                }
                else
                {
                    spInfo = (DB2StoredProcedureInfo)value;
                    parser = null;
                }
            }
        }
        /// <summary>Executes the command once for each array-bound row.</summary>
        private int ExecuteNonQueryArray()
        {
            int m_recordsAffected = 0;
            Exception saveException = null;
            // Each row runs on a separate command, so this command's parameters keep their array
            // values. The helper shares the connection's transaction and copies the text, type and
            // timeout. Positional mode makes its ParserDialect None, so it binds in collection
            // order. Its ArrayBindCount stays 0, so its ExecuteNonQuery takes the single-row path.
            DB2Command cmd = Connection.CreateCommand();
            cmd.Transaction = Connection.Transaction;
            cmd.CommandText = CommandText;
            cmd.CommandType = CommandType;
            cmd.CommandTimeout = CommandTimeout;
            cmd.ParameterMode = ParameterMarkerMode.Positional;
            DB2ParameterCollection cmdParameters = cmd.parameterCollection;
            // Clones are added in the same order as the originals, so index j refers to the
            // matching parameter in both collections.
            foreach (DB2Parameter p in parameterCollection)
                cmdParameters.Add(p.CloneParameter());
            for (int i = 0; i < ArrayBindCount; i++)
            {
                // Example: with ArrayBindCount 3, pass i = 1 gives every clone the element that
                // SingleValue picks for row 1 out of the original parameter's value.
                for (int j = 0; j < cmdParameters.Count; j++)
                {
                    DB2Parameter p = cmdParameters[j];
                    p.Value = DB2Parameter.SingleValue(parameterCollection[j].Value, i);
                }
                try
                {
                    // ExecuteNonQuery already holds the session monitor on this thread, and
                    // Monitor locks are reentrant, so this inner call does not block on it.
                    int num = cmd.ExecuteNonQuery(); // A row count or SqlError
                    SetRowStatus(i, true);
                    // A count of -1 is not added. For example, rows reporting 2, -1 and 1 give a
                    // total of 3.
                    if (num != -1)
                        m_recordsAffected += num;
                }
                catch (Exception e)
                {
                    // A failed row does not stop the loop. Later rows still run, and only the
                    // first exception is kept.
                    SetRowStatus(i, false);
                    if (saveException == null)
                        saveException = e;
                }
            }
            // Every row has been attempted and its status recorded before the first failure is
            // rethrown, so a caller's catch handler can read ArrayBindStatus.
            if (saveException != null)
                throw saveException;
            return m_recordsAffected;
        }
        /// <summary>Validate that a connection is present.</summary>
        /// <remarks><para>Throws an exception if not.</para></remarks>
        private void GuardOnNoConnection()
        {
            // Only a missing connection or the Closed state fails this check; any other state
            // passes.
            if (db2Connection == null || db2Connection.State == ConnectionState.Closed)
                throw Database.Common.ExceptionFactory.CreateBadConnection();
        }

        /// <summary>Validate that a Transaction can be present on the command being executed.</summary>
        /// <remarks><para>Throws an exception if Commands with specified Transactions
        /// cannot be executed against the current Connection state.</para></remarks>
        private void GuardOnCheckPendingTransaction()
        {
            // A scoped transaction pending on the session replaces the command's Transaction
            // before the checks below, so those checks are applied to it.
            if (db2Connection.Session.stateFlags != null && db2Connection.Session.stateFlags.db2Transaction != null)
                // if there is a scoped transaction pending on the session, assign it to the connection transaction
                Transaction = db2Connection.Session.stateFlags.db2Transaction;

            // When the connection has a transaction, the command must carry one as well.
            if (transaction == null && db2Connection.Transaction != null)
                throw Database.Common.ExceptionFactory.CreateTransactionRequired();

            // A transaction whose Connection is null passes this check; a transaction bound to a
            // different connection object fails it.
            if (transaction != null && transaction.Connection != null && !object.ReferenceEquals(transaction.Connection, db2Connection))
                throw Database.Common.ExceptionFactory.CreateTransactionConnectionMismatch();
        }

        /// <summary>
        /// Throws an error if there is an open reader on our connection (this command's, or
        /// another's that the session tracks: its query's reply shares the session's wire)
        /// </summary>
        private void GuardOnOpenReader()
        {
            // Runs before the Execute methods enter the session monitor. A reader tracked by the
            // session blocks execution even when it belongs to another command.
            if (OpenReader != null || Session.CountTrackedReaders() > 0)
                throw Database.Common.ExceptionFactory.CreateReaderOpen();
        }

        /// <summary>Validate that text was set in Command text.</summary>
        /// <remarks><para>Throws an exception if not.</para></remarks>
        private void GuardOnCommandSet()
        {
            // commandText is never null because the setter maps null to empty, so only the length
            // is checked. Whitespace-only text passes.
            if (commandText.Length == 0)
                throw Database.Common.ExceptionFactory.CreateCommandTextNotInitialized();
        }

        /// <summary>
        /// Returns the parameters in SQL order, optionally cloned, and clears the collection.
        /// </summary>
        /// <returns>SQL-order ordered array of parameters, old collection is cleared</returns>
        internal DB2Parameter[] GetBoundParameters(bool cloneParameters)
        {
            DB2Parameter[] newParameters;

            // With no dialect the parser cannot name markers, so the collection order is taken as
            // it stands. The same happens for a StoredProcedure command whose trimmed text starts
            // with neither '{' nor 'call' (compared case-insensitively), such as MYSCHEMA.MYPROC.
            Boolean noParserAvailable = (ParserDialect == DialectOptions.None);
            Boolean likelyNonProcedure = ((CommandType == CommandType.StoredProcedure) && (CommandText.Trim().StartsWith("{") == false)
                                         && (CommandText.Trim().StartsWith("call", StringComparison.InvariantCultureIgnoreCase) == false));

            if (noParserAvailable || likelyNonProcedure)
            {
                // One slot per collection entry, holding either a clone or the shared instance as
                // the caller asked.
                newParameters = new DB2Parameter[parameterCollection.Count];
                for (int i = 0; i < newParameters.Length; i++)
                {
                    if (cloneParameters)
                    {
                        newParameters[i] = (DB2Parameter)((ICloneable)parameterCollection[i]).Clone();
                    }
                    else
                    {
                        newParameters[i] = parameterCollection[i];
                    }
                }
            }
            else
            {
                // get number of parameter tokens in SQL
                int sqlParams = Parser.ParameterCount();
                // get the index of the return value
                int returnValue = parameterCollection.IndexOfReturnValue();
                // Example: two markers plus a return value in the collection give an array of 3,
                // with the markers' parameters in slots 0 and 1 and the return value in slot 2.
                if (returnValue != -1)
                    // there is a return value, allocate +1
                    newParameters = new DB2Parameter[sqlParams + 1];
                else
                    // there is no return value
                    newParameters = new DB2Parameter[sqlParams];
                // Slots follow marker order, not collection order. Collection entries that no
                // marker names, other than the return value, are left out of the array.
                for (int i = 0; i < sqlParams; i++)
                {
                    string paramName;
                    // Each marker is matched by name: first exactly as the parser reports it, then
                    // with its first character dropped. For example, marker @id matches a
                    // parameter named @id or, failing that, id.
                    paramName = Parser.GetParameterName(i);
                    int index = parameterCollection.IndexOf(paramName);
                    if (index == -1)
                    {
                        paramName = paramName.Substring(1);
                        index = parameterCollection.IndexOf(paramName);
                    }
                    // A marker with no parameter under either name fails the whole call, before
                    // the collection is cleared.
                    if (index == -1)
                        throw ExceptionFactory.CreateParameterMissingException();
                    DB2Parameter parameter;
                    if (cloneParameters)
                    {
                        // found it, replace it in right order
                        parameter = (DB2Parameter)((ICloneable)parameterCollection[index]).Clone();
                    }
                    else
                    {
                        parameter = parameterCollection[index];
                    }
                    // A name used by several markers fills several slots from the same collection
                    // entry, with a separate Clone call for each slot when cloning.
                    newParameters[i] = parameter;
                }
                if (returnValue != -1)
                {
                    // there is a return value, hang it off the end
                    if (cloneParameters)
                    {
                        newParameters[newParameters.Length - 1] = (DB2Parameter)((ICloneable)parameterCollection[returnValue]).Clone();
                    }
                    else
                    {
                        newParameters[newParameters.Length - 1] = parameterCollection[returnValue];
                    }
                }
            }

            // result array now contains the parameters in SQL order, clear old collection so the Add calls will work
            Parameters.ClearAll();

            return newParameters;
        }

        /// <summary>
        /// If there is a return value parameter whose value is null, set it to a 0 of its type.
        /// </summary>
        private void Parameter0Null()
        {
            // IndexOfReturnValue gives -1 when there is no return value, which the >= 0 test
            // excludes.
            int returnParameter = parameterCollection.IndexOfReturnValue();
            if (returnParameter >= 0
                && parameterCollection[returnParameter] != null
                && parameterCollection[returnParameter].Value == null)
            {
                // Example: a ReturnValue of DbType.Int64 whose Value is null becomes 0L, String
                // and VarNumeric become the text "0", and any unlisted type gets an int 0.
                switch (parameterCollection[returnParameter].DbType)
                {
                    case DbType.Int32:
                        parameterCollection[returnParameter].Value = Convert.ToInt32(0);
                        break;
                    case DbType.Int64:
                        parameterCollection[returnParameter].Value = Convert.ToInt64(0);
                        break;
                    case DbType.Int16:
                        parameterCollection[returnParameter].Value = Convert.ToInt16(0);
                        break;
                    case DbType.SByte:
                        parameterCollection[returnParameter].Value = Convert.ToSByte(0);
                        break;
                    case DbType.Decimal:
                        parameterCollection[returnParameter].Value = Convert.ToDecimal(0);
                        break;
                    case DbType.Double:
                        parameterCollection[returnParameter].Value = Convert.ToDouble(0);
                        break;
                    case DbType.String:
                    case DbType.VarNumeric:
                        parameterCollection[returnParameter].Value = "0";
                        break;
                    default:
                        parameterCollection[returnParameter].Value = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Recreates the row status array for the current ArrayBindCount or nulls it
        /// if it is no longer needed.
        /// </summary>
        private void SetupArrayRowStatus()
        {
            // Every row starts as Failed, so rows never reached by SetRowStatus report failure.
            // The array is rebuilt, and earlier statuses are lost, whenever the count changes.
            if (ArrayBindCount == 0)
            {
                rowStatus = null;
            }
            else
            {
                rowStatus = new DB2RowStatus[ArrayBindCount];
                for (int i = 0; i < ArrayBindCount; i++)
                {
                    rowStatus[i] = DB2RowStatus.Failed;
                }
            }
        }

        /// <summary>
        /// Records the count for the key in the session's statement cache.
        /// </summary>
        private void CacheStatement(Db2Parameter[] generatedKey, int cacheThreshold)
        {
            // Only positive thresholds are stored, and an existing key is never overwritten, so
            // the first count recorded for a key stays.
            if (cacheThreshold > 0 && generatedKey != null && !Session.parameterCache.ContainsKey(generatedKey))
                Session.parameterCache.Add(generatedKey, cacheThreshold);
        }

        /// <summary>Returns the cached count for the command key.</summary>
        /// <param name="generatedKey">generated key</param>
        internal int GetCachedRowCount(Db2Parameter[] generatedKey)
        {
            // A null key and an unknown key both yield 0, the same as having no entry.
            if (generatedKey != null &&
                Session.parameterCache.ContainsKey(generatedKey))
                return Session.parameterCache[generatedKey];
            return 0;
        }

        /// <summary>Extracts the schema, table and correlation name for the insert target.</summary>
        /// <remarks><para>Of the form INSERT INTO schema.table ( )</para></remarks>
        private void TargetOfInsert(out string schemaName, out string tableName, out string correlationName)
        {
            schemaName = null;
            tableName = null;
            correlationName = null;

            // Requires Parser to be set. All three outputs stay null unless the parser reports
            // exactly one target object.
            ArrayList list = Parser.GetTargetObjects(); // get the insert's target object list
            if (list != null && list.Count == 1)
            {
                // for inserts there can only be one target object per sql statement
                TokenCollector qo = (TokenCollector)list[0];
                // The schema comes from the target's first token, the table from GetTableName and
                // the correlation from the last token.
                schemaName = qo.GetFirstToken();
                tableName = qo.GetTableName();
                correlationName = qo.GetLastToken();
                // A quoted correlation name keeps its case and loses its quote characters; an
                // unquoted one is upper-cased with the invariant culture. For example, t1 becomes
                // T1 and "t1" becomes t1.
                if (correlationName != null)
                {
                    if (correlationName.StartsWith("\""))
                        correlationName = correlationName.Trim(DrdaConstants.QuoteChars);
                    else
                        correlationName = correlationName.ToUpper(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Should a lob binding def be added to the sql statement, based on the update statement's parser.
        /// Two cases are handled, * and the given correlationName.
        /// </summary>
        /// <param name="correlationName"></param>
        /// <returns>true if the given correlation name corresponds to one of the target columns or the '*' was
        /// used for the update column.</returns>
        private bool BindThisLob(String correlationName)
        {
            bool flag = false;
            string tempName = null;
            // When TargetOfUpdateCorrelation resolves a correlation, that name is compared for
            // every section; otherwise each section's own name is taken.
            String lastParamName = TargetActualCorrelation(correlationName);
            int sections = Parser.SectionCount();
            ParsedItem[] flags = Parser.GetSectionFlags();
            for (int i = 0; i < sections; i++)
            {
                ArrayList section = Parser.GetSectionTokens(i); // get the section tokens
                if (lastParamName != null)
                {
                    tempName = lastParamName;
                }
                else
                {
                    // Example: section tokens S, ., COL1 join to "S.COL1". The part after the last
                    // dot, COL1, is kept, and it is upper-cased unless quoted.
                    tempName = string.Concat((string[])(section.ToArray(typeof(string)))).Trim();
                    String[] nameParts = tempName.Split('.');
                    tempName = nameParts[nameParts.Length - 1];
                    if (tempName.StartsWith("\""))
                        tempName = tempName.Trim(DrdaConstants.QuoteChars);
                    else
                        tempName = tempName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                }
                // A '*' section marks the result as true but the loop continues, so a later exact
                // match returns that section's own target flag. correlationName is only trimmed,
                // not upper-cased, so it must match the normalized form.
                if (tempName.Equals("*"))
                    flag = true;
                else if (tempName == correlationName.Trim())
                    return flags[i].IsTarget();
            }
            // With no exact match, the result is true only if some section was '*'.
            return flag;
        }

        /// <summary>
        /// The number of markers in the command text, or the procedure call's parameters (as the
        /// older command counted them).
        /// </summary>
        private int CommandTextParameterCount
        {
            get
            {
                // A parsed statement reports its marker count; otherwise the procedure
                // information's count is used. Parser or SpInfo must already be set by
                // PrepareStatement.
                if (Parser != null)
                    return Parser.ParameterCount();
                return SpInfo.ParameterCount;
            }
        }

        /// <summary>The text sent to the server: the parsed text, or the procedure call.</summary>
        private string NativeCommandText
        {
            get
            {
                // For parsed text this is the parser's text, which after ReplaceParameterMarkers
                // carries '?' in place of each named marker.
                if (Parser != null)
                    return Parser.GetText();
                return SpInfo.NativeProcedureCall;
            }
        }

        /// <summary>
        /// Parses the command once per change of its text, type or behavior (as the older
        /// command's parseCommand did): a stored procedure named by the text gets its call
        /// information, any other text is parsed (TableDirect reads the whole table); the text's
        /// markers may not outnumber the parameters unless the procedure's parameters are being
        /// derived.
        /// </summary>
        internal void PrepareStatement(bool deriveParameters)
        {
            // Does nothing when the text, type and behavior match the last prepared snapshot.
            if (!HasCommandChanged)
                return;
            // Resets both request objects and drops the old target before a new one is built.
            CloseStatementInPrep();
            // The snapshot is taken from the current values, so a later call with unchanged text,
            // type and behavior returns at once.
            lastCommandText = commandText;
            lastCommandType = commandType;
            lastCommandBehavior = commandBehavior;

            // Only a StoredProcedure command whose text is not in '{...}' escape form becomes a
            // procedure call. Escape-form text is parsed like plain Text.
            if (commandType == CommandType.StoredProcedure && !commandText.Trim().StartsWith("{"))
            {
                // A return value isn't one of the call's arguments.
                int count = parameterCollection.Count;
                // Example: a collection of three parameters, one of them the return value, gives a
                // call with 2 arguments. The last argument is true only when parameters are not
                // being derived.
                if (parameterCollection.IndexOfReturnValue() >= 0)
                    count--;
                SpInfo = new DB2StoredProcedureInfo(commandText, count, !deriveParameters);
                return;
            }
            literalFormatter = new LiteralFormatter();
            literalFormatter.Session = Session;
            // For TableDirect the text is a table name, so EMP is parsed as SELECT * FROM EMP.
            ParseListener parsed = CreateParser(commandType == CommandType.TableDirect ? "SELECT * FROM " + commandText : commandText);
            // Example: text with two markers and one parameter throws PARAMETER_COUNT_MISMATCH,
            // while fewer markers than parameters is allowed. Deriving skips this check because
            // the collection is about to be filled.
            if (!deriveParameters && parsed.ParameterCount() > parameterCollection.Count)
                throw DB2Exception.CreateReasonException(DB2ExceptionReason.PARAMETER_COUNT_MISMATCH, new string[0]);
            Parser = parsed;
            // The server takes "?" markers; the names stay for binding (GetBoundParameters).
            ReplaceParameterMarkers();
        }

        /// <summary>
        /// What a statement runs as, made from its text alone (as the older command's parse of its
        /// text): a stored procedure's call information, or the text parsed with positional
        /// markers (a table's name read whole for TableDirect).
        /// </summary>
        internal static object CreateCommandTarget(string sql, CommandType type, DB2Parameter[] parameters)
        {
            if (type == CommandType.StoredProcedure && !sql.Trim().StartsWith("{"))
            {
                // A return value isn't one of the call's arguments.
                int count = (parameters != null) ? parameters.Length : 0;
                if (parameters != null && DB2ParameterCollection.IndexOfReturnValue(parameters) >= 0)
                    count--;
                // A null parameter array counts as zero arguments, and the procedure info is
                // always built with true as its last argument.
                return new DB2StoredProcedureInfo(sql, count, true);
            }
            // Unlike PrepareStatement this needs no command: the formatter gets no session and the
            // dialect is always None, so markers keep collection order.
            if (type == CommandType.TableDirect)
                sql = "SELECT * FROM " + sql;
            return new ParseListener(sql.TrimStart(), 4, '"', false, new LiteralFormatter(), DialectOptions.None);
        }

        /// <summary>Only a SELECT gets a select text of its own (as the older command had it).</summary>
        private bool mkSelectTextNeeded(ParseListener parser)
        {
            // Uses the same statement-type test that ExecuteReader uses to decide whether to open
            // a query.
            return parser.StatementType == ParseNode.Code1003;
        }

        private bool HasCommandChanged
        {
            get
            {
                // True when nothing has been prepared yet (lastCommandText is null) or any of the
                // three values differ. CloseStatementInPrep sets the text snapshot to empty, which
                // differs from any non-empty command text.
                return ((lastCommandText != null) && lastCommandText.Equals(commandText)
                       && lastCommandType == commandType && lastCommandBehavior == commandBehavior) ? false : true;
            }
        }

        /// <summary>
        /// Resets the underlying requests
        /// </summary>
        private void CloseStatementInPrep()
        {
            // These are null until the first execute creates them; a reset keeps each object for
            // reuse.
            if (textRequest != null)
            {
                textRequest.ResetState();
            }
            if (statement != null)
            {
                statement.ResetState();
            }

            // while preparing always consider it changed.
            lastCommandText = String.Empty;
            lastCommandType = CommandType.Text;
            lastCommandBehavior = CommandBehavior.Default;

            // Clearing through the setters also clears cachedCommandText whenever a target was
            // set.
            SpInfo = null;

            Parser = null;
        }

        internal ParseListener CreateParser(string sql)
        {
            // The dialect is read once at the start. A switch below assigns ParserDialect, which
            // also marks it as overridden, so later parses of this command start in the new
            // dialect.
            DialectOptions mode = ParserDialect;
            ParseListener p = new ParseListener(sql.TrimStart(), 4, '"', false, (IParserHost)literalFormatter, mode);
            if (mode != DialectOptions.None)
            {
                // Only a dialect that finds no markers is reconsidered, and only between Db2 and
                // TSql. Example: in Db2 mode the text counts 0 markers but TSql counts 2, so the
                // text is parsed again as TSql and ParserDialect becomes TSql. If the other
                // dialect also finds none, the first parse is kept.
                if (p.CountParameters(mode) == 0)
                {
                    // switch modes automatically if appropriate
                    if (mode == DialectOptions.Db2)
                    {
                        int parserCount = p.CountParameters(DialectOptions.TSql);
                        if (parserCount > 0)
                        {
                            ParserDialect = DialectOptions.TSql;
                            p = new ParseListener(sql.TrimStart(), 4, '"', false, (IParserHost)literalFormatter, DialectOptions.TSql);
                        }
                    }
                    else if (mode == DialectOptions.TSql)
                    {
                        int parserCount2 = p.CountParameters(DialectOptions.Db2);
                        if (parserCount2 > 0)
                        {
                            ParserDialect = DialectOptions.Db2;
                            p = new ParseListener(sql.TrimStart(), 4, '"', false, (IParserHost)literalFormatter, DialectOptions.Db2);
                        }
                    }
                }
            }
            return p;
        }
        /// <summary>
        /// Creates the select text that provides meta data for each target column of the
        /// update or delete statements and sets the parser for it.
        /// </summary>
        /// <param name="cols">The target columns.</param>
        private void CreateCustomSelectText(Db2Parameter[] cols)
        {
            // Procedure calls have no select text to build.
            if (IsProcedure)
                return;

            // A fresh formatter bound to the current Session is used for this parse.
            literalFormatter = new LiteralFormatter();
            literalFormatter.Session = Session;

            // Parses NativeCommandText, the text carrying '?' markers, rather than the user's
            // original text.
            ParseListener parser = CreateParser(NativeCommandText);

            if (mkSelectTextNeeded(parser))
            {
                int targetCnt = parser.SectionCount();
                StringBuilder selectText = new StringBuilder("SELECT ");
                string castStart, castEnd;
                // The cast syntax depends on the platform: on AS400 a column becomes 'VARCHAR (
                // col) ', and elsewhere 'CAST ( col AS LONG VARCHAR ) '.
                if (Session.drdaConnection.Platform == JalroNia.DB2.DRDA.DRDAPlatform.AS400)
                {
                    castStart = "VARCHAR ( ";
                    castEnd = ") ";
                }
                else
                {
                    castStart = "CAST ( ";
                    castEnd = " AS LONG VARCHAR ) ";
                }
                // A single section whose first token is '*' means the names come from the cols
                // array, optionally prefixed by TypeName and a dot. Otherwise section i supplies
                // the text for column i, so cols must not outnumber the sections.
                bool wholeTarget = targetCnt == 1 && (string)parser.GetSectionTokens(0)[0] == "*";

                for (int i = 0; i < cols.Length; i++)
                {
                    Db2Parameter col = cols[i];
                    // Only columns whose Handler is Code408 or Code409 are wrapped in the cast;
                    // all others are copied without one.
                    if (col.Handler == ProtocolCode.Code408 || col.Handler == ProtocolCode.Code409)
                    {
                        // cast lobs only
                        selectText.Append(castStart);
                        if (wholeTarget)
                        {
                            if (col.TypeName != null && col.TypeName.Length != 0)
                                selectText.Append(col.TypeName + ".");
                            selectText.Append(col.ParameterName);
                        }
                        else
                        {
                            // else its a custom target case
                            for (int j = 0; j < parser.GetSectionTokens(i).Count; j++)
                                selectText.Append(parser.GetSectionTokens(i)[j]);
                        }
                        selectText.Append(castEnd);
                    }
                    else
                    {
                        // not a lob
                        if (wholeTarget)
                        {
                            if (col.TypeName != null && col.TypeName.Length != 0)
                                selectText.Append(col.TypeName + ".");
                            selectText.Append(col.ParameterName);
                        }
                        else
                        {
                            for (int j = 0; j < parser.GetSectionTokens(i).Count; j++)
                                selectText.Append((string)parser.GetSectionTokens(i)[j]);
                        }
                    }
                    // Example on a non-AS400 server with a whole-table target, where A has Handler
                    // Code408 and B does not: the list becomes 'SELECT CAST ( A AS LONG VARCHAR )
                    // , B'.
                    if (i < cols.Length - 1)
                        selectText.Append(", ");
                }

                // now find the position of the 'FROM' token
                string fromStr = parser.GetText();
                // Finds the first ' FROM ' with spaces on both sides, ignoring case, and appends
                // the parsed text from that point to the end. If none is found, the new text has
                // no FROM clause. The bound i + 6 <= length keeps Substring inside the string.
                for (int i = 0; i + 6 <= fromStr.Length; i++)
                {
                    if (fromStr.Substring(i, 6).Equals(" FROM ", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        selectText.Append(fromStr.Substring(i));
                        break;
                    }
                }
                // after all this, create the parser that goes with the new query
                Parser = CreateParser(selectText.ToString());
            }
        }
        private string TargetNameOfCorrelation(string correlation)
        {
            // Slot 0 of the result: the target table name, or the input name itself when no
            // section's correlation matches.
            return TargetOfUpdateCorrelation(correlation)[0];
        }
        private string TargetActualCorrelation(string correlation)
        {
            // Slot 1 of the result: the matching correlation name, or null when none matches.
            return TargetOfUpdateCorrelation(correlation)[1];
        }

        /// <summary>
        /// Extracts the table name and correlation name for the update target.
        /// </summary>
        /// <param name="inName">correlation name</param>
        /// <returns>the table name and the correlation name.</returns>
        private string[] TargetOfUpdateCorrelation(string inName)
        {
            // names[0] starts as the input and names[1] as null. Both change only when a target
            // section's correlation equals inName.
            string[] names = new string[2]; // first slot for table name, second for correlation name
            names[0] = inName;

            // Both counters are reset for each target section, so positions are always taken from
            // the section being read.
            int lastDotCnt = -1, asCnt = -1;
            string outName = null;
            string outCorr = null;

            int sectionCount = Parser.SectionCount(); // get number of sections
            ParsedItem[] flags = Parser.GetSectionFlags();
            for (int i = 0; i < sectionCount; i++)
            {
                // Only sections the parser flags as targets are examined.
                if (flags[i].IsTarget())
                {
                    ArrayList section = Parser.GetSectionTokens(i); // get the section tokens
                    lastDotCnt = -1;
                    asCnt = -1;
                    outCorr = null;
                    // table name comes before 'AS' or [ID]
                    List<string> temp = new List<string>();
                    // Blank tokens are dropped, so indexes count only real tokens.
                    foreach (string s in section)
                    {
                        if (s.Trim().Length > 0) temp.Add(s.Trim());
                    }
                    // Example: tokens SCHEMA . TAB AS T give lastDotCnt 2 (the dot at index 1,
                    // plus one) and asCnt 4, so the name is TAB and the correlation T. Tokens TAB
                    // X give 0 and 1, so the name is TAB and the correlation X. A lone TAB gives
                    // asCnt 1, which is not below the count of 1, so there is no correlation.
                    for (int j = 0; j < temp.Count; j++)
                    {
                        string str = temp[j];
                        if (str.Equals("."))
                            lastDotCnt = j + 1; // add one to include the last dot token
                        if (str.Equals("AS", System.StringComparison.InvariantCultureIgnoreCase))
                            asCnt = j + 1;
                    }
                    if (lastDotCnt == -1) lastDotCnt = 0;
                    if (asCnt == -1) asCnt = lastDotCnt + 1;

                    // With no dot the name is the first token; with no AS the correlation is taken
                    // to be the token right after the name.
                    outName = temp[lastDotCnt];
                    if ((asCnt > 0) && (asCnt < temp.Count))
                        outCorr = temp[asCnt];
                    if (outName != null)
                    {
                        if (outName.StartsWith("\""))
                            outName = outName.Trim(DrdaConstants.QuoteChars);
                        else
                            outName = outName.ToUpper(CultureInfo.InvariantCulture);
                    }
                    if (outCorr != null)
                    {
                        if (outCorr.StartsWith("\""))
                            outCorr = outCorr.Trim(DrdaConstants.QuoteChars);
                        else
                            outCorr = outCorr.ToUpper(CultureInfo.InvariantCulture);

                        // The comparison is exact and case-sensitive against the normalized
                        // correlation, so an unquoted inName must already be upper-case. A later
                        // matching section overwrites an earlier one.
                        if (outCorr.Equals(inName))
                        {
                            names[0] = outName;
                            names[1] = outCorr;
                        }
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// Initialize a DB2Command as a copy of another command.
        /// </summary>
        internal DB2Command(DB2Command source)
        {
            // Copies settings only. The parsed target, prepared snapshot, requests, open reader
            // and commandBehavior are not carried over, so the copy parses afresh on its first
            // execute.
            commandText = source.commandText;
            commandType = source.commandType;
            commandTimeout = source.commandTimeout;
            commandTimeoutSet = source.commandTimeoutSet;
            updatedRowSource = source.updatedRowSource;
            designTimeVisible = source.designTimeVisible;
            arrayBindCount = source.arrayBindCount;
            rowSetSize = source.rowSetSize;
            statementCacheBehavior = source.statementCacheBehavior;
            db2Connection = source.db2Connection;
            transaction = source.transaction;
            parameterMode = source.parameterMode;
            parameterModeSet = source.parameterModeSet;
            parserDialect = source.parserDialect;
            parserDialectSet = source.parserDialectSet;
            // The copy gets its own collection, filled with each source parameter's Clone result
            // in the same order.
            parameterCollection = new DB2ParameterCollection();
            DB2ParameterCollection sourceParameters = source.parameterCollection;
            if (sourceParameters != null && sourceParameters.Count > 0)
            {
                foreach (ICloneable p in sourceParameters)
                    parameterCollection.Add(p.Clone());
            }
        }

        internal ConnectionSession Session
        {
            get
            {
                // Requires Connection to be set; the Execute methods' guards check this before
                // Session is used.
                return db2Connection.Session;
            }
        }

        private bool HasParameters
        {
            get
            {
                // Valid only once PrepareStatement has set Parser or SpInfo.
                return CommandTextParameterCount > 0;
            }
        }

        protected override DbConnection DbConnection
        {
            get
            {
                return Connection;
            }
            set
            {
                // The cast restricts DbConnection to DB2Connection values; any other connection
                // type raises InvalidCastException, while null passes.
                Connection = (DB2Connection)value;
            }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get
            {
                return parameterCollection;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get
            {
                return transaction;
            }
            set
            {
                // The same cast rule applies: only a DB2Transaction or null can be assigned.
                transaction = (DB2Transaction)value;
            }
        }

        internal bool IsProcedure
        {
            get
            {
                // A command counts as a procedure exactly when SpInfo is set, which
                // PrepareStatement does for StoredProcedure commands not in '{...}' form.
                if (SpInfo != null)
                    return true;
                return false;
            }
        }

        internal DB2DataReader OpenReader
        {
            get
            {
                // Even while the flag is false, the weak reference yields null once the reader has
                // been collected.
                if (noOpenReader)
                    return null;
                return (DB2DataReader)readerReference.Target;
            }
            set
            {
                // Setting null only raises the flag; the weak reference keeps its old target until
                // the next non-null assignment.
                if (value == null)
                {
                    noOpenReader = true;
                    return;
                }
                noOpenReader = false;
                readerReference.Target = value;
            }
        }

        object ICloneable.Clone()
        {
            DB2Command clone = null;
            int tracingEntryId = 0;
            // Tracing runs only when the logger level is above 0. An entry id of 0 means no exit
            // record is written.
            if (TraceLogger.Level > 0)
            {
                tracingEntryId = TraceLogger.TraceEnter("Command::Clone", this);
                TraceLogger.TraceCommand(this);
            }
            try
            {
                clone = new DB2Command(this);
            }
            finally
            {
                if (tracingEntryId != 0)
                {
                    TraceLogger.TraceExit("Command::Clone", this, clone, tracingEntryId);
                }
            }
            return clone;
        }

        protected override DbParameter CreateDbParameter()
        {
            return new DB2Parameter();
        }

        /// <summary>
        /// Fills the parameter collection with the return value and the parameters of the stored procedure.
        /// </summary>
        /// <summary>
        /// The parameters of the named procedure from the server's catalog (as the older
        /// doDeriveParameters, moved here): a one-part name is looked for in each schema on
        /// CURRENT PATH, a two-part name in its schema; three parts are refused, and a name found
        /// in no schema fails.
        /// </summary>
        private List<ProcedureColumnInfo> GetProcedureColumns(DB2StoredProcedureInfo spInfo)
        {
            string[] schemaName = null;
            List<ProcedureColumnInfo> columns = new List<ProcedureColumnInfo>();
            // A plain command on the same connection runs the catalog queries. It has its own
            // defaults and parameter collection, so this command's state is untouched.
            DB2Command dummyCommand = new DB2Command();
            dummyCommand.Connection = Connection;

            // A one-part name, with fewer than two identifiers, is searched for in each schema on
            // the server's CURRENT PATH, which is a comma-separated list.
            if (spInfo.IdentifiersCount < 2)
            {
                char[] discriminator = { ',' };

                // The dummy table queried for CURRENT_PATH depends on the platform: QSYS2.QSQPTABL
                // on AS400 and SYSIBM.SYSDUMMY1 elsewhere. The scalar result is cast directly to
                // string.
                dummyCommand.CommandText
                    = (Session.drdaConnection.Platform == DRDAPlatform.AS400)
                        ? "SELECT CURRENT_PATH FROM QSYS2.QSQPTABL FOR FETCH ONLY"
                        : "SELECT CURRENT_PATH FROM SYSIBM.SYSDUMMY1 FOR FETCH ONLY";

                string currentPath = (string)dummyCommand.ExecuteScalar();
                
                // CURRENT_PATH has list of schema delimited by comma.
                // Resultant components is an array, we loop thru to check where sp is exists
                schemaName = currentPath.Split(discriminator);
            } 
            else if (spInfo.IdentifiersCount > 2)
            {
                // A three-part name is refused before any catalog query runs.
                throw DB2Exception.CreateReasonException(DB2ExceptionReason.THREEPARTNAME_NOT_SUPPORTED);
            }
            else 
            {
                // m_spinfo.IdentifiersCount == 2
                // prepare array of strings from spinfo
                string[] sa = new string[2];
                // Example: identifiers MYSCHEMA and MYPROC give the single schema MYSCHEMA to
                // search.
                spInfo.Identifiers.CopyTo( sa , 0 );

                // save the first parameter, based on command magic
                schemaName = new string[1];
                schemaName[0] = sa[0];
            }

            bool found = false;
            string foundSchema = "";
            int i;
            // assume upper case names unless quoted identifiers
            for (i = 0; i < schemaName.Length; i++)
            {                    
                // Example: a path entry ' "MySchema"' is trimmed and unquoted to MySchema, keeping
                // its case. An apostrophe-quoted entry is handled the same way, and an unquoted
                // entry such as myschema is upper-cased with the current culture to MYSCHEMA.
                schemaName[i] = schemaName[i].Trim();
                if (schemaName[i].StartsWith("\""))
                    schemaName[i] = schemaName[i].Trim(DRDAConstants.Quote);
                else if (schemaName[i].StartsWith("'"))
                    schemaName[i] = schemaName[i].Trim(DRDAConstants.Apost);
                else
                    schemaName[i] = schemaName[i].ToUpper();

                // Each platform counts matching procedures in its own catalog view. Both names
                // pass through EscapeLiteral before being placed inside the quotes.
                switch (Session.drdaConnection.Platform)
                {
                    // Query stored procedures count by schema and sp name
                    case DRDAPlatform.AS400:
                        dummyCommand.CommandText =
                            String.Format("SELECT COUNT(*) FROM QSYS2.SYSPROCS WHERE SPECIFIC_SCHEMA = '{0}' AND SPECIFIC_NAME = '{1}'",
                                EscapeLiteral(schemaName[i]), EscapeLiteral(spInfo.ProcedureName));
                        break;
                    case DRDAPlatform.MVS:
                        dummyCommand.CommandText =
                            String.Format("SELECT COUNT(*) FROM SYSIBM.SYSROUTINES WHERE ROUTINETYPE = 'P' AND SCHEMA = '{0}' AND SPECIFICNAME = '{1}'",
                                EscapeLiteral(schemaName[i]), EscapeLiteral(spInfo.ProcedureName));
                        break;
                    default:
                        dummyCommand.CommandText =
                            String.Format("SELECT COUNT(*) FROM SYSCAT.PROCEDURES WHERE PROCSCHEMA = '{0}' AND PROCNAME = '{1}'",
                                EscapeLiteral(schemaName[i]), EscapeLiteral(spInfo.ProcedureName));
                        break;
                }
                // The COUNT(*) result is unboxed directly as an int.
                int spcount = (int)dummyCommand.ExecuteScalar();
                
                // There can be only one sp name
                if (spcount == 1)
                {
                    // The first schema on the path with exactly one match is used. A count of 0,
                    // or more than 1, moves on to the next schema.
                    foundSchema = schemaName[i];
                    found = true;
                    break;
                }
            }
            // If no schema has exactly one match, the derivation ends with
            // DERIVEPARAMS_FAILED_SP_NOTFOUND.
            if (! found)
                throw DB2Exception.CreateReasonException(DB2ExceptionReason.DERIVEPARAMS_FAILED_SP_NOTFOUND, spInfo.FullProcedureName);

            // We use a reader here to process the resultset of this derive params
            // query against the catalog. Besides potentially saving us from doing
            // anything to the underlying parameters (the reader pipeline executes as
            // we get data), we actually prefer it to a dataset since we can control
            // the rowsize and we wouldn't be using the cursor declaration cache.

            // prepare command for listing sp parameters
            switch (Session.drdaConnection.Platform)
            {
                // All three platform queries return the same nine columns in the same order (name,
                // type id, nullable, direction, precision, scale, size, char type, type name),
                // sorted by parameter position. The read loop below depends on that order.
                case DRDAPlatform.AS400:
                    dummyCommand.CommandText =
                        String.Format(
                            "SELECT SPP.PARAMETER_NAME, " +
                            "       CAST (CASE WHEN SPP.DATA_TYPE = 'INTEGER' THEN 496 " + 
                            "                  WHEN SPP.DATA_TYPE = 'SMALLINT' THEN 500 " + 
                            "                  WHEN SPP.DATA_TYPE = 'BIGINT' THEN 492 " + 
                            "                  WHEN SPP.DATA_TYPE = 'DECIMAL' THEN 484 " + 
                            "                  WHEN SPP.DATA_TYPE = 'NUMERIC' THEN 488 " + 
                            "                  WHEN SPP.DATA_TYPE = 'DOUBLE PRECISION' THEN 480 " + 
                            "                  WHEN SPP.DATA_TYPE = 'REAL' THEN 480 " + 
                            "                  WHEN SPP.DATA_TYPE = 'BINARY LARGE OBJECT' THEN 404 " + 
                            "                  WHEN SPP.DATA_TYPE = 'BINARY LARGE OBJECT LOCATOR' THEN 960 " + 
                            "                  WHEN SPP.DATA_TYPE = 'CHARACTER' THEN 452 " + 
                            "                  WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' THEN 448 " + 
                            "                  WHEN SPP.DATA_TYPE = 'CHARACTER LARGE OBJECT' THEN 408 " + 
                            "                  WHEN SPP.DATA_TYPE = 'CHARACTER LARGE OBJECT LOCATOR' THEN 964 " + 
                            "                  WHEN SPP.DATA_TYPE = 'GRAPHIC' THEN 468 " + 
                            "                  WHEN SPP.DATA_TYPE = 'GRAPHIC VARYING' THEN 464 " + 
                            "                  WHEN SPP.DATA_TYPE = 'DOUBLE-BYTE CHARACTER LARGE OBJECT' THEN 412 " + 
                            "                  WHEN SPP.DATA_TYPE = 'DOUBLE-BYTE CHARACTER LARGE OBJECT LOCATOR' THEN 968 " + 
                            "                  WHEN SPP.DATA_TYPE = 'DATE' THEN 384 " + 
                            "                  WHEN SPP.DATA_TYPE = 'TIME' THEN 388 " + 
                            "                  WHEN SPP.DATA_TYPE = 'TIMESTAMP' THEN 392 " + 
                            "                  WHEN SPP.DATA_TYPE = 'DATALINK' THEN 396 " +
                            "                  ELSE 0 END AS INTEGER) AS TYPE_ID, " +
                            "       CASE WHEN SPP.IS_NULLABLE = 'YES' THEN 1 ELSE 0 END AS NULLABLE, " +
                            "       CASE WHEN SPP.PARAMETER_MODE = 'INOUT' THEN 'IO' " + 
                            "            WHEN SPP.PARAMETER_MODE = 'OUT' THEN 'O' " +
                            "            WHEN SPP.PARAMETER_MODE = 'IN' THEN 'I' ELSE '' END AS DIRECTION, " +
                            "       CAST (VALUE( SPP.NUMERIC_PRECISION, 0) AS SMALLINT) AS PRECISION, " +
                            "       CAST (VALUE( SPP.NUMERIC_SCALE, 0) AS SMALLINT) AS SCALE,  " + 
                            "       CAST (CASE WHEN SPP.DATA_TYPE = 'INTEGER' THEN 4 " + 
                            "                  WHEN SPP.DATA_TYPE = 'SMALLINT' THEN 2 " + 
                            "                  WHEN SPP.DATA_TYPE = 'BIGINT' THEN 8 " + 
                            "                  WHEN SPP.DATA_TYPE = 'DECIMAL' THEN (SPP.NUMERIC_PRECISION/2) +1 " + 
                            "                  WHEN SPP.DATA_TYPE = 'NUMERIC' THEN SPP.NUMERIC_PRECISION " + 
                            "                  WHEN SPP.DATA_TYPE = 'DOUBLE PRECISION' THEN 8 " + 
                            "                  WHEN SPP.DATA_TYPE = 'REAL' THEN 4 " + 
                            "                  WHEN SPP.DATA_TYPE = 'BINARY LARGE OBJECT' THEN SPP.CHARACTER_MAXIMUM_LENGTH " + 
                            "                  WHEN SPP.DATA_TYPE = 'BINARY LARGE OBJECT LOCATOR' THEN 4 " + 
                            "                  WHEN SPP.DATA_TYPE = 'CHARACTER' THEN SPP.CHARACTER_MAXIMUM_LENGTH " + 
                            "                  WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' THEN SPP.CHARACTER_MAXIMUM_LENGTH " + 
                            "                  WHEN SPP.DATA_TYPE = 'CHARACTER LARGE OBJECT' THEN SPP.CHARACTER_MAXIMUM_LENGTH " + 
                            "                  WHEN SPP.DATA_TYPE = 'CHARACTER LARGE OBJECT LOCATOR' THEN 4 " + 
                            "                  WHEN SPP.DATA_TYPE = 'GRAPHIC' THEN SPP.CHARACTER_OCTET_LENGTH " + 
                            "                  WHEN SPP.DATA_TYPE = 'GRAPHIC VARYING' THEN SPP.CHARACTER_OCTET_LENGTH " + 
                            "                  WHEN SPP.DATA_TYPE = 'DOUBLE-BYTE CHARACTER LARGE OBJECT' THEN SPP.CHARACTER_OCTET_LENGTH " + 
                            "                  WHEN SPP.DATA_TYPE = 'DOUBLE-BYTE CHARACTER LARGE OBJECT LOCATOR' THEN 4 " + 
                            "                  WHEN SPP.DATA_TYPE = 'DATE' THEN 10 " + 
                            "                  WHEN SPP.DATA_TYPE = 'TIME' THEN 8 " + 
                            "                  WHEN SPP.DATA_TYPE = 'TIMESTAMP' THEN 26 " + 
                            "                  WHEN SPP.DATA_TYPE = 'DATALINK' THEN 254 ELSE SPP.CHARACTER_OCTET_LENGTH END AS INTEGER) AS SIZE, " +
                            "       CAST (CASE WHEN SPP.DATA_TYPE = 'CHARACTER' AND SPP.CCSID = 0 THEN 'B' " +
                            "                  WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' AND SPP.CCSID = 0 THEN 'B' " +
                            "                  WHEN SPP.DATA_TYPE = 'CHARACTER' AND SPP.CCSID IS NULL THEN 'B' " +
                            "                  WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' AND SPP.CCSID IS NULL THEN 'B' " +
                            "                  ELSE ' ' END AS CHAR(1))AS CHARTYPE, " +
                            "       SPP.DATA_TYPE AS TYPENAME " +
                            "FROM   QSYS2.SYSPARMS SPP " +
                            "WHERE  SPP.SPECIFIC_SCHEMA = '{0}' AND SPP.SPECIFIC_NAME = '{1}' " +
                            "ORDER BY SPP.ORDINAL_POSITION",
                                EscapeLiteral(foundSchema), EscapeLiteral(spInfo.ProcedureName) );
                    break;
                // On MVS, nullability comes from the routine's parameter style and can be -1,
                // which the read loop treats as not nullable.
                case DRDAPlatform.MVS:
                    dummyCommand.CommandText =
                        String.Format(
                            "SELECT SPP.PARMNAME, " +
                            "       CASE WHEN SPP.SOURCETYPEID = 0 THEN SPP.DATATYPEID ELSE SPP.SOURCETYPEID END AS TYPE_ID, " +
                            "       CASE WHEN SP.PARAMETER_STYLE = 'D' THEN 1 " +
                            "            WHEN SP.PARAMETER_STYLE = 'N' THEN 1 " +
                            "            WHEN SP.PARAMETER_STYLE = 'J' THEN 1 " +
                            "            WHEN SP.PARAMETER_STYLE = 'G' THEN 0 " +
                            "            ELSE -1 END AS NULLABLE, " +
                            "       CASE WHEN SPP.ROWTYPE = 'P' THEN 'I' " +
                            "            WHEN SPP.ROWTYPE = 'O' THEN 'O' " +
                            "            WHEN SPP.ROWTYPE = 'B' THEN 'IO' " +
                            "             ELSE '' END AS DIRECTION, " +
                            "       CAST (CASE WHEN SPP.TYPENAME = 'INTEGER' THEN 10 " +
                            "                  WHEN SPP.TYPENAME = 'SMALLINT' THEN 5 " +
                            "                  WHEN SPP.TYPENAME = 'FLOAT' AND LENGTH = 4 THEN 21 " +
                            "                  WHEN SPP.TYPENAME = 'FLOAT' AND LENGTH = 8 THEN 53 " +
                            "                  WHEN SPP.TYPENAME = 'REAL' THEN 21 " +
                            "                  WHEN SPP.TYPENAME = 'DOUBLE' THEN 53 " +
                            "                  WHEN SPP.TYPENAME = 'FLOAT' AND LENGTH = 4 THEN 7 " +
                            "                  WHEN SPP.TYPENAME = 'FLOAT' AND LENGTH = 8 THEN 15 " +
                            "                  WHEN SPP.TYPENAME = 'REAL' THEN 7 " +
                            "                  WHEN SPP.TYPENAME = 'DOUBLE' THEN 15 " +
                            "                  WHEN SPP.TYPENAME = 'DATE' THEN 10 " +
                            "                  WHEN SPP.TYPENAME = 'TIME' THEN 8 " +
                            "                  WHEN SPP.TYPENAME = 'TIMESTAMP' THEN 26 ELSE SPP.LENGTH END AS SMALLINT) AS PRECISION, " +
                            "       CAST (CASE WHEN SPP.TYPENAME = 'DECIMAL' THEN SPP.SCALE " +
                            "                  WHEN SPP.TYPENAME = 'INTEGER' THEN 0 " +
                            "                  WHEN SPP.TYPENAME = 'SMALLINT' THEN 0 " +
                            "                  WHEN SPP.TYPENAME = 'TIME' THEN 0 " +
                            "                  WHEN SPP.TYPENAME = 'TIMESTAMP' THEN 6 ELSE 0 END AS SMALLINT) AS SCALE, " +
                            "       CAST (CASE WHEN SPP.TYPENAME = 'INTEGER' THEN 4 " +
                            "                  WHEN SPP.TYPENAME = 'SMALLINT' THEN 2 " +
                            "                  WHEN SPP.TYPENAME = 'CHAR' THEN SPP.LENGTH " +
                            "                  WHEN SPP.TYPENAME = 'VARCHAR' THEN SPP.LENGTH " +
                            "                  WHEN SPP.TYPENAME = 'DECIMAL' THEN SPP.LENGTH+2 " +
                            "                  WHEN SPP.TYPENAME = 'GRAPHIC' THEN SPP.LENGTH " +
                            "                  WHEN SPP.TYPENAME = 'VARG' THEN SPP.LENGTH*2 " +
                            "                  WHEN SPP.TYPENAME = 'VARGAPHIC' THEN SPP.LENGTH " +
                            "                  WHEN SPP.TYPENAME = 'LONG VARGRAPHIC' THEN SPP.LENGTH " +
                            "                  WHEN SPP.TYPENAME = 'BLOB' THEN SPP.LENGTH " +
                            "                  WHEN SPP.TYPENAME = 'CLOB' THEN SPP.LENGTH " +
                            "                  WHEN SPP.TYPENAME = 'DBCLOB' THEN SPP.LENGTH " +
                            "                  WHEN SPP.TYPENAME = 'DATE' THEN 10 " +
                            "                  WHEN SPP.TYPENAME = 'TIME' THEN 8 " +
                            "                  WHEN SPP.TYPENAME = 'TIMESTAMP' THEN 26 " +
                            "                  WHEN SPP.TYPENAME = 'ROWID' THEN SPP.LENGTH ELSE SPP.LENGTH END AS INTEGER) AS SIZE, " +
                            "       SPP.SUBTYPE AS CHARTYPE, " +
                            "       SPP.TYPENAME AS TYPENAME " +
                            "FROM   SYSIBM.SYSROUTINES SP RIGHT JOIN SYSIBM.SYSPARMS SPP ON SP.ROUTINEID = SPP.ROUTINEID " +
                            "WHERE  SP.ROUTINETYPE = 'P' AND SP.SCHEMA = '{0}' AND SP.SPECIFICNAME = '{1}' " +
                            "ORDER BY SPP.ORDINAL",
                                EscapeLiteral(foundSchema), EscapeLiteral(spInfo.ProcedureName) );
                    break;
                default:
                    dummyCommand.CommandText =
                        String.Format(
                            "SELECT SPP.PARMNAME, " +
                            "       CAST(VALUE( SPP.SOURCETYPEID, SPP.TYPEID) AS INTEGER) AS TYPE_ID, " +
                            "       CASE WHEN SPP.NULLS = 'Y' THEN 1 ELSE 0 END AS NULLABLE, " +
                            "       CASE WHEN SPP.PARM_MODE = 'INOUT' THEN 'IO' " +
                            "            WHEN SUBSTR(SPP.PARM_MODE,1,3) = 'OUT' THEN 'O' " +
                            "            WHEN SUBSTR(SPP.PARM_MODE,1,2) = 'IN' THEN 'I' ELSE '' END AS DIRECTION, " +
                            "       CAST( CASE WHEN SUBSTR(SPP.TYPENAME,1,7) = 'INTEGER' THEN 10 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,8) = 'SMALLINT' THEN 5 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,6) = 'BIGINT' THEN 19 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,5) = 'FLOAT' AND LENGTH = 4 THEN 21 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,5) = 'FLOAT' AND LENGTH = 8 THEN 53 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,4) = 'REAL' THEN 21 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,6) = 'DOUBLE' THEN 53 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,5) = 'FLOAT' AND LENGTH = 4 THEN 7 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,5) = 'FLOAT' AND LENGTH = 8 THEN 15 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,4) = 'REAL' THEN 7 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,6) = 'DOUBLE' THEN 15 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,4) = 'DATE' THEN 10 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,9) = 'TIMESTAMP' THEN 26 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,4) = 'TIME' THEN 8 ELSE SPP.LENGTH END AS SMALLINT) AS PRECISION, " +
                            "       CAST (CASE WHEN SUBSTR(SPP.TYPENAME,1,7) = 'DECIMAL' THEN SPP.SCALE " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,7) = 'INTEGER' THEN 0 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,8) = 'SMALLINT' THEN 0 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,6) = 'BIGINT' THEN 0 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,9) = 'TIMESTAMP' THEN 6 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,4) = 'TIME' THEN 0 ELSE 0 END AS SMALLINT) AS SCALE, " +
                            "       CAST (CASE WHEN SUBSTR(SPP.TYPENAME,1,7) = 'INTEGER' THEN 4 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,8) = 'SMALLINT' THEN 2 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,6) = 'BIGINT' THEN 8 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,4) = 'CHAR' THEN SPP.LENGTH " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,6) = 'VARCHAR' THEN SPP.LENGTH " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,7) = 'DECIMAL' THEN SPP.LENGTH+2 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,7) = 'GRAPHIC' THEN SPP.LENGTH*2 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,4) = 'VARG' THEN SPP.LENGTH*2 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,15) = 'LONG VARGRAPHIC' THEN SPP.LENGTH " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,4) = 'BLOB' THEN SPP.LENGTH " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,4) = 'CLOB' THEN SPP.LENGTH " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,6) = 'DBCLOB' THEN SPP.LENGTH " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,4) = 'DATE' THEN 10 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,9) = 'TIMESTAMP' THEN 26 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,4) = 'TIME' THEN 8 " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,5) = 'ROWID' THEN SPP.LENGTH " +
                            "                  ELSE SPP.LENGTH END AS INTEGER) AS SIZE, " +
                            "       CAST (CASE WHEN SUBSTR(SPP.TYPENAME,1,4) = 'CHAR' AND SPP.CODEPAGE = 0 THEN 'B' " +
                            "                  WHEN SUBSTR(SPP.TYPENAME,1,7) = 'VARCHAR' AND SPP.CODEPAGE = 0 THEN 'B' " +
                            "                  ELSE ' ' END AS CHAR(1))AS CHARTYPE, " +
                            "       SPP.TYPENAME AS TYPENAME " +
                            "FROM   SYSCAT.PROCPARMS SPP " +
                            "WHERE  SPP.PROCSCHEMA = '{0}' AND SPP.PROCNAME = '{1}' " +
                            "ORDER BY SPP.ORDINAL",
                                EscapeLiteral(foundSchema), EscapeLiteral(spInfo.ProcedureName) );
                    break;
            }

            // loop thru the parameters and create them
            DB2DataReader reader = dummyCommand.ExecuteReader();
            // Each catalog row becomes one ProcedureColumnInfo, appended in the catalog's ordinal
            // order.
            while (reader.Read())
            {
                ProcedureColumnInfo newParm = new ProcedureColumnInfo();

                // could probably optimize the use of indexers, but we need to control
                // ordering the calls to reader since the order of data isn't guaranteed
                // for derived parameters
                newParm.Name = reader.GetString(0).Trim();
                bool charTypeSBCS = false;
                // A value of B in column 7 marks single-byte character data for the type mapping.
                if (reader.GetString(7).Equals("B"))
                    charTypeSBCS = true;
                // The numeric type id is tried first, with the size as a hint. A null id, or one
                // that maps to Unknown, falls back to mapping the type name in column 8.
                if (!reader.IsDBNull(1))
                {
                    DB2DbType db2dbtype = DRDAUtil.DB2Type2DB2DbType((DB2Type)reader.GetInt32(1), charTypeSBCS, reader.GetInt32(6));
                    if (db2dbtype == DB2DbType.Unknown)
                        newParm.DbType = DRDAUtil.SQLTypeName2DB2DbType(reader.GetString(8));
                    else
                        newParm.DbType = db2dbtype;
                }
                else
                    newParm.DbType = DRDAUtil.SQLTypeName2DB2DbType(reader.GetString(8));

                if (reader.GetInt32(2) == 1)
                    newParm.IsNullable = true;
                else
                    newParm.IsNullable = false;

                string inout = reader.GetString(3).Trim();
                if (inout.Equals("O"))
                    newParm.Direction = ParameterDirection.Output;
                else if (inout.Equals("IO"))
                    newParm.Direction = ParameterDirection.InputOutput;
                else if (inout.Equals("I"))
                    newParm.Direction = ParameterDirection.Input;
                else
                    newParm.Direction = ParameterDirection.ReturnValue;

                // Precision and scale arrive as SMALLINT and are narrowed to byte.
                newParm.Precision = (byte)reader.GetInt16(4);
                newParm.Scale = (byte)reader.GetInt16(5);
                newParm.Size = reader.GetInt32(6);
                columns.Add(newParm);
            }
            reader.Close();		// close the reader
            return columns;
        }

        // Double single quotes so that a value can be placed inside an SQL string literal.
        private static string EscapeLiteral(string value)
        {
            // Example: O'Brien becomes O''Brien, and null stays null.
            return (value == null) ? null : value.Replace("'", "''");
        }

        internal void DeriveProcedureParameters()
        {
            // Deriving skips the marker-count check and builds SpInfo with false as its last
            // argument.
            PrepareStatement(true);
            // Nothing is added for text commands, since only a procedure is looked up in the
            // catalog.
            if (SpInfo != null)
            {
                // The return value goes first, as an Int32 with Value 0, followed by the catalog
                // parameters in position order. The collection is appended to, not replaced, so
                // parameters already present remain.
                DB2Parameter parameter = new DB2Parameter();
                parameter.ParameterName = "ReturnValue";
                parameter.IsNullable = false;
                parameter.DB2DbType = DB2DbType.Integer;
                parameter.DbType = DbType.Int32;
                parameter.parameterDirection = ParameterDirection.ReturnValue;
                parameter.Size = 4;
                parameter.Precision = 10;
                parameter.Scale = 0;
                parameter.Value = 0;
                parameterCollection.Add(parameter);
                List<ProcedureColumnInfo> columns = GetProcedureColumns(SpInfo);
                foreach (ProcedureColumnInfo column in columns)
                {
                    parameter = new DB2Parameter();
                    parameter.ParameterName = column.Name;
                    parameter.DB2DbType = column.DbType;
                    parameter.IsNullable = column.IsNullable;
                    parameter.Direction = column.Direction;
                    parameter.Precision = column.Precision;
                    parameter.Scale = column.Scale;
                    parameter.Size = column.Size;
                    parameterCollection.Add(parameter);
                }
            }
            // Blanking the snapshot forces the next execute to prepare again, this time counting
            // the derived parameters, less the return value, for the call.
            CloseStatementInPrep();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        /// <summary>Sets the status of a row of an array bind operation.</summary>
        internal void SetRowStatus(int row, bool succeeded)
        {
            // The status array is rebuilt when missing or of the wrong size, which resets all
            // earlier rows to Failed.
            if (arrayBindCount != 0)
            {
                if (rowStatus == null || rowStatus.Length != arrayBindCount)
                    SetupArrayRowStatus();
            }
            if (succeeded)
                rowStatus[row] = DB2RowStatus.OK;
            else
                rowStatus[row] = DB2RowStatus.Failed;
        }

        /// <summary>Replaces every parameter marker of the parser with "?".</summary>
        private void ReplaceParameterMarkers()
        {
            if (Parser == null)
                return;
            // Markers are reset first, then every marker is set to '?' by index. The names stay
            // available through GetParameterName for binding.
            Parser.ResetMarkers();
            for (int count = Parser.ParameterCount(), i = 0; i < count; i++)
            {
                Parser.SetParameterMarker(i, "?");
            }
        }

        /// <summary>
        /// Initialize a DB2Command.
        /// </summary>
        public DB2Command()
        {
            // Defaults: Text type, empty text, a 30-second timeout not counted as explicitly set,
            // and UpdateRowSource.Both.
            commandType = CommandType.Text;
            commandText = String.Empty;
            commandTimeout = 30;
            updatedRowSource = UpdateRowSource.Both;
            // Interlocked keeps ids distinct when commands are created on several threads at once.
            this.commandId = Interlocked.Increment(ref commandCounter);
            parameterCollection = new DB2ParameterCollection();
        }

        /// <summary>
        /// Initialize a DB2Command with the given CommandText.
        /// </summary>
        public DB2Command(string commandText) : this()
        {
            // Goes through the setter, so a null text becomes empty.
            CommandText = commandText;
        }

        /// <summary>
        /// Initialize a DB2Command with the given CommandText
        /// and DB2Connection object.
        /// </summary>
        public DB2Command(string commandText, DB2Connection connection) : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        /// <summary>
        /// Initialize a DB2Command with the given CommandText,
        /// DB2Connection and DB2Transaction objects.
        /// </summary>
        public DB2Command(string commandText, DB2Connection connection, DB2Transaction transaction) : this()
        {
            CommandText = commandText;
            Connection = connection;
            // Connection and transaction are not checked against each other here;
            // GuardOnCheckPendingTransaction does that at execute time.
            Transaction = transaction;
        }

        /// <summary>Returns or sets the count of rows to array process.</summary>
        public int ArrayBindCount
        {
            get
            {
                return arrayBindCount;
            }
            set
            {
                // Only a changed count rebuilds the status array; assigning the current value
                // keeps the existing statuses.
                if (arrayBindCount != value)
                {
                    arrayBindCount = value;
                    SetupArrayRowStatus();
                }
                else
                {
                    arrayBindCount = value;
                }
            }
        }

        /// <summary>
        /// Returns DB2RowStatus.[OK | Failed] for each member of an
        /// ArrayBind operation.
        /// </summary>
        /// <value>Null if ArrayBindCount == 0</value>
        public DB2RowStatus[] ArrayBindStatus
        {
            get
            {
                // Returns the array itself, so a caller's changes to it are seen by SetRowStatus
                // and later readers.
                return rowStatus;
            }
        }

        /// <summary>
        /// Returns/Sets the behavior of the statement for caching statement handles.
        /// </summary>
        public DB2StatementCacheBehavior StatementCacheBehavior
        {
            get
            {
                return statementCacheBehavior;
            }
            set
            {
                // Only Implicit, Cache and DoNotCache are accepted; any other value, such as a
                // cast integer, throws.
                DB2StatementCacheBehavior newCacheBehavior = value;
                switch (newCacheBehavior)
                {
                    case DB2StatementCacheBehavior.Implicit:
                    case DB2StatementCacheBehavior.Cache:
                    case DB2StatementCacheBehavior.DoNotCache:
                        statementCacheBehavior = value;
                        break;
                    default:
                        throw Database.Common.ExceptionFactory.CreateArgumentOutOfRangeWithMessage("CommandCache");
                }
            }
        }

        /// <summary>Returns/Sets the command text.</summary>
        public override string CommandText
        {
            get
            {
                return commandText;
            }
            set
            {
                if (value == null)
                    commandText = String.Empty;
                else
                    commandText = value;
            }

        }

        /// <summary>
        /// Returns/Sets the time to wait while executing the command before terminating the attempt and generating an error.
        /// </summary>
        public override int CommandTimeout
        {
            get
            {
                return commandTimeout;
            }
            set
            {
                // Zero is accepted and only negatives throw. A successful set also marks the
                // timeout as explicit.
                if (value < 0)
                    throw Database.Common.ExceptionFactory.CreateArgumentOutOfRange();
                commandTimeout = value;
                commandTimeoutSet = true;
            }
        }

        /// <summary>
        /// Returns/Sets the command type.
        /// </summary>
        public override CommandType CommandType
        {
            get
            {
                return commandType;
            }
            set
            {
                // Only Text, TableDirect and StoredProcedure are accepted; every other CommandType
                // throws.
                switch (value)
                {
                    case CommandType.Text:
                    case CommandType.TableDirect:
                    case CommandType.StoredProcedure:
                        this.commandType = value;
                        break;
                    default:
                        throw Database.Common.ExceptionFactory.CreateInvalidCommandType(value);
                }
            }
        }

        /// <summary>
        /// Returns/Sets the DB2Connection object for this command.
        /// </summary>
        public DB2Connection Connection
        {
            get
            {
                return db2Connection;
            }
            set
            {
                // Nothing is checked or reset here; GuardOnNoConnection checks the connection's
                // state when the command executes.
                db2Connection = value;
            }
        }

        /// <summary>
        /// Returns/Sets the design time visible.
        /// </summary>
        [Browsable(false), DesignOnly(true), DefaultValue(true), EditorBrowsable(EditorBrowsableState.Never)]
        public override bool DesignTimeVisible
        {
            get
            {
                return !designTimeVisible;
            }
            set
            {
                // The field stores the inverse of the value, and TypeDescriptor.Refresh makes
                // design-time tools re-read the property.
                designTimeVisible = !value;
                TypeDescriptor.Refresh(this);
            }
        }

        /// <summary>
        /// Returns the parameters for this command.
        /// </summary>
        public DB2ParameterCollection Parameters
        {
            get
            {
                return parameterCollection;
            }
        }

        /// <summary>Returns or sets the current rowset size.</summary>
        public int RowSetSize
        {
            get
            {
                return rowSetSize;
            }
            set
            {
                // Stored as given, with no range check.
                rowSetSize = value;
            }
        }

        /// <summary>Returns/Sets the transaction of which this command participates.</summary>
        public DB2Transaction Transaction
        {
            get
            {
                return transaction;
            }
            set
            {
                transaction = value;
            }
        }

        /// <summary>Returns/Sets how query results are applied to DataRows.</summary>
        public override UpdateRowSource UpdatedRowSource
        {
            get
            {
                return updatedRowSource;
            }
            set
            {
                switch (value)
                {
                    case UpdateRowSource.None:
                    case UpdateRowSource.OutputParameters:
                    case UpdateRowSource.FirstReturnedRecord:
                    case UpdateRowSource.Both:
                        updatedRowSource = value;
                        break;
                    default:
                        throw Database.Common.ExceptionFactory.CreateInvalidUpdateRowSource(value);
                }
            }
        }

        /// <summary>
        /// Attempts to cancel a execution in progress.
        /// </summary>
        public override void Cancel()
        {
            int tracingEntryId = 0;
            if (TraceLogger.Level > 0)
            {
                tracingEntryId = TraceLogger.TraceEnter("Command::Cancel", this);
            }
            try
            {
                // Nothing happens unless the connection exists and is Open.
                if (this.db2Connection != null && this.db2Connection.State == System.Data.ConnectionState.Open)
                {
                    DB2DataReader reader = this.OpenReader;
                    if (reader != null)
                    {
                        // First the open reader is asked to cancel through its flag. If, after one
                        // second, the flag has been cleared, the reader has handled the request
                        // and no server cancel is sent.
                        reader.UserRequestCancel = true;
                        Thread.Sleep(1000);
                        if (!reader.UserRequestCancel)
                        {
                            return;
                        }
                        // The flag is still set, so it is withdrawn and a cancel request goes to
                        // the session instead.
                        reader.UserRequestCancel = false;
                    }
                    // If the session could not send the cancel, the flag is raised again on
                    // whichever reader is open at that point.
                    if (!Session.SendCancel())
                    {
                        reader = this.OpenReader;
                        if (reader != null)
                        {
                            reader.UserRequestCancel = true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors in the cancel steps are traced and swallowed rather than thrown to the
                // caller.
                TraceLogger.TraceSwallowed(ex);
            }
            finally
            {
                if (tracingEntryId != 0)
                {
                    TraceLogger.TraceExit("Command::Cancel", this, null, tracingEntryId);
                }
            }
        }

        /// <summary>
        /// Factory method to create a DB2Parameter.
        /// </summary>
        public DB2Parameter CreateParameter()
        {
            return new DB2Parameter();
        }

        /// <summary>Executes the command and returns the number of rows affected.</summary>
        public override int ExecuteNonQuery()
        {
            int tracingEntryId = 0;
            if (TraceLogger.Level > 0)
            {
                tracingEntryId = TraceLogger.TraceEnter("Command::ExecuteNonQuery", this);
                TraceLogger.TraceCommand(this);
            }
            try
            {
                // The guards run in order: connection open, transaction consistent, no open
                // reader, text set. Each throws before the session is locked.
                GuardOnNoConnection();
                GuardOnCheckPendingTransaction();
                GuardOnOpenReader();
                GuardOnCommandSet();
                ConnectionSession handle = Session; // assign session to local handle, in case experiences an error we still know who to send the error to
                // The session monitor serialises all commands on one session and is held for the
                // whole execution, including any retry.
                Monitor.Enter(handle);
                try
                {
                    // Array binding is run row by row only when the server cannot array bind;
                    // otherwise the normal path runs once.
                    if (ArrayBindCount > 0 && !Session.drdaConnection.SupportsArrayBinding)
                    {
                        return ExecuteNonQueryArray(); // handle array bind ExecuteNonQuery here
                    }
                    // Runs without building a reader: any result set is closed and recordsAffected
                    // is set.
                    ExecuteReader(CommandBehavior.Default, false);
                }
                catch (DB2Exception de)
                {
                    // HandleException decides whether one retry is made. A second failure goes to
                    // ProcessException and is rethrown; if no retry is allowed, the first error is
                    // rethrown.
                    if (db2Connection.HandleException(de))
                    {
                        try
                        {
                            ExecuteReader(CommandBehavior.Default, false);
                        }
                        catch (DB2Exception de2)
                        {
                            db2Connection.ProcessException(de2);
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    Monitor.Exit(handle);
                }
            }
            finally
            {
                if (tracingEntryId != 0)
                {
                    TraceLogger.TraceExit("Command::ExecuteNonQuery", this, recordsAffected, tracingEntryId);
                }
            }
            // Returns the count stored by the last run of the private ExecuteReader. The array
            // path returns earlier with its own sum.
            return recordsAffected;
        }

        /// <summary>Reads result set from database.</summary>
        /// <returns>A DB2DataReader.</returns>
        public DB2DataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        private DB2DataReader ExecuteMultipleStatements()
        {
            DB2DataReader reader = null;

            if (CommandText != null)
            {
                // Tracing of the inner commands is suppressed here and resumed in the finally
                // block.
                if (TraceLogger.Level > 0)
                {
                    TraceLogger.BeginSuppress();
                }

                try
                {
                    string sqls = CommandText;
                    string[] sqlCommands = null;

                    // strip markers and braces from the string
                    sqls = sqls.
                        Replace("$DQB$", "").
                        Replace("{", "").
                        Replace("}", "");

                    // The statements in a SQL script are usually separated by a semicolon
                    sqlCommands = sqls.Split(new char[] { ';' });
                    // Example: 'INSERT ...; SELECT ...;' splits into 'INSERT ...', ' SELECT ...'
                    // and ''. The loop stops before the last piece, so text after the final
                    // semicolon is not run. The INSERT runs as a non-query, and the SELECT, second
                    // to last, returns the reader. Text with no semicolon runs nothing and yields
                    // null.
                    for (int nctr = 0; nctr < sqlCommands.Length - 1; nctr++)
                    {
                        DB2Command newCommand = new DB2Command();
                        // copy our new sql and parameters to the command
                        newCommand.CommandText = sqlCommands[nctr];
                        // Each statement copies the mode, dialect, connection and transaction and
                        // gets clones of all parameters. Its own PrepareStatement then checks only
                        // that its markers do not outnumber those parameters.
                        newCommand.ParameterMode = ParameterMode;
                        newCommand.CommandType = CommandType.Text;
                        newCommand.Connection = db2Connection;
                        newCommand.Transaction = Transaction;
                        newCommand.ParserDialect = ParserDialect;
                        for (int pctr = 0; pctr < Parameters.Count; pctr++)
                        {
                            newCommand.Parameters.Add(Parameters[pctr].CloneParameter());
                        }

                        // the last statement returns the reader
                        if (nctr == sqlCommands.Length - 2)
                        {
                            reader = newCommand.ExecuteReader();
                        }
                        else
                        {
                            newCommand.ExecuteNonQuery();
                        }
                    }
                }
                finally
                {
                    if (TraceLogger.Level > 0)
                    {
                        TraceLogger.EndSuppress();
                    }
                }
            }

            return reader;
        }

        /// <summary>
        /// Runs the command (as the older doExecuteReader) in a section of the connection: a
        /// query is prepared (its columns described) and opened, and the reader reads its rows;
        /// another statement with parameters or a procedure call is prepared and executed
        /// (EXCSQLSTT), one without runs at once (EXCSQLIMM). The rows it changed are the
        /// command's recordsAffected. With returnReader false (ExecuteNonQuery) no reader is made.
        /// </summary>
        private DB2DataReader ExecuteReader(CommandBehavior behavior, bool returnReader)
        {
            // Parses only if the text, type or behavior changed since the last prepare.
            PrepareStatement(false);
            // Parameters are bound only when the text has markers or a procedure is called;
            // otherwise the statement is sent with none.
            DB2Parameter[] parameters = (CommandTextParameterCount > 0 || SpInfo != null) ? GetBoundParameters(false) : null;
            // The text request is built once per command and reset before every use.
            if (textRequest == null)
            {
                textRequest = new DrdaTextRequest(Session, Session.Contexts.CreateDynamic(), this);
            }
            textRequest.ResetState();
            textRequest.Parameters = parameters;
            DrdaResultSet resultSet = null;
            ReplyProcessor request = textRequest;
            // There are three paths. A statement of type Code1003 is prepared and opened, which
            // yields the result set. A statement without parameters is sent at once. Anything else
            // goes through a DrdaStatement that is prepared and executed with the bound
            // parameters.
            if (Parser != null && Parser.StatementType == ParseNode.Code1003)
            {
                textRequest.PrepareStatement(NativeCommandText);
                resultSet = textRequest.OpenQuery();
            }
            else if (parameters == null)
            {
                textRequest.SendStatement(NativeCommandText);
            }
            else
            {
                // Created once and reused. It works on the text request's context and returns its
                // output values to the parameters.
                if (statement == null)
                {
                    statement = new DrdaStatement(Session, Session.drdaConnection.Reader, textRequest.Context);
                    statement.ReturnsToParameters = true;
                    statement.Command = this;
                }
                statement.ResetState();
                statement.Parameters = parameters;
                statement.PrepareStatement(NativeCommandText);
                // Outside a transaction the work is committed: a statement's with an RDBCMM
                // chained, a procedure's once it has returned no result set or failed (its
                // reader's close commits otherwise), as the older command did under auto-commit.
                bool autoCommit = Session.Transaction == null && Session.IsAutoCommit;
                try
                {
                    // Example: outside a transaction with auto-commit on, an UPDATE with
                    // parameters asks Execute to commit along with it. A procedure call passes
                    // false and commits separately below.
                    statement.Execute(autoCommit && SpInfo == null);
                }
                catch (DB2Exception) when (autoCommit && SpInfo != null)
                {
                    // Under auto-commit, a failed procedure call is committed before the error
                    // propagates; other errors pass through without a commit.
                    Session.Commit();
                    throw;
                }
                request = statement;
                // The first of the statement's result sets becomes the reader's. With none, an
                // auto-committed procedure call commits here.
                if (statement.Rows != null)
                {
                    resultSet = statement.Rows[0];
                }
                else if (autoCommit && SpInfo != null)
                {
                    Session.Commit();
                }
            }
            // Whichever request ran, the text request or the statement, reports the rows changed.
            recordsAffected = request.RowsChanged;
            if (!returnReader)
            {
                // No reader was requested, so any opened result set is closed immediately.
                if (resultSet != null)
                {
                    resultSet.CloseReader(false);
                }
                return null;
            }
            // resultSet is null for statements that return no rows, but the reader is built either
            // way.
            return new DB2DataReader(resultSet, db2Connection, this, behavior);
        }

        /// <summary>Reads result set from database.</summary>
        /// <param name="behavior">The command behavior.</param>
        /// <returns>A DB2DataReader.</returns>
        public DB2DataReader ExecuteReader(CommandBehavior behavior)
        {
            DB2DataReader reader = null;
            int tracingEntryId = 0;
            if (TraceLogger.Level > 0)
            {
                tracingEntryId = TraceLogger.TraceEnter("Command::ExecuteReader", this, "CommandBehavior." + behavior);
                TraceLogger.TraceCommand(this);
            }

            try
            {
                GuardOnNoConnection();
                GuardOnCheckPendingTransaction();
                GuardOnOpenReader();
                GuardOnCommandSet();
                ConnectionSession handle = Session; // assign session to local handle, in case experiences an error we still know who to send the error to
                Monitor.Enter(handle);
                try
                {
                    // Uses the same guard, lock and single-retry pattern as ExecuteNonQuery, but a
                    // reader is built and returned.
                    reader = ExecuteReader(behavior, true);
                }
                catch (DB2Exception de)
                {
                    if (db2Connection.HandleException(de))
                    {
                        try
                        {
                            reader = ExecuteReader(behavior, true);
                        }
                        catch (DB2Exception de2)
                        {
                            db2Connection.ProcessException(de2);
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    Monitor.Exit(handle);
                }
            }
            finally
            {
                if (tracingEntryId != 0)
                {
                    TraceLogger.TraceExit("Command::ExecuteReader", this, reader, tracingEntryId);
                    // The reader is traced on exit only when tracing is on. It is null if
                    // execution threw.
                    TraceLogger.TraceReader(reader);
                }
            }
            return reader;
        }

        /// <summary>Executes a statement that returns one row and one column.</summary>
        public override object ExecuteScalar()
        {
            object obj = null;
            int tracingEntryId = 0;
            if (TraceLogger.Level > 0)
            {
                tracingEntryId = TraceLogger.TraceEnter("Command::ExecuteScalar", this);
                TraceLogger.TraceCommand(this);
            }

            try
            {
                GuardOnNoConnection();
                GuardOnCheckPendingTransaction();
                GuardOnOpenReader();
                GuardOnCommandSet();
                DB2DataReader reader;
                ConnectionSession handle = Session; // assign session to local handle, in case experiences an error we still know who to send the error to
                Monitor.Enter(handle);
                try
                {
                    try
                    {
                        // Passes SingleRow behavior to the reader, with the same one-retry rule as
                        // the other Execute methods.
                        reader = ExecuteReader(CommandBehavior.SingleRow, true);
                    }
                    catch (DB2Exception de)
                    {
                        if (db2Connection.HandleException(de))
                        {
                            try
                            {
                                reader = ExecuteReader(CommandBehavior.SingleRow, true);
                            }
                            catch (DB2Exception de2)
                            {
                                db2Connection.ProcessException(de2);
                                throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                    try
                    {
                        // Returns the first column of the first row; with no rows the result is
                        // null.
                        if (reader.Read())
                        {
                            obj = reader[0];
                        }
                        else
                        {
                            obj = null;
                        }
                    }
                    finally
                    {
                        // The reader is closed even if Read throws, and this happens before the
                        // session lock is released.
                        reader.Close();
                    }
                }
                finally
                {
                    Monitor.Exit(handle);
                }
            }
            finally
            {
                if (tracingEntryId != 0)
                {
                    TraceLogger.TraceExit("Command::ExecuteScalar", this, obj, tracingEntryId);
                }
            }
            return obj;
        }

        /// <summary>Validates the command state and marks the command for preparation.</summary>
        /// <remarks>Connection must already be Open.</remarks>
        public override void Prepare()
        {
            int tracingEntryId = 0;
            if (TraceLogger.Level > 0)
            {
                tracingEntryId = TraceLogger.TraceEnter("Command::Prepare", this);
                TraceLogger.TraceCommand(this);
            }
            try
            {
                // The guards match those of the Execute methods, except that the command text is
                // not checked.
                GuardOnNoConnection();
                GuardOnCheckPendingTransaction();
                GuardOnOpenReader();

                // No request reaches the server here; only the flag is recorded, and parsing still
                // happens on the first execute.
                prepareModeEnabled = true;
            }
            finally
            {
                if (tracingEntryId != 0)
                {
                    TraceLogger.TraceExit("Command::Prepare", this, null, tracingEntryId);
                }
            }
        }
    }
}
