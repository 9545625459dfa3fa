/*
 * Holds one SQL statement's text and the parse tree that BaseSQLParser builds from it, and answers
 * questions about that statement. Every constructor except the batch one parses at once through
 * processSQL: it scans the text for marker characters and '{', parses with flags taken from
 * processLevel, rewrites escapes through the translator, classifies the verb into a SQL_* type and
 * collects the parameter marker nodes. Later calls read or edit that shared tree: they regenerate
 * text, count and replace select-list or create-table items through list manipulators kept in
 * fields, look for WHERE/GROUP/ORDER nodes, and map a parameter position to a column name. Values
 * given to setParameter are written into the collected marker nodes themselves. In batch mode,
 * texts are queued and each nextBatchStatement call parses the next one into the same fields,
 * replacing the tree, the type and the parameter nodes.
 */
using System;
using System.Collections;
using System.Text;
using MiviTra.Common;

namespace MiviTra.Parser
{
  /// <summary>
  /// SQL parse tree
  /// 
  /// This object contains the SQL statement and an internal representation
  /// of the SQL statement.
  /// 
  /// only instance variables that could be influenced by a call to a setter are
  /// cached
  /// </summary>
  internal sealed class BaseSQL
  {
  
    internal const String footprint="$Revision:   1.28  $";

    /// <summary>
    /// Bit flags that are ORed into processLevel. buildSQLTree passes FULL, PREDICATES and TABLES
    /// straight to the parser. ESCAPES counts only when the text contains '{'. PARAMS is never read
    /// from processLevel; it is set whenever the text contains a marker character.
    /// </summary>
    internal const int PROCESS_NONE           = 0x00;
    internal const int PROCESS_PARAMS         = 0x01;
    internal const int PROCESS_ESCAPES        = 0x02;
    internal const int PROCESS_FULL           = 0x04; // do whole parse sub-function
    internal const int PROCESS_PREDICATES     = 0x08; // do whole parse sub-function
    internal const int PROCESS_TABLES         = 0x10;

    //
    // this is the total list of statment types that can be returned
    //
    internal const int SQL_UNKNOWN = 0;
    /// <summary>
    /// Values for the type field, chosen by resultType from the lower-cased verb and returned by
    /// getType.
    /// </summary>
    internal const int SQL_DML_SELECT = 1;
    internal const int SQL_DDL_CREATE_TABLE = 2;
    internal const int SQL_DML_CALL = 3;
    internal const int SQL_DML_INSERT_TABLE = 4;
    internal const int SQL_DML_UPDATE_TABLE = 5;
    internal const int SQL_DML_DELETE_TABLE = 6;
    internal const int SQL_DDL_UNKNOWN_CREATE_STMT = 7;

    /// <summary>
    /// Text parsed by processSQL. nextBatchStatement overwrites it with each queued statement.
    /// </summary>
    private string                   originalSQL;
    private bool                     m_hasForUpdate;
    private bool                     hasReadOnly;
    /// <summary>
    /// May be null, in which case processSQL skips the escape rewrite pass and RowSetSize reports
    /// -1.
    /// </summary>
    internal CommonEscapeTranslator  escapeTranslator;
    private int                      processLevel;
    private bool                     intoIsOptional;
    private char                     quote;
    private int                      type;
    /// <summary>
    /// Root returned by BaseSQLParser.parse. It is null until a parse has run, which for a batch
    /// instance means until the first nextBatchStatement.
    /// </summary>
    private BaseSQLTreeNode          treeRoot;
    /// <summary>
    /// Filled by getCreateTableColumnSpecificationCount. Element 0 is the manipulator that the
    /// create-table get and set methods use.
    /// </summary>
    private ArrayList                createTableColumnSpecificationNodes;

    // getSelectColumnSpecification...
    private BaseSQLListPartManipulator selectListManipulator;

    /// <summary>
    /// True when the text contains '{'. processSQL needs it, together with a translator, before it
    /// runs the escape pass.
    /// </summary>
    private bool                                      hasEscape;

    // getParameterCount...
    private bool                                      mayHaveParameters;

    /// <summary>
    /// Parses SQL immediately, so any exception from the parser or the escape pass reaches the
    /// caller.
    /// </summary>
    internal BaseSQL(string SQL, int processLevel, char quote, bool intoIsOptional, CommonEscapeTranslator escapeTranslator, SQLDialect dialect)
    {

      originalSQL = SQL;
      this.processLevel = processLevel;
      this.quote = quote;
      this.intoIsOptional = intoIsOptional;

      this.escapeTranslator = escapeTranslator;
      // containsParameterMarker and the parser both read m_dialect inside processSQL, so it has to
      // be assigned before that call.
      m_dialect = dialect; // Must be set before all usages below.
      
      processSQL();

    }

    // perform a new parse with the same settings
    internal BaseSQL(string sql, BaseSQL sqlProcessingSettingsToCopy) /* throws UtilEscapeException */
    {

      // Reuses another instance's parse settings (level, translator, dialect) but parses new text.
      // The other instance is not changed.
      originalSQL = sql;
      processLevel = sqlProcessingSettingsToCopy.processLevel;
      quote = sqlProcessingSettingsToCopy.quote;
      intoIsOptional = sqlProcessingSettingsToCopy.intoIsOptional;
      escapeTranslator = sqlProcessingSettingsToCopy.escapeTranslator;
      m_dialect = sqlProcessingSettingsToCopy.m_dialect;
      
      processSQL();
    }

    // perform a new parse based on an existing BaseSQL object, but use different processing level
    internal BaseSQL(BaseSQL copy, int processingLevel) // throws UtilEscapeException
    {

      // Parses the same text again under a different processLevel. getSelectTables uses this with
      // PROCESS_TABLES | PROCESS_FULL to obtain table information that the first parse did not
      // collect.
      originalSQL = copy.originalSQL;
      processLevel = processingLevel;
      quote = copy.quote;
      intoIsOptional = copy.intoIsOptional;
      escapeTranslator = copy.escapeTranslator;
      m_dialect = copy.m_dialect;
      
      processSQL();

    }

    // This constructor is designed for batch processing
    internal BaseSQL(char quote, bool intoIsOptional, CommonEscapeTranslator escapeTranslator, SQLDialect dialect)
    {
      // Batch constructor. It stores settings only and does not parse, so treeRoot, type and
      // m_verb stay unset until nextBatchStatement parses a queued statement.
      this.quote = quote;
      this.intoIsOptional = intoIsOptional;
      this.escapeTranslator = escapeTranslator;
      m_dialect = dialect;
      
      m_isBatch = true;
    }
  
    // access methods

    internal CommonEscapeTranslator getEscapeTranslator()
    {
      return escapeTranslator;
    }

    // NOTE: this method does not affect cached values - e.g. getType() still refers
    //       to the original parse, not the result of the new translator
    internal void setEscapeTranslator(CommonEscapeTranslator escapeTranslator)
    {
      this.escapeTranslator = escapeTranslator;
    }

    ////////////

    internal void dumpTree()
    {
      // Walks the whole tree in pre-order, starting from treeRoot.
      BaseSQLTreePreOrderTraverser traverser = new BaseSQLTreePreOrderTraverser();
      traverser.traverse(treeRoot);
    }

    ////////////

    private void processSQL()
    {
      // The order matters. The tree must exist before escapes are rewritten. resultType classifies
      // from text generated out of the rewritten tree. getParameterCount reads `type` to skip
      // create statements.
      buildSQLTree();

      if (escapeTranslator != null && hasEscape == true)
      {
        BaseSQLEscapeProcessor escapeProcessor = new BaseSQLEscapeProcessor(m_dialect);
        escapeProcessor.processEscapes(treeRoot, escapeTranslator);
      }

      resultType();

      if (mayHaveParameters != false)
      {
        // The count is discarded. The call is made for its side effect of filling parameterNodes,
        // which setParameter and getParameterName index into.
        getParameterCount();
      }
    }

    //  batch statement support

    // 'format' the next batch item and present
    internal bool nextBatchStatement() // throws UtilEscapeException, UtilExSqlProcessor
    {
      bool endOfBatch = false;
      // Parses the entry at the currentBatch cursor with that entry's own processLevel and then
      // advances the cursor. Once the cursor has passed the last entry, the call changes nothing.
      if ((originalSQLs != null) && (currentBatch < originalSQLs.Count))
      {
        BaseBatchSubStatement batchSubStatement = (BaseBatchSubStatement)originalSQLs[currentBatch];
        originalSQL  = batchSubStatement.originalSQL;
        processLevel = batchSubStatement.processLevel;

        processSQL();

        currentBatch++;
      }
      return endOfBatch;
    }

    internal bool isBatch()
    {
      return m_isBatch;
    }

    internal int batchSize()
    {
      // Number of queued statements, including any already parsed by nextBatchStatement.
      return originalSQLs.Count;
    }

    internal void addToBatch(string SQL, int processLevel) // throws UtilEscapeException
    {
      // The queue is created on first use. Statements are only stored here and are parsed later,
      // one per nextBatchStatement call.
      if (originalSQLs == null)
        originalSQLs = new ArrayList();

      BaseBatchSubStatement batchSubStatement = new BaseBatchSubStatement();
      batchSubStatement.originalSQL  = SQL;
      batchSubStatement.processLevel = processLevel;

      originalSQLs.Add(batchSubStatement);
    }

    internal void clearBatch()
    {
      originalSQLs.Clear();
      // Resetting the cursor makes the next nextBatchStatement start with the first statement
      // queued after the clear.
      currentBatch = 0;
    }

    //  other methods

    internal string getOriginal()
    {
      return originalSQL;
    }

    //////////////////////

    internal string getVerb()
    {
      try
      {
        BaseSQLStringGenerator generator = new BaseSQLStringGenerator();
        // The generator is called with true. The result is compared by resultType against keywords
        // such as "select" and "create table".
        return generator.generateSQL(treeRoot, true);
      }
      catch (Exception )
      { }
      // If generation throws, the result is an empty verb, which resultType classifies as
      // SQL_UNKNOWN.
      return "";
    }

    // return: one of the SQL_* statment types 
    //
    internal int getType()
    {
      return type;
    }

    //
    // could a statement be suitably extended to attempt to retrieve auto-gen
    // keys.  that is, it should contain a single select element and no set element
    // operation.  at some point we could parse the tree and set the node 
    // for the auto-gen statement if possible.  as it is, we re-parse the string
    // at statement execution time.
    internal bool isStatementSuitableForAutoGeneratedKeys()
    {

      // Only a full parse gives the statement nodes that this method checks, so other process
      // levels answer false.
      if ((processLevel & PROCESS_FULL) == PROCESS_FULL)
      {
        BaseSQLTreeNode ptr = treeRoot;

        if (ptr.Type == BaseSQLTreeNode.SQL_START_7P0)
        {
          ptr = ptr.leftMostChild();
          int countSelectsFound = 0;
          for (; ptr != null; ptr = ptr.getRightSibling())
          {
            // Counts SQL_STMT children of the root. A second one makes the text unsuitable, and so
            // does a statement whose first child is not a SELECT node. A statement with no
            // children passes.
            if (ptr.Type == BaseSQLTreeNode.SQL_STMT_7P0)
            {
              if (++countSelectsFound > 1)
              {
                return false;
              }
              if (ptr.leftMostChild() != null
                && ptr.leftMostChild().Type != BaseSQLTreeNode.SQL_SELECT_7P0)
              {
                return false;
              }
            }
          }
          return true;
        }
      }

      return false;
    }

    // is the sql statement an escape statement
    //
    private bool isCallEscapeStatement()
    {
      // Follows the leftmost-child chain start → statement → escaped statement → escape call (or
      // escape call with set). resultType checks this first, so such a statement becomes
      // SQL_DML_CALL whatever its verb text.
      BaseSQLTreeNode ptr = treeRoot;
      if (ptr.Type == BaseSQLTreeNode.SQL_START_7P0)
      {
        ptr = ptr.leftMostChild();
        if (ptr.Type == BaseSQLTreeNode.SQL_STMT_7P0)
        {
          ptr = ptr.leftMostChild();
          if (ptr.Type == BaseSQLTreeNode.SQL_ESCAPED_STATEMENT_7P0)
          {
            ptr = ptr.leftMostChild();
            if ((ptr.Type == BaseSQLTreeNode.SQL_ESCAPE_CALL_7P0)
              || (ptr.Type == BaseSQLTreeNode.SQL_ESCAPE_CALL_SET_7P0))
            {
              return true;
            }
          }
        }
      }
      return false;
    }

    //////////////////////

    internal string getFormatted()
    {
      try
      {
        BaseSQLStringGenerator generator = new BaseSQLStringGenerator();
        // Regenerates the whole statement from the tree, so escape rewrites and other edits to the
        // tree appear in the result. Any generator exception yields "".
        string returnString = generator.generateSQL(treeRoot, false);
        return returnString;
      }
      catch (Exception)
      {
      }
      return "";
    }

    internal void getFormatted(UtilStringStream stringStream, Encoding encoding)
    {
        // Unlike the string overload, this one does not catch exceptions, so they reach the
        // caller.
        BaseSQLStringGenerator generator = new BaseSQLStringGenerator();
        generator.generateSQL(treeRoot, stringStream, encoding);
    }

    // returns null if this SQL is not a select statement.
    internal string getFormattedForSelectFakePrepare()
    {
      // Only SQL_DML_SELECT produces text here. Every other type gets null.
      if (getType() == SQL_DML_SELECT)
      {
        BaseSQLStringGenerator generator = new BaseSQLStringGenerator();
        string returnString = generator.generateSQLWhereZeroEqualOne(treeRoot);
        return returnString;
      }
      else
      {
        return null;
      }
    }

    //////////////////////
    // 

    /// <summary>
    /// replace the select list of a query with a string
    /// </summary>
    /// <param name="replacement"></param>
    /// 
    internal void replaceSelectListWithString(String replacement)
    {
      // A fresh manipulator performs the replacement, and the field is then cleared. Later
      // select-list calls therefore count again against the edited tree instead of reusing element
      // positions from before the edit.
      selectListManipulator = new BaseSQLListPartManipulator(m_dialect);
      selectListManipulator.replaceSelectList(treeRoot, replacement);
      selectListManipulator = null;
    }

    // SET related methods

    // set the root node of the table reference for an update statement
    internal void setUpdateTableNode(BaseSQLTreeNode updateTableRootNode)
    {
      // The update* nodes stored by these setters are what getUpdateTableSpecification and
      // getUpdateColumnSpecification read. Both return null while the nodes are unset.
      this.updateTableRootNode = updateTableRootNode;
    }

    // set the root node of the next parenthesised values list for an update statement
    internal void setUpdateValuesNode(BaseSQLTreeNode updateValuesRootNode)
    {
      this.updateValuesRootNode = updateValuesRootNode;
    }

    // set the root node of the next parenthesised columns list for an update statement
    internal void setUpdateNamesNode(BaseSQLTreeNode updateNamesRootNode)
    {
      this.updateNamesRootNode = updateNamesRootNode;
    }

    // set the root node of the name-value list for an update statement
    internal void setUpdateNameValuesNode(BaseSQLTreeNode updateNameValuesRootNode)
    {
      this.updateNameValuesRootNode = updateNameValuesRootNode;
    }

    // get the table name specification of an update statement
    internal string getUpdateTableSpecification()
    {
      string tableSpecification = null;

      try
      {
        if (updateTableRootNode != null)
        {
          BaseSQLStringGenerator generator = new BaseSQLStringGenerator();
          // Returns null when no table node was recorded or when generation throws.
          tableSpecification = generator.generateSQL(updateTableRootNode, false);
        }
      }
      catch (Exception)
      {
      }
      return tableSpecification;
    }

    // get the names specification of an update statement
    internal string getUpdateColumnSpecification(int valueListParameterPosition)
    {
      // valueListParameterPosition is 1-based and counts only elements that contain a parameter
      // marker. It returns the column name for the n-th parameter of an UPDATE ... SET or an
      // INSERT ... VALUES statement. It returns null for 0 or negative positions, when the
      // position cannot be found, and on any exception.
      try
      {
        if (type == SQL_DML_UPDATE_TABLE)
        // there are 2 forms of 'set' clause and if we're not conforming to
        // the name=value form, we need to return SELECT ... INTO ...
        // for now, we try to return a suitable string that can be used to
        // attempt to determine the metadata of the statement so that data
        // can be transferred correctly at execution time
        {
          // The name=value list is counted once and kept in updateNameValues and
          // updateNamesValuesCount for later calls.
          if (updateNameValuesRootNode != null && updateNameValues == null)
          {
            updateNameValues = new BaseSQLListPartManipulator(m_dialect);
            updateNamesValuesCount = updateNameValues.countElements(updateNameValuesRootNode);
          }

          // evaluate each name=value pair and ignore those that arent parameterised.
          if (valueListParameterPosition <= updateNamesValuesCount)
          {
            int valueCount = 0;
            ArrayList nameValuePairNodes = null;
            // Trace for SET a=1, b=?, c=? with position 2: pair 0 has no marker (count 0,
            // dropped), pair 1 makes count 1 (still short, dropped), pair 2 makes count 2 and is
            // kept. The loop then stops, and buildFromParts with "=" returns the text before '=',
            // which is the c name with any whitespace next to it.
            for (int i = 0; (valueCount < valueListParameterPosition) && (i < updateNamesValuesCount); i++)
            {
              nameValuePairNodes = updateNameValues.getElementNodes(i);
              if (selectColumnSpecificationContainsNode(nameValuePairNodes, BaseSQLTreeNode.SQL_PARAMETER_MARKER_7P0))
              {
                valueCount ++;
              }
              if (valueCount < valueListParameterPosition)
              {
                nameValuePairNodes = null;
              }
            }

            // Still null if the last pair examined did not reach the requested count. That happens
            // when there are fewer parameterised pairs than the position asks for.
            if (nameValuePairNodes != null)
            {
              return buildFromParts(nameValuePairNodes, "=");
            }
          }
        }
        else 
        if (type == SQL_DML_INSERT_TABLE && updateValuesRootNode != null)
        {
          // The column list and the VALUES list are each counted once, and each list's manipulator
          // is kept at element 0 of updateNames and updateValues.
          if (updateNames == null)
          {
            updateNames = new ArrayList();
            updateNamesCount = getFirstTopLevelParenExpListCount(updateNamesRootNode, updateNames);
          }
          if (updateValues == null)
          {
            updateValues = new ArrayList();
            updateValuesCount = getFirstTopLevelParenExpListCount(updateValuesRootNode, updateValues);
          }
          ArrayList valueListElementNodes = null;
          int index = 0;
          int valueCount = 0;

          if (valueListParameterPosition <= updateValuesCount)
          {
            // Walks the VALUES elements until the position-th one containing a marker is found, so
            // index ends 1-based. For (a,b,c) VALUES (1,?,?) with position 2, index ends at 3 and
            // the name at index 2 is returned: c.
            for (; valueCount < valueListParameterPosition; ) 
            {
              valueListElementNodes = getFirstTopLevelParenExpListElementNodes(updateValues, index++);
              if (valueListElementNodes == null )
              {
                return null;
              }
              if (selectColumnSpecificationContainsNode(valueListElementNodes, BaseSQLTreeNode.SQL_PARAMETER_MARKER_7P0))
              {
                  valueCount ++;
              }
            }
          }

          // index stays 0 when the position exceeds the value count, or when it is 0 or less, and
          // the method then returns null.
          if (index != 0) // some variable in the list is a parameter, we should be returning a column name
          {
            if (index > updateNamesCount) // this must never happen, if it does, programming error in this method
            {
              return index.ToString();
            }
            valueListElementNodes = getFirstTopLevelParenExpListElementNodes(updateNames, index - 1);
            return buildFromParts(valueListElementNodes, null);
          }
        }
      }
      catch (Exception)
      {
      }
      return null;
    }

    // private implementation methods

    private void buildSQLTree() // throws UtilEscapeException
    {
      BaseSQLParser parser = null;
      int parseFlags = 0;

      // Both scans are plain character searches over the raw text. A marker character or '{'
      // inside a literal still sets the flag, and the parser then decides what is really a marker
      // or an escape.
      mayHaveParameters = containsParameterMarker(originalSQL, m_dialect);

      hasEscape = containsEscape();

      if ((processLevel & PROCESS_FULL) == PROCESS_FULL)
      {
        parseFlags = parseFlags | PROCESS_FULL;
      }

      if ((processLevel & PROCESS_PREDICATES) == PROCESS_PREDICATES)
      {
        parseFlags = parseFlags | PROCESS_PREDICATES;
      }

      if ((processLevel & PROCESS_TABLES) == PROCESS_TABLES)
      {
        parseFlags = parseFlags | PROCESS_TABLES;
      }

      if (mayHaveParameters != false) // we know there are parameters - need only detect
      {                          // as many as we can - assume all escape text contains '?' that must not be treated as a param
        parseFlags = parseFlags | BaseSQL.PROCESS_PARAMS;
      }

      if (hasEscape != false)
      {
        // Escapes are parsed only when the text contains '{' and the level asks for a full parse
        // or for escapes.
        if (( (processLevel & PROCESS_FULL            ) == PROCESS_FULL           )
          || ((processLevel & PROCESS_ESCAPES) == PROCESS_ESCAPES))
        { // do an escape pass
          parseFlags = parseFlags | PROCESS_ESCAPES;
        }
      }

      parser = new BaseSQLParser(escapeTranslator, parseFlags, intoIsOptional, m_dialect);
      parser.setUp(this);
      // The parser is given '"' as its quote character and not the quote field. The table
      // information it collected is kept for getSelectTables.
      treeRoot = parser.parse(originalSQL, '"');
      tableInfo = parser.tableInfo;
    }
    
    internal int getParameterCount()
    {
      return getParameterCount(m_dialect);
    }

    internal int getParameterCount(SQLDialect dialect)
    {
      // Returns 0 without searching the tree when the text has no marker character or the
      // statement is any CREATE. In that case parameterNodes keeps whatever an earlier search left
      // in it.
      if (mayHaveParameters == false
        || type == SQL_DDL_CREATE_TABLE
        || type == SQL_DDL_UNKNOWN_CREATE_STMT
        )
      {
        return 0;
      }
      BaseSQLParameterProcessor processor = new BaseSQLParameterProcessor(dialect);
      // Every call searches the tree again and replaces parameterNodes, so indexes used later
      // refer to this latest list.
      parameterNodes = processor.getParameterNodes(treeRoot);
      return parameterNodes.Count;
    }

    public int getStatementCount()
    {
      int number = 0;
      // Counts the SQL_STMT nodes directly under the root, which is how many statements the text
      // held at top level.
      for (BaseSQLTreeNode ptr = treeRoot.leftMostChild(); ptr != null; ptr = ptr.getRightSibling())
      {
        if (ptr.Type == BaseSQLTreeNode.SQL_STMT_7P0)
        {
          number ++;
        }
      }
      return number;
    }

    internal void setParameter(int index, string value) // throws UtilExSqlProcessor
    {
      // Writes the value into the marker node itself, so getFormatted and a later uncached
      // getParameterName show it. The call does nothing before any parameter search, and an index
      // past the end throws from the ArrayList indexer.
      if ((parameterNodes != null) && (index >= 0))
        ((BaseSQLTreeNode)parameterNodes[index]).Value = value;
    }

    internal string getParameterName(int index) // throws UtilExSqlProcessor
    {
      // Once cacheParameterMarkers has run, names come from that snapshot. Values written
      // afterwards by setParameter do not change what is returned.
      if (m_cachedParameterMarkerNames == null)
        return ((BaseSQLTreeNode)parameterNodes[index]).Value;
      else
        return m_cachedParameterMarkerNames[index];
    }

    internal void cacheParameterMarkers()
    {
      // Searches the tree again, then copies each marker node's text. Calling it before any
      // setParameter keeps the marker text as written. With zero parameters, no cache is built.
      int parameterCount = getParameterCount();
      if (parameterCount > 0)
      {
        m_cachedParameterMarkerNames = new String[parameterCount];
        for (int i = 0; i < parameterCount; ++i)
        {
          m_cachedParameterMarkerNames[i] = ((BaseSQLTreeNode)parameterNodes[i]).Value;
        }
      }
    }

    internal string getStringPreceedingParameter(int index)
    {
      string returnVal = null;
      // Moves back from the marker over whitespace nodes and returns the value of the first other
      // node it meets. It returns null when there are no parameters or no such node exists.
      if (getParameterCount() > 0)
      {
        BaseSQLTreeNode paramNode = (BaseSQLTreeNode)parameterNodes[index];
        paramNode = paramNode.getPrevious();
        while (paramNode != null && paramNode.Type == BaseSQLTreeNode.SQL_WHITESPACE_7P0)
        {
          paramNode = paramNode.getPrevious();
        }
        if (paramNode != null)
        {
          returnVal = paramNode.Value;
        }
      }
      return returnVal;
    }

    internal bool resultType() // throws UtilEscapeException
    {
      bool              returnStatus;
      string              verb;

      verb = getVerb();

      // Lower-casing makes the checks below case-insensitive. m_verb is also what the Verb
      // property returns.
      m_verb = verb.ToLower();

      if (isCallEscapeStatement())
      {
        returnStatus = true;
        type = SQL_DML_CALL;
      }
      else
      if (m_verb.Equals("select") || m_verb.Equals("with") || m_verb.Equals("xquery"))
      {
        returnStatus = true;
        type = SQL_DML_SELECT;
      }
      else
      if (m_verb.Equals("insert"))
      {
        returnStatus = false;
        type = SQL_DML_INSERT_TABLE;
      }
      else
      if (m_verb.Equals("update"))
      {
        returnStatus = false;
        type = SQL_DML_UPDATE_TABLE;
      }
      else
      if (m_verb.Equals("delete"))
      {
        returnStatus = false;
        type = SQL_DML_DELETE_TABLE;
      }
      else
      if (m_verb.Equals(("create table")))
      {
        returnStatus = false;
        type = SQL_DDL_CREATE_TABLE;
      }
      else if (m_verb.StartsWith("create"))
      {
        returnStatus = false;
        type = SQL_DDL_UNKNOWN_CREATE_STMT;
      }
      else
      {
        returnStatus = false;
        type = SQL_UNKNOWN;
      }

      return returnStatus;
    }

    internal int getCreateTableColumnSpecificationCount()
    {
      // Returns -1 when the statement is not CREATE TABLE, and 0 when counting throws. Each call
      // builds a new list, and getCreateTableColumnSpecification and
      // setCreateTableColumnSpecification use that list, so one of them returns null and the other
      // does nothing until this has run.
      if (getType() != SQL_DDL_CREATE_TABLE)
      {
        return -1;
      }
      try
      {
        createTableColumnSpecificationNodes = new ArrayList();
        return getFirstTopLevelParenExpListCount(treeRoot, createTableColumnSpecificationNodes);
      }
      catch (Exception )
      {
      }

      return 0;
    }

    internal ArrayList getCreateTableColumnSpecification(int index)
    {
      try
      {
        if (createTableColumnSpecificationNodes == null)
        {
          return null;
        }
        return getFirstTopLevelParenExpListElement(createTableColumnSpecificationNodes, index);
      }
      catch (Exception )
      {
      }
      return null;
    }

    internal void setCreateTableColumnSpecification(int index, string newSpecification)
    {
      try
      {
        if (createTableColumnSpecificationNodes != null)
        {
          setFirstTopLevelParenExpListElement(createTableColumnSpecificationNodes, index, newSpecification);
        }
      }
      catch (Exception)
      {
      }
    }

    internal int getFirstTopLevelParenExpListCount(BaseSQLTreeNode root, ArrayList list)
    {
      BaseSQLParenExpListManipulator manipulator = new BaseSQLParenExpListManipulator(m_dialect);
      // The manipulator is appended to the list, and the element helpers below read only list[0].
      // A list passed here must therefore start empty, or the helpers keep using an older
      // manipulator.
      list.Add(manipulator);
      return manipulator.countElements(root);
    }

    internal int getFirstTopLevelParenExpListCount(ArrayList list)
    {
      return getFirstTopLevelParenExpListCount(treeRoot, list);
    }

    internal ArrayList getFirstTopLevelParenExpListElement(ArrayList list, int index)
    {
      BaseSQLListManipulator  manipulator = (BaseSQLListManipulator)(list[0]);
      return manipulator.getElement(index);
    }

    internal ArrayList getFirstTopLevelParenExpListElementNodes(ArrayList list, int index)
    {
      BaseSQLListManipulator  manipulator = (BaseSQLListManipulator)(list[0]);
      return manipulator.getElementNodes(index);
    }

    internal void setFirstTopLevelParenExpListElement(ArrayList list, int index, string newElement)
    {
      BaseSQLListManipulator  manipulator = (BaseSQLListManipulator)(list[0]);
      manipulator.setElement(index, newElement + " "); // mssql needs a delimiter after an 'as' in a create table list.
    }

    internal string getSelectList()
    {
      // Joins each select column's text pieces, with ", " between columns. A non-select gives a
      // count of -1, so the result is "". An exception gives null.
      StringBuilder  parts = new StringBuilder();
      try
      {
        int     count = getSelectColumnSpecificationCount();
        for (int i = 0; i < count; i++)
        {
          ArrayList columnSpecification = getSelectColumnSpecification(i);
          {
            int temp = columnSpecification.Count;
            for (int j = 0; j < temp; j++)
            {
              parts.Append((string)columnSpecification[j]);
            }
            if (i < count - 1)
            {
              parts.Append(", ");
            }
          }
        }
      }
      catch (Exception )
      {
        return null;
      }
      return parts.ToString();
    }

    internal int getSelectColumnSpecificationCount()
    {
      // Returns -1 for anything but a select. Each call replaces selectListManipulator, so element
      // indexes refer to the tree as it was at the most recent count.
      if (getType() != SQL_DML_SELECT)
      {
        return -1;
      }
      selectListManipulator = new BaseSQLListPartManipulator(m_dialect);
      return selectListManipulator.countElements(treeRoot);
    }

    internal ArrayList getSelectColumnSpecification(int index)
    {
      // Counts first when no manipulator is kept, and returns null for non-select statements.
      if (selectListManipulator == null && getSelectColumnSpecificationCount() == -1)
      {
        return null;
      }
      return selectListManipulator.getElement(index);
    }

    internal void setSelectColumnSpecification(int index, string newSpecification)
    {
      // If this is not a select, nothing is changed. The appended space has the same purpose as in
      // the create-table setter.
      if (selectListManipulator == null && getSelectColumnSpecificationCount() == -1)
      {
        return;
      }
      selectListManipulator.setElement(index, newSpecification + " "); // mssql needs a delimiter after an 'as'  in a create table list.
    }

    internal bool selectColumnSpecificationContainsValue(ArrayList columnSpecification, string value)
    {
      // Compares each string piece whole and case-insensitively, so "distinct" matches a
      // "DISTINCT" piece but "x" does not match "xy".
      int temp = columnSpecification.Count;
      for (int i = 0; i < temp; i++)
      {
        if (string.Compare(value, (string)columnSpecification[i], true) == 0)
        {
          return true;
        }
      }
      return false;
    }

    internal bool selectColumnSpecificationContainsNode(ArrayList columnSpecification, int nodeType)
    {
      // Unlike the method above, this list holds tree nodes, and they are matched by node type.
      int temp = columnSpecification.Count;
      for (int i = 0; i < temp; i++)
      {
        if (nodeType == ((BaseSQLTreeNode)columnSpecification[i]).Type)
        {
          return true;
        }
      }
      return false;
    }

    internal string buildFromParts(ArrayList parts, string delimitor)
    {
      StringBuilder  temp = new StringBuilder();
      int count = parts.Count;
      BaseSQLTreeNode node = null;
      // Joins node values in order and skips null values. It stops before the first node whose
      // value equals the delimiter exactly, or takes every node when the delimiter is null.
      for (int i = 0; i < count; i++)
      {
        node = (BaseSQLTreeNode)parts[i];
        if (node.Value != null)
        {
          if (delimitor != null && delimitor.Equals(((BaseSQLTreeNode)parts[i]).Value))
          {
            break;
          }
          temp.Append(((BaseSQLTreeNode)parts[i]).Value);
        }
      }
      return temp.ToString();
    }

    internal string getSingleTableFromSpecification()
    {
      string returnString = null;
      if (getType() == SQL_DML_SELECT)
      {
        BaseSQLFromSpecificationGenerator generator = new BaseSQLFromSpecificationGenerator();
        generator.generate(treeRoot);
        // Joins the name parts of the FROM clause when it holds one table, and returns null for
        // non-selects, when no parts were produced, or when any part begins with ','.
        int stringCount = generator.getSpecificationObjectCount();
        if (stringCount > 0)
        {
          returnString = "";
          bool correlation = true;
          int firstIndex = 1;
          // For parts "s", ".", "t", "x": "s" (even), "." (odd but begins with '.') and "t" (even)
          // are joined, and "x" (odd, no leading '.' or ':') stops further appending. The result
          // is "s.t". A first part beginning with '.' or ':' moves the test to even positions.
          for (int i = 0; i < stringCount; i++)
          {
            string name = generator.getSpecificationObject(i);
            char name0 = name[0];
            if (i % 2 == 0)
            {
              if (name0 == '.' || name0 == ':') // an odd situation for db2 i think
              {
                firstIndex = 0;
              }
            }
            if (i % 2 == firstIndex && (name0 != '.' && name0 != ':'))
            {
              correlation = false;
            }
            // Even after appending has stopped, a later part beginning with ',' still turns the
            // result into null.
            if (name0 == ',')
            {
              returnString = null;
              break;
            }
            else if (correlation == true)
            {
              returnString = returnString + name;
            }
          }
        }
      }
      return returnString;
    }

    internal bool lookForSelectNodeType(int nodeType)
    {
      bool returnVal = false;
      if (getType() == SQL_DML_SELECT)
      {
        BaseSQLTreeNodeSearch searcher = new BaseSQLTreeNodeSearch();
        try
        {
          // Searches the whole tree for a node of the given type. The answer is false for
          // non-selects and on any exception.
          if (searcher.search(treeRoot, nodeType) != null)
          {
            returnVal = true;
          }
        }
        catch (Exception)
        {
          // do nothing
        }
      }
      return returnVal;
    }

    internal bool hasForReadOnly()
    {
      return hasReadOnly;
    }

    internal void hasForReadOnly(bool hasReadOnly)
    {
      this.hasReadOnly = hasReadOnly;
    }

    internal bool hasForUpdate()
    {
      return m_hasForUpdate;
    }

    internal void hasForUpdate(bool hasForUpdate)
    {
      this.m_hasForUpdate = hasForUpdate;
    }

    /**
      * NOTE: hasWhereClause() checks the syntax tree - not the SQL itself.  So for non-parsed statement types
      * (e.g. call escapes) where no syntax tree has been built - the whereClausePresent flag will always be false.
      */
    internal bool hasGroupBy()
    {
      return lookForSelectNodeType(BaseSQLTreeNode.SQL_GROUP_EXP_7P0);
    }

    internal bool hasWhereClause()
    {
      bool returnVal = false;
      // Select, update and delete statements use the tree and need a WHERE node with at least one
      // child. Create-table and call statements are always false. SQL_DDL_UNKNOWN_CREATE_STMT
      // matches no case and is also false.
      switch (getType())
      {
        case SQL_DML_SELECT:
        case SQL_DML_UPDATE_TABLE:
        case SQL_DML_DELETE_TABLE:
          BaseSQLTreeNodeSearch searcher = new BaseSQLTreeNodeSearch();
          try
          {
            BaseSQLTreeNode nodeFound = searcher.search(treeRoot, BaseSQLTreeNode.SQL_WHERE_EXP_7P0);
            if (nodeFound != null && nodeFound.LeftMostChild != null)
            {
              returnVal = true;
            }
          }
          catch (Exception)
          {
            // do nothing
          }
          break;
        case SQL_DDL_CREATE_TABLE:
        case SQL_DML_CALL:
          returnVal = false;
          break;
        case SQL_UNKNOWN:
        case SQL_DML_INSERT_TABLE:
          // Unknown and insert statements fall back to a case-insensitive substring search of the
          // raw text, which also matches "where" inside names or literals.
          returnVal = originalSQL.ToLower().IndexOf("where") != -1;
          break;
      }
      return returnVal;
    }

    internal bool hasHaving()
    {
      return lookForSelectNodeType(BaseSQLTreeNode.SQL_HAVING_EXP_7P0);
    }

    internal bool hasSetOperation()
    {
      return lookForSelectNodeType(BaseSQLTreeNode.SQL_SET_OP_7P0);
    }

    internal bool hasOrderBy()
    {
      return lookForSelectNodeType(BaseSQLTreeNode.SQL_ORDER_EXP_7P0);
    }

    /// <summary> Check to see if the select-list has an aggregate function</summary>
    internal bool hasAggregateOrParameterInSelectList(string[] functions)
    {
      int     i, j;

      // True when any select column has a piece equal to one of the function names or to "?",
      // compared case-insensitively. A non-select yields a count of -1 and so false.
      if (functions == null)
        return (false);

      int  cSSCount = getSelectColumnSpecificationCount();
      ArrayList columnSpecification;

      for (i = 0; i < cSSCount; i++)
      {
        columnSpecification = getSelectColumnSpecification(i);
        for (j = 0; j < functions.Length; j++)
        {
          // The "?" test sits inside the function loop, so an empty functions array returns false
          // even when a column is a bare "?".
          if (selectColumnSpecificationContainsValue(columnSpecification, functions[j]) || selectColumnSpecificationContainsValue(columnSpecification, "?"))
            return (true);
        }
      }
      return (false);
    }

    internal bool hasSelectDistinct()
    {
      // DISTINCT opens the select list, so only the first column's pieces are checked.
      int cSSCount = getSelectColumnSpecificationCount();
      if (cSSCount > 0)
      { 
        ArrayList columnSpecification = getSelectColumnSpecification(0);
        if (selectColumnSpecificationContainsValue(columnSpecification, "DISTINCT"))
        {
          return true;
        }
      }

      return false;
    }

    //////

    internal static bool containsParameterMarker(string sql, SQLDialect dialect)
    {
      char[] lookFor;
      // The characters searched depend on the dialect: ':' for Oracle, '@' for SQL Server, Sybase
      // and DB2, and any of '?', '@', ':' for the rest. Any match anywhere, even inside a literal,
      // returns true.
      if (DialectUsesColonParameterMarkers(dialect))
      {
        char[] temp = {':'};
        lookFor = temp;
      }
      else if (DialectUsesAtParameterMarkers(dialect))
      {
        char[] temp = {'@'};
        lookFor = temp;
      }
      else
      {
        char[] temp = {'?', '@', ':'};
        lookFor = temp;
      }

      if (sql.IndexOfAny(lookFor) == -1)
      {
        return false;
      }

      return true; // maybe has escapes
    }

    internal static bool DialectUsesAtParameterMarkers(SQLDialect dialect)
    {
      if (dialect == SQLDialect.SQLServer 
        || dialect == SQLDialect.Sybase
        || dialect == SQLDialect.DB2)
      {
        return true;
      }
      return false;
    }
    internal static bool DialectUsesColonParameterMarkers(SQLDialect dialect)
    {
      if (dialect == SQLDialect.Oracle)
      {
        return true;
      }
      return false;
    }

    private bool containsEscape()
    {
      // Any '{' anywhere in the text counts, including one inside a literal.
      if (originalSQL.IndexOf('{') == -1)
      {
        return false;
      }

      return true;
    }

    //////////////////////
    // get the list of params for all sub-select queries in the query, to be used for the 
    // fake prepare 'describe select' queries.  

    internal ArrayList getPredicateParamColumnDefinitions()
    {
      BaseSQLPredicateParamProcessor processor;
      processor = new BaseSQLPredicateParamProcessor(m_dialect);
      // The processor builds these from the current tree, so escape rewrites already applied are
      // reflected.
      return processor.getDescribeSelectStatements(treeRoot);
    }

    //////////////////////

    internal ArrayList getSelectTables()
    {
      try
      {
        if (getType() == SQL_DML_SELECT)
        {
          // When the parse did not collect table information, the same text is parsed again with
          // table processing, and its result is kept so later calls skip that extra parse.
          if (tableInfo == null)
          {
            // crazily expensive solution - reparse to get the tables.
            BaseSQL   tempSQL = new BaseSQL(this, BaseSQL.PROCESS_TABLES | BaseSQL.PROCESS_FULL);

            tableInfo = tempSQL.tableInfo;
          }

          if (tableInfo != null && tableInfo.Count > 0)
          {
            // convert to arraylist of BaseSQLTableReference
            // create string buffer and iterate over the pairs
            // adding them to the buffer, then add the buffer to the arraylist
            // each element of the source arraylist is an object array of 2 elements

            ArrayList returnedTables = new ArrayList();

            for (int i = 0, j = tableInfo.Count; i < j; i++) // for each table
            {
              BaseSQLTableReference     currentTable = new BaseSQLTableReference();
              // Each entry is a two-element object array. Element 0 is a node whose children are
              // the name parts, added in order. Element 1 is the correlation-name node, or null.
              BaseSQLTreeNode           tableNameNode = (BaseSQLTreeNode)((object[])tableInfo[i])[0];

              tableNameNode = tableNameNode.LeftMostChild;
              for (; tableNameNode != null; tableNameNode = tableNameNode.RightSibling)
              {
                currentTable.addPart(tableNameNode.Value);
              }
              tableNameNode = (BaseSQLTreeNode)(((object[])tableInfo[i])[1]);
              if (tableNameNode != null)
              {
                currentTable.setCorrelation(tableNameNode.Value);
              }
              returnedTables.Add(currentTable);
            }
            return returnedTables;
          }
          // Null for a select with no recorded tables, for a non-select, and on any exception.
          return null;
        }
      }
      catch (Exception )
      {
      }
      return null;
    }

    internal BaseSQLColumnSpecification[] getSelectColumns()
    {
      try
      {
        if (getType() == SQL_DML_SELECT)
        {
          // Each column becomes a BaseSQLColumnSpecification holding its text pieces. Null results
          // when the statement is not a select, has no columns, or throws.
          int numColumns = getSelectColumnSpecificationCount();
          if (numColumns > 0)
          {
            BaseSQLColumnSpecification[] columns = new BaseSQLColumnSpecification[numColumns];
            for (int i = 0; i < numColumns; i++)
            {
              columns[i] = new BaseSQLColumnSpecification(getSelectColumnSpecification(i), m_dialect);
            }
            return columns;
          }
        }
      }
      catch (Exception )
      {
      }
      return null;
    }

    //////////////////////

    internal int RowSetSize
    {
      get
      {
        // Without a translator, -1 is returned.
        int returnVal = -1; // UNSPECIFIED
        if (escapeTranslator != null)
        {
          returnVal = escapeTranslator.RowSetSize;
        }        
        return returnVal;
      }
    }

    internal string Verb
    {
      get
      {
        // The lower-cased verb set by resultType, and null before any parse.
        return m_verb;
      }
    }

    //////////////////////
    // instance variables .............................

    private BaseSQLTreeNode                          updateTableRootNode;
    /// <summary>
    /// These nodes are set through the setUpdate* methods and read by getUpdateColumnSpecification.
    /// </summary>
    private BaseSQLTreeNode                          updateNamesRootNode;
    private BaseSQLTreeNode                          updateValuesRootNode;
    private BaseSQLTreeNode                          updateNameValuesRootNode;

    /// <summary>
    /// Caches built by getUpdateColumnSpecification on first use. Element 0 of each list is a
    /// manipulator, and the counts are the element counts it reported.
    /// </summary>
    private ArrayList                                updateNames;
    private int                                   updateNamesCount;
    private ArrayList                                updateValues;
    private int                                   updateValuesCount;
    private BaseSQLListPartManipulator                updateNameValues;
    private int                                   updateNamesValuesCount;

    /// <summary>
    /// Index of the next queued statement for nextBatchStatement. clearBatch sets it back to 0.
    /// </summary>
    private int currentBatch;

    /// <summary>
    /// Queue of BaseBatchSubStatement entries added by addToBatch. It is null until the first add.
    /// </summary>
    private ArrayList originalSQLs;
    private bool         m_isBatch;
    /// <summary>
    /// Marker nodes from the latest getParameterCount search, in the order the processor returned
    /// them.
    /// </summary>
    private ArrayList parameterNodes;
    private string m_verb;
    
    /// <summary>
    /// Pairs a queued statement's text with the process level it is parsed under.
    /// </summary>
    private class BaseBatchSubStatement
    {
      internal string originalSQL;
      internal int processLevel;
    }

    private ArrayList tableInfo; // each entry is a structure containing 2 arrays 
                                // - first array corresponds to the table, second array may be unused or a correlation name

    private SQLDialect m_dialect;
    
    // optimized parameter name access
    private string[] m_cachedParameterMarkerNames =  null;
  };
}
