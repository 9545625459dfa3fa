#region Using directives

using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using MiviTra.Common;
using MiviTra.Parser;

using NGOraCommand       = JalroNia.Oracle.OracleCommand;
using NGOraConnection    = JalroNia.Oracle.OracleConnection;
using NGOraError         = JalroNia.Oracle.OracleError;
using NGOraException     = JalroNia.Oracle.OracleException;
using NGOraErrorCollection = JalroNia.Oracle.OracleErrorCollection;
using NGOraParameter     = JalroNia.Oracle.OracleParameter;
using NGOraParameterCollection = JalroNia.Oracle.OracleParameterCollection;

using NGOraSession       = JalroNia.Oracle.OracleSession;

#endregion Using directives

namespace JalroNia.Oracle
{
  //
  // This class implements a method of batching up the execution of multiple commands to minimize network
  // round trips. The approach taken is to build a PL/SQL batch comprising all the commands to be executed,
  // and all the parameters required to execute them, and then to execute the entire batch via a single
  // native execute.
  //
  // When constructing the batch, the native statements and and present in the
  // various commands are processed to collect parameters, and to ensure they are uniquely named for the purposes
  // of the batch.
  //
  // Batch conversion:
  //
  // We start by collecting the commands and parameters that compromise the batch, and pre-process all the commands.
  // Pre-processing the command involves checking for call prefix that indicates that command is really a stored
  // procedure, and also for embedded escapes of the type {procedure <procname>).
  //
  // If the command is found to be a stored procedure, the procedure name and arguments are parsed, and the command
  // converted to a native procedure call statement with generic parameters. At this stage the output argument types
  // may be unknown, and are all treated as input - conversion to OUT parameters only occurs later when building the batch.
  //
  // If the statement is an embedded procedure the arguments are also parsed and command converted to a native
  // procedure call statemtern. If the embedded procedure is a function the out argument is renamed to be the function
  // result; the statement is also converted to the form result := procedure(args), in order to allow the implementation
  // of batch descriptions with embedded function calls.
  //
  // In all cases the native instruction is passed off to the parser to be translated into an OracleSQL object, and then
  // into a native statement. This enables all the magic of escape conversion and dialect translation to occur, and
  // also means that the determination of the type of the instruction is done by the parser, and not submitted to
  // crude search based analysis. Passing the instruction through the parser at this stage also causes the discovery
  // of the parameters in the instruction, and allows the check that the appropriate number of ODBC parameters are passed.
  //
  // Constructing the batch.
  //
  // Once all the statements and parameters are collected, the actual native batch statement can be assembled. The header
  // for the batch declares the record and array types for returning the result set.
  //
  //  DECLARE TYPE STR_ARRAY is table of varchar2(512) index by binary_integer;                             - error message array
  //  DECLARE TYPE INT_ARRAY is table of number index by binary_integer;                                    - row counts
  //
  //  declare
  //    ERR_CODES  INT_ARRAY;
  //    ERR_MSGS   STR_ARRAY;
  //    ROW_CNTS    INT_ARRAY;
  //    ERR_CNT    number:=0;
  //    BATCH_CNT  number:=0;
  //  begin
  //
  // For each command in the batch, the header is followed by
  //
  //    BEGIN
  //      batch_cnt:=batch_cnt+1;
  //
  // and the trailer is follows by:
  //
  //      ROW_CNTS(batch_cnt):=SQL%ROWCOUNT;
  //
  //    EXCEPTION
  //      WHEN OTHERS THEN
  //        err_cnt:=err_cnt+1;
  //        ERR_CODES(err_cnt):=SQLCODE;
  //        ERR_MSGS(err_cnt):=SQLERRM;
  //        ROW_CNTS(batch_cnt):=-1;
  //    END;
  //
  // Finally the result rows are assigned to the output arguments and the statement is completed.
  //
  //   :ROW_CNTS:=ROW_CNTS;
  //   :ERR_CODES:=ERR_CODES;
  //   :ERR_MSGS:=ERR_MSGS;
  // end;
  //
  // As each batch is generated, all the parameters in each statement are checked to ensure they are given
  // unique names, output parameters are translated into positional output parameters, and all parameters
  // are added to the collection of parameters to be bound when the batch is submitted and the collection
  // of parameters is altered accordingly.
  //
  // Creating the parameter collection requires copying the command parameters and modifying the parameter
  // name to add the command index into the name.
  //
  internal sealed class OracleBatchCommand : IDisposable
  {
    /// <summary>
    /// Text is kept verbatim for identification; code never reads it.
    /// </summary>
    internal const string footprint = "$Revision:   1.7  $";

    //
    // This string contains the initial section of the batch that must be generated as a prefix to
    // the set of commands to be actually executed.
    private const string c_enterSection =
    "DECLARE\n" +
    "\tTYPE STR_ARRAY IS TABLE OF VARCHAR2(512) INDEX BY BINARY_INTEGER;\n" +
    "\tTYPE INT_ARRAY IS TABLE OF NUMBER INDEX BY BINARY_INTEGER;\n" +
    "\tERR_CODES INT_ARRAY;\n" +
    "\tERR_MSGS STR_ARRAY;\n" +
    "\tROW_CNTS INT_ARRAY;\n" +
    "\tERR_CNT NUMBER:=0;\n" +
    "\tBATCH_CNT NUMBER:=0;\n" +
    "BEGIN\n";

    //
    // This string contains the prefix for each command section that maintains the return of information
    // about the execution of the command.
    //
    private const string c_commandPrefix =
    "\tBEGIN\n" +
    "\t\tBATCH_CNT:=BATCH_CNT+1;\n";

    //
    // This string contains the suffix for each command section that maintains the return of information
    // about the execution of the command.
    //
    private const string c_commandSuffix =
    "\t\tROW_CNTS(BATCH_CNT):= SQL%ROWCOUNT;\n" +
    "\tEXCEPTION\n" +
    "\t\tWHEN OTHERS THEN\n" +
    "\t\t\tERR_CNT:=ERR_CNT+1;\n" +
    "\t\t\tERR_CODES(ERR_CNT):=SQLCODE;\n" +
    "\t\t\tERR_MSGS(ERR_CNT):=SQLERRM;\n" +
    "\t\t\tROW_CNTS(BATCH_CNT):= -1;\n" +
    "\tEND;";

    //
    // This string contains the suffix that must be generated as a trailer to
    // the set of commands to be actually executed.
    //
    private const string c_leaveSection =
      "\t:ROW_CNTS:=ROW_CNTS;\n" +
      "\t:ERR_CODES:=ERR_CODES;\n" +
      "\t:ERR_MSGS:=ERR_MSGS;\n" +
      "END;";

    //
    // These constants define the well known names that are used for the return of error and
    // row count information for a batch.
    //
    private const string c_rowCountsName = "ROW_CNTS";
    private const string c_errorCodesName = "ERR_CODES";
    private const string c_errorMessagesName = "ERR_MSGS";

    //
    // This structure the command to be added to the batch.
    //

    private sealed class CommandInfo {
      internal readonly NGOraParameter[] Parameters;
      private readonly object m_parserObject;
      internal OracleError Error;
      internal readonly bool IsProcedure;
      internal readonly bool BindByName;

      internal CommandInfo(NGOraCommand command, object parserObject) {
        NGOraParameter[] parameters = new NGOraParameter[command.Parameters.Count];
        for (int i = 0; i < parameters.Length; i++) {
          NGOraParameter param = (NGOraParameter)command.Parameters[i];
          parameters[i] = (NGOraParameter)((ICloneable)param).Clone();
        }
        Parameters = parameters;
        m_parserObject = parserObject;
        // m_parserObject holds either a procedure builder or a BaseSQL, so exactly one of Parser
        // or ProcedureBuilder is non-null.
        IsProcedure = (parserObject is OracleProcedureBuilder);
        BindByName = command.BindByNameInternal;
      }

      internal BaseSQL Parser {
        get {
          return m_parserObject as BaseSQL;
        }
      }

      internal OracleProcedureBuilder ProcedureBuilder {
        get {
          return m_parserObject as OracleProcedureBuilder;
        }
      }

      /// <summary>
      /// Throws, rather than returning -1, when the SQL names a marker that the command has no
      /// parameter for.
      /// </summary>
      internal int GetNamedParameterIndex(string parameterName) {
        int index =
          NGOraParameterCollection.IndexOfInternal(Parameters, parameterName);
        if (index == -1)
          throw CEM.CreateNamedParameterMarkerMismatch(parameterName);
        return index;
      }
    }

    // The connection used to execute the batch.
    private NGOraConnection m_connection;
    // The parameters required to execute the batch.
    private NGOraParameterCollection m_parameters;
    // The commands in the batch.
    private List<CommandInfo> m_commandInfoList;
    // The command timeout for the batch.
    private int m_commandTimeout;

    //
    // A table that mapping from a CommmandText string describing a procedure in our
    // extended syntax format to an instance of ProcedureBuilder. This enables
    // us to cache our preparsed procedures using the command text as the key,
    // and avoid rebuilding the arity-1 instance of the class ProcedureBuilder that
    // encapsulates the command text for each batch command.
    //
    // This is necessary in order to ensure that a homogenous batch containing multiple
    // calls to the same procedure does not look heterogenous.
    //
    private Hashtable m_parseTrees;

    // The generated text of the batch to be executed.
    private string m_commandText;

    // True when the batch is submitted as a single array bound statement.
    private bool m_usingArrayBinding;
    // True when the array bound execution did not complete.
    private bool m_arrayBindFailed;

    //
    // The following status holds data captured during batch execution:
    //

    private int m_recordsAffected; // Holds the status of the batch upon completion.
    private int[] m_rowCounts; // Post execution rows counts for each command in the batch.
    private int[] m_errorCodes; // Any error codes.
    private string[] m_errorMessages; // Any error messages.

#region Constructor

    /// <summary>
    /// A null command leaves the connection unset, and any later AddCommand or Execute would then
    /// fail.
    /// </summary>
    internal OracleBatchCommand(NGOraCommand command) {
      m_commandInfoList = new List<CommandInfo>();
      m_parameters = new NGOraParameterCollection();
      m_parseTrees = new Hashtable();
      if (command != null) {
        m_connection = command.Connection;
        m_commandTimeout = command.CommandTimeout;
      }
    }

#endregion Constructor

    internal OracleConnection Connection {
      get {
        return m_connection;
      }
    }

    internal int BatchCount {
      get {
        return m_commandInfoList.Count;
      }
    }

#region Public Methods

    //
    // Adds a command to the batch. The command text, which is already in native syntax, is passed throught the parser
    // to allow escape conversion and detection of parameter count and parameter markers - there is no real need
    // to add parameter markers just add parameters for the command. The pareser will substitute parameter markers.
    //
    internal int AddCommand(OracleCommand command) {
      BaseSQL sqlObject = null;
      object parserObject = null;

      // Procedure detection is cached per text, so a second command with the same text but a
      // different CommandType reuses the first result.
      if (!m_parseTrees.Contains(command.CommandText)) {
        //
        // We do not have a preparsed object for this command,
        // we need to build this up either directly or via the
        // procedure builder if this looks something like a procedure
        //
        bool callSyntax = false;

        // Stored-procedure text already written in brace escape form is left for the parser to
        // handle.
        if ((command.CommandType == System.Data.CommandType.StoredProcedure) &&
           (CommonUtility.GetFirstNonWhiteSpaceChar(command.CommandText) != '{'))
          callSyntax = true;

        if (callSyntax) {
          // Stored procedure call syntax, generate modified statement calling the stored procedure
          parserObject = GetProcedureBuilder(command.CommandText, command.Parameters, command.BindByNameInternal);
        } else {
          //
          // Parse the command to see what dialect it is, the parser may have escape
          // conversion enabled.
          //
          OracleEscapeTranslator translator = new OracleEscapeTranslator();
          translator.Command = command;
          sqlObject = new BaseSQL(command.CommandText, BaseSQL.PROCESS_PARAMS | BaseSQL.PROCESS_ESCAPES, '"', false, translator, command.ParserDialect);
          if (sqlObject.getType() == BaseSQL.SQL_DML_CALL) {
            //
            // Looks like an embedded procedure call, check whether it is a function
            // and if so create a suitable procedure builder.
            //
            parserObject = GetProcedureBuilder(sqlObject.getFormatted(), command.Parameters, command.BindByNameInternal);
          }
          else {
            //
            // Must be SELECT/INSERT/UPDATE/DELETE
            //
            parserObject = sqlObject;
          }
        }
        // Cache the parse tree for future commands. (The hash table is case sensitive).
        m_parseTrees.Add(command.CommandText, parserObject);
      }
      else {
        // Get a cached parse tree for this command text.
        parserObject = m_parseTrees[command.CommandText];
      }

      int currentCommand = m_commandInfoList.Count;
      m_commandInfoList.Add(new CommandInfo(command, parserObject));

      return currentCommand;
    }

    //
    // Execute the batch.
    //
    internal int Execute() {

      m_usingArrayBinding = CanArrayBind();
      if (m_usingArrayBinding) {
        BuildArrayBind();
      }
      else {
        BuildBatch();
      }

      if (CommonTrace.EnableTrace > 0)
        CommonTrace.WriteBatchCommand(m_commandText, m_parameters);

      if (m_usingArrayBinding) {
        m_recordsAffected = ExecuteArrayBind();
      }
      else {
        m_recordsAffected = ExecuteBatch();
      }

      return m_recordsAffected;
    }

    //
    // Return the rows affected by command numbe rcommandIdentifier indicating
    // success or failure - returns true if the identifier is valid, false if out
    // of range.
    //
    internal bool GetRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error) {
      bool result = false;
      error = null;
      recordsAffected = -1;
      if (m_usingArrayBinding) {
        // After a failure, only the command at the failing row has an error. The others return
        // false with -1.
        if (m_arrayBindFailed) {
          CommandInfo info = m_commandInfoList[commandIdentifier];
          if (info.Error != null) {
            NGOraErrorCollection errors = new NGOraErrorCollection();
            errors.Add(info.Error);
            error = new NGOraException(errors);
            result = true;
          }
        }
        else {
          result = true;
          //
          // Don't propogate an exception for an array bind function failure
          // since we don't really know which command failed
          //
          if (m_recordsAffected == 0)
            recordsAffected = 0;
          else
            recordsAffected = 1;
        }
      }
      else {
        // A row count of -1 marks a command whose block raised an error.
        if ((m_rowCounts != null) && (commandIdentifier < m_rowCounts.Length)) {
          recordsAffected = m_rowCounts[commandIdentifier];
          result = true;
          if (recordsAffected == -1) {
            CommandInfo info = m_commandInfoList[commandIdentifier];
            if (info.Error != null) {
              NGOraErrorCollection errors = new NGOraErrorCollection();
              errors.Add(info.Error);
              error = new NGOraException(errors);
            }
          }
        }
      }
      return result;
    }

    //
    // Get the parameter in the batch at position [commandIndex, parameterIndex]
    //
    internal System.Data.Common.DbParameter GetParameter(int commandIndex, int parameterIndex) {
      CommandInfo info = m_commandInfoList[commandIndex];
      return info.Parameters[parameterIndex];
    }
    #endregion Public Methods

#region Protected methods

    /// <summary>
    /// Resets the object for reuse while keeping the connection and timeout. m_usingArrayBinding is
    /// left as is because Execute sets it again.
    /// </summary>
    internal void Clear() {
      if(m_parameters != null) {
        m_parameters.Clear();
      }

      if(m_commandInfoList != null) {
        m_commandInfoList.Clear();
      }

      if (m_parseTrees != null) {
        m_parseTrees.Clear();
      }

      m_commandText = null;

      m_rowCounts = null;
      m_errorCodes = null;
      m_errorMessages = null;

      m_recordsAffected = 0;
      m_arrayBindFailed = false;
    }

    /// <summary>
    /// After Dispose every list is null, so any further call throws NullReferenceException.
    /// </summary>
    public void Dispose() {
      m_connection = null;
      m_parameters = null;
      m_commandInfoList = null;
      m_parseTrees = null;
      m_commandText = null;
      m_rowCounts = null;
      m_errorCodes = null;
      m_errorMessages = null;
    }
#endregion Protected methods

#region Private Methods

    //
    // Extract the Procedure builder from a command, if possible.
    //
    private OracleProcedureBuilder GetProcedureBuilder(string commandText, NGOraParameterCollection parameters, bool bindByName)
    {
      OracleProcedureBuilder builder = null;

      // Create a cursor to check this, use the session cursor.
      NGOraSession session = m_connection.Session;
      OracleCursor cursor = session.GetCursor();
      try {
        OracleProcedureParser parser = new OracleProcedureParser(commandText, cursor);
        builder = new OracleProcedureBuilder(parser, parameters, bindByName);
      }
      finally {
        session.ReleaseCursor(cursor);
      }
      return builder;
    }

    //
    // Build the batch by constructing a string containing PL/SQL statements.
    //
    private void BuildBatch() {
      OracleParameter param;
      int i;

      //
      // Create an array of parameters, one entry for each parameter in each
      // command, with the existing parameters cloned, and the parameter names
      // folded into unique names.
      //

      for (i = 0; i < m_commandInfoList.Count; i++) {
        CommandInfo info = m_commandInfoList[i];
        //
        // If the binding by name is not set, process parameters in sequential order,
        // if binding by name is set, look for specific parameters in NAME order, but
        // only for SQL DML commands.  No parameters are added for CALL commands because
        // the CALL is replaced with command text in the native PL/SQL syntax, and all
        // arguments are passed inside the string (for BIND BY NAME purposes only).
        //
        if (info.BindByName && !info.IsProcedure) {
          int paramCount = info.Parser.getParameterCount();
          for (int j = 0; j < paramCount; j++) {
            string paramName = info.Parser.getParameterName(j);
            int index = info.GetNamedParameterIndex(paramName);
            m_parameters.Add(info.Parameters[index]);
          }
        }
        else {
          // A call's return value is bound first, as its call text (:Vn := NAME(...)) begins with it
          NGOraParameter returnValue = info.IsProcedure ? Array.Find(info.Parameters, p => p.Direction == System.Data.ParameterDirection.ReturnValue) : null;
          if (returnValue != null)
            m_parameters.Add(returnValue);
          foreach (NGOraParameter p in info.Parameters)
            if (p != returnValue)
              m_parameters.Add(p);
        }
      }

      StringBuilder batchText = new StringBuilder();
      batchText.Append(c_enterSection);

      int currentIndex = 0;

      for (int comm = 0; comm < m_commandInfoList.Count; comm++) {
        CommandInfo info = m_commandInfoList[comm];
        batchText.Append(c_commandPrefix);

        // The procedure builder advances currentIndex itself, which keeps numbering continuous
        // across commands.
        if (info.IsProcedure) {
          info.ProcedureBuilder.GenerateNativeProcedureCall(batchText, ref currentIndex);
          batchText.Append("\n");
        }
        else {
          int paramCount = info.Parameters.Length;
          for (int i1 = 0; i1 < paramCount; i1++) {
            param = info.Parameters[i1];
            //
            // Rename the parameter and update the SQL to reference it.
            //
            string newName;
            // Names are global across the batch. For example, with 2 parameters in command 0 and 3
            // in command 1, command 1 uses :V2 through :V4.
            string parameterNo = (currentIndex + i1).ToString(CultureInfo.InvariantCulture);
            // XML values are bound as text and wrapped in XMLTYPE so the SQL still sees an XML
            // value.
            if (param.OracleDbType == OracleDbType.XmlType) {
              newName = "XMLTYPE(:V" + parameterNo + ")";
            }
            else {
              newName = ":V" + parameterNo;
            }
            info.Parser.setParameter(i1, newName);
          }
          currentIndex += paramCount;
          batchText.Append("\t\t\t");
          batchText.Append(info.Parser.getFormatted());
          batchText.Append(";\n");
        }
        batchText.Append(c_commandSuffix);
      }

      batchText.Append(c_leaveSection);

      //
      // We have our parameters added to our command already, and completed
      // our command text generation as well.  Save off the text, then
      // add the additional parameters required to fetch our counts and errors.
      //
      m_commandText = batchText.ToString();

      // Sizes equal the command count because at most one row count and one error are recorded per
      // command.
      param = m_parameters.Add(c_rowCountsName, OracleDbType.Int32);
      param.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
      param.Direction = System.Data.ParameterDirection.Output;
      param.Size = m_commandInfoList.Count;

      param = m_parameters.Add(c_errorCodesName, OracleDbType.Int32);
      param.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
      param.Direction = System.Data.ParameterDirection.Output;
      param.Size = m_commandInfoList.Count;

      param = m_parameters.Add(c_errorMessagesName, OracleDbType.VarChar);
      param.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
      param.Direction = System.Data.ParameterDirection.Output;
      param.Size = m_commandInfoList.Count;
    }

    //
    // Execute the batch instance. The identifier indicates which command to execute.
    //
    private int ExecuteBatch() {
      //
      // Create our internal cursor for doing whatever.
      //
      NGOraSession session = m_connection.Session;
      OracleCursor cursor = session.GetCursor();
      OracleInternalParameterCollection ipc = null;

      try {
        //
        // Create the internal parameter collection for submission of
        // our batch.  We create it from our OracleParameterCollection,
        // and then ask it to return it's values back to us upon
        // execution.
        //
        ipc = m_parameters.createInternalParameterCollection(
          session,
          OCIParameterCollectionType.Internal,
          BaseSQL.SQL_DML_CALL,
          0,
          m_commandTimeout
          );

        //
        // Execute the batch and then read our record counts, error codes,
        // error messages
        //
        cursor.Execute(m_commandText, ipc, null, System.Data.CommandBehavior.Default, false, 0);
        ipc.copyBackOutputParams(session, m_parameters);

        m_rowCounts = (int[])m_parameters[c_rowCountsName].Value;
        m_errorCodes = (int[])m_parameters[c_errorCodesName].Value;
        m_errorMessages = (string[])m_parameters[c_errorMessagesName].Value;
      }
      finally {
        if (ipc != null && ipc.ContainsLobBindings) {
          ipc.freeTemporaryLOBs(session, m_commandTimeout);
        }
        session.ReleaseCursor(cursor);
      }

      //
      // Check for errors and handle them.
      //
      if (m_errorCodes.Length > 0) {
        int j = 0;
        OracleErrorCollection errors = new OracleErrorCollection();
        for (int i = 0; i < m_errorCodes.Length; i++) {
          //
          // Count the error, but skip indexes with valid results as
          // the error condition is not set for those indexes.
          //
          for (; j < m_rowCounts.Length; j++) {
            if (m_rowCounts[j] == -1)
              break;
          }

          //
          // Build the error in our data structures and include it in our
          // exception we generate.
          //
          int code = m_errorCodes[i];
          NGOraError err = new NGOraError();
          err.SetNumber(code);
          err.SetMessage((i < m_errorMessages.Length) ? m_errorMessages[i] : String.Empty);
          err.SetSQLState(NGOraError.MapErrorNumberToSQLState(code));
          if ((j < m_commandInfoList.Count) && (j < m_rowCounts.Length))
            m_commandInfoList[j].Error = err;
          errors.Add(err);
          j++;
        }
        throw OEM.Native(errors);
      }

      //
      // Count and return the records affected
      //
      int recordsAffected = 0;
      for (int j = 0; j < m_rowCounts.Length; j++) {
        int tally = m_rowCounts[j];
        if (tally != -1) { //check for errors
          recordsAffected = recordsAffected + tally;
        }
      }
      return recordsAffected;
    }

    //
    // Returns true if the Batch commands can be submitted using
    // arraybinding
    //
    private bool CanArrayBind() {
      //
      // For a batch in arraybind form to result in a valid
      // batch, we need to:
      //  1) Have at most one distinct command added to the batch
      //  2) Have mode settings compatible with it
      //  3) All parameters For the command must be input parameters.
      //  4) For BatchOnlyInserts, make sure the SQL is an INSERT
      //
      if (m_parseTrees.Count != 1)
        return false;

      OracleBatchUpdateBehavior behavior = m_connection.Session.Options.BatchUpdateBehavior;

      if (behavior == OracleBatchUpdateBehavior.NoOptimizations)
        return false;

      CommandInfo commandInfo = m_commandInfoList[0];

      // In this mode only plain INSERT statements qualify; procedure calls have no BaseSQL and are
      // rejected.
      if (behavior == OracleBatchUpdateBehavior.ArrayBindOnlyInserts) {
        BaseSQL baseSQL = commandInfo.Parser;
        if ((baseSQL == null) || (baseSQL.getType() != BaseSQL.SQL_DML_INSERT_TABLE))
          return false;
      }

      //
      // We only support all input parameters being passed, so make
      // sure that all the parameters this command has are only inputs
      //
      int count = commandInfo.Parameters.Length;
      for(int i = 0; i < count; i++)
      {
        OracleParameter param = commandInfo.Parameters[i];
        if (param.Direction != System.Data.ParameterDirection.Input)
          return false;
      }
      return true;
    }

    //
    // Build up a batch that will allow us to arraybind the parameters
    // we've added via AddCommand().
    //
    private void BuildArrayBind() {
      //
      // Because we require all our commands to be the same SQL, just
      // take the first command.
      //
      CommandInfo commandInfo = m_commandInfoList[0];

      //
      // When arraybinding for a batch, we need to verify that
      // we don't have named parameters, and must remove those
      // marker characters, since arraybinding via dynamic SQL
      // assigns match via the bind position versus strict name
      // checking.
      //

      //
      // Create our new parameter collection to be used with the array bind.
      //
      bool binding = commandInfo.BindByName && !commandInfo.IsProcedure;
      if (binding) {
        int paramCount = commandInfo.Parser.getParameterCount();
        for (int j = 0; j < paramCount; j++) {
          string paramName = commandInfo.Parser.getParameterName(j);
          int index = commandInfo.GetNamedParameterIndex(paramName);
          OracleParameter baseParam = commandInfo.Parameters[index];
          OracleParameter param = new OracleParameter(baseParam.ParameterName, baseParam.OracleDbType);
          // Each bound parameter holds one slot per queued command, so execution row i carries
          // command i's values.
          param.AllocateArrayBindArrays(m_commandInfoList.Count);
          m_parameters.Add(param);
        }
      }
      else {
        int paramCount = commandInfo.Parameters.Length;
        for (int j = 0; j < paramCount; j++) {
          OracleParameter baseParam = commandInfo.Parameters[j];
          OracleParameter param = new OracleParameter(baseParam.ParameterName, baseParam.OracleDbType);
          param.AllocateArrayBindArrays(m_commandInfoList.Count);
          m_parameters.Add(param);
        }
      }

      //
      // Now build the command text from the first command we have.
      //
      if (commandInfo.IsProcedure) {
        // The call's arguments are written with the batch's bind names (from :V0), which follow
        // the command's parameters as the array-bound ones above do.
        StringBuilder call = new StringBuilder();
        int firstIndex = 0;
        commandInfo.ProcedureBuilder.GenerateNativeProcedureCall(call, ref firstIndex);
        m_commandText = call.ToString();
      }
      else {
        int paramCount = commandInfo.Parameters.Length;
        for (int j = 0; j < paramCount; j++) {
          OracleParameter param = commandInfo.Parameters[j];
          string newName;
          if (param.OracleDbType == OracleDbType.XmlType) {
            newName = "XMLTYPE(:V" + j.ToString(CultureInfo.InvariantCulture) + ")";
          }
          else {
            newName = ":V" + j.ToString(CultureInfo.InvariantCulture);
          }
          commandInfo.Parser.setParameter(j, newName);
        }
        m_commandText = commandInfo.Parser.getFormatted();
      }

      //
      // Now set the values into the parameter array.  m_parameters is
      // our destination, all of our added commands are the source.
      // The presumption is all commands are the same (SQL statement+parameters),
      // and that the only differences lie in the values bound to each parameter.
      // While we could check this, the current implementation doesn't,
      // and will simply return command values from the same parameter
      // position for each commands' parameter[0].
      //
      for (int i = 0; i < m_commandInfoList.Count; i++) {
        commandInfo = m_commandInfoList[i];

        //
        // Copy this command's parameter values into our command's
        // parameter values.
        //
        int paramCount = m_parameters.Count;
        for (int j = 0; j < paramCount; j++) {
          OracleParameter lhsParam = m_parameters[j];
          OracleParameter rhsParam;

          //
          // If binding by name, find the proper parameter,
          // if bind by position(the default), simply use the
          // current bind position.
          //
          if (binding)
            rhsParam = commandInfo.Parameters[OracleParameterCollection.IndexOfInternal(commandInfo.Parameters, lhsParam.ParameterName)];
          else
            rhsParam = commandInfo.Parameters[j];

          // Values are read from each command's own cloned parameters, so the commands must share
          // the parameter layout of the first command.
          var coercedValue = rhsParam.GetCoercedValueInternal(-1);
          lhsParam.StoreValue(coercedValue, i);
        }
      }
    }

    private int ExecuteArrayBind() {
      NGOraSession session = m_connection.Session;
      OracleCursor cursor = session.GetCursor();
      OracleInternalParameterCollection ipc = null;
      int rowsAffected = 0;
      // Set before executing so that any exception, including one not from the server, leaves the
      // batch marked as failed.
      m_arrayBindFailed = true;
      try {
        ipc = m_parameters.createInternalParameterCollection(
          session,
          OCIParameterCollectionType.Internal,
          m_commandInfoList[0].IsProcedure ? BaseSQL.SQL_DML_CALL : m_commandInfoList[0].Parser.getType(),
          m_commandInfoList.Count,
          m_commandTimeout
          );

        try {
          rowsAffected = cursor.Execute(m_commandText, ipc, null, System.Data.CommandBehavior.Default, false, 0);
          m_arrayBindFailed = false;
        }
        catch (OracleException e) {
          // Only the failing row gets an Error. Rows past the command count are ignored.
          if (e.Row < m_commandInfoList.Count) {
            m_commandInfoList[e.Row].Error = e.Errors[0];
          }
          throw;
        }
      }
      finally {
        if (ipc != null && ipc.ContainsLobBindings) {
          ipc.freeTemporaryLOBs(session, m_commandTimeout);
        }
        session.ReleaseCursor(cursor);
      }

      return rowsAffected;
    }

#endregion Private Methods
  }
}
