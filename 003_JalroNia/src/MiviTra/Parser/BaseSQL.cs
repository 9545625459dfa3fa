/*
 * Parses one SQL statement, or a queue of batched statements, into a BaseSQLTreeNode tree and
 * answers questions about it: statement kind, parameter markers, select list, FROM table, WHERE
 * and UPDATE/INSERT column targets. Every constructor except the batch one parses at once through
 * processSQL, which builds the tree, rewrites '{' escapes through the CommonEscapeTranslator,
 * classifies the verb and counts parameter markers, in that order. The other methods read or edit
 * that shared tree through visitor-style helper classes. Several results are cached in fields,
 * such as the parameter nodes, the list manipulators, the table info and the update lists.
 * nextBatchStatement clears most of these caches before it reparses the next queued statement.
 */
using System;
using MiviTra.Common;

namespace MiviTra.Parser
{
    using System.Collections;

    /// <summary>
    /// Holds the parse tree of its current statement. Mutators such as setParameter,
    /// setSelectColumnSpecification and replaceSelectListWithString edit that tree in place, so
    /// later getFormatted calls reflect the edits.
    /// </summary>
    internal sealed class BaseSQL
    {
        internal const string footprint = "$Revision:   1.20  $";

        /// <summary>Do not process the SQL.</summary>
        internal const int PROCESS_NONE = 0x0000;

        /// <summary>Process the SQL for parameter markers.</summary>
        internal const int PROCESS_PARAMS = 0x0001;

        /// <summary>Process the SQL for escapes.</summary>
        internal const int PROCESS_ESCAPES = 0x0002;

        /// <summary>Process the SQL for parameter markers and escapes.</summary>
        internal const int PROCESS_FULL = 0x0004;

        /// <summary>Process the SQL for a search (LIKE) condition containing a parameter marker
        /// as the search string.</summary>
        internal const int PROCESS_PREDICATES = 0x0008;

        /// <summary>Process the SQL for extracting table references.</summary>
        internal const int PROCESS_TABLES = 0x0010;

        /// <summary>An unknown SQL verb.</summary>
        internal const int SQL_UNKNOWN = 0;

        /// <summary>The SELECT statement.</summary>
        internal const int SQL_DML_SELECT = 1;

        /// <summary>The SQL Data Definition statement CREATE TABLE.</summary>
        internal const int SQL_DDL_CREATE_TABLE = 2;

        /// <summary>The CALL escape statement.</summary>
        internal const int SQL_DML_CALL = 3;
        /// <summary>
        /// Statement kinds assigned by resultType from the lower-cased verb text. Only CALL and
        /// SELECT are reported there as having a known result type.
        /// </summary>
        internal const int SQL_DML_INSERT_TABLE = 4;
        internal const int SQL_DML_UPDATE_TABLE = 5;
        internal const int SQL_DML_DELETE_TABLE = 6;

        /// <summary>
        /// The text that is currently parsed. In batch mode nextBatchStatement overwrites it with
        /// each queued sub-statement in turn.
        /// </summary>
        private string originalSQL;

        /// <summary>
        /// These two flags are only changed through the hasForUpdate(bool) and hasForReadOnly(bool)
        /// setters. Nothing in this class derives them from the SQL text.
        /// </summary>
        private bool m_hasForUpdate = false;
        private bool hasReadOnly = false;
        internal CommonEscapeTranslator escapeTranslator;
        /// <summary>
        /// A bit mask of PROCESS_* flags, always tested with '&amp;', so several flags can be
        /// combined, for example PROCESS_FULL | PROCESS_TABLES.
        /// </summary>
        private int    processLevel;
        /// <summary>
        /// Kept so that instances built from this one through the copy constructors receive the
        /// same setting.
        /// </summary>
        private char   quote;
        private int type;
        /// <summary>
        /// The root of the tree built by buildSQLTree. It stays null on a batch instance until
        /// nextBatchStatement has run.
        /// </summary>
        private BaseSQLTreeNode treeRoot;
        /// <summary>
        /// Its element 0 is the manipulator created by getCreateTableColumnSpecificationCount. The
        /// get and set column methods return null or do nothing until that count has been taken.
        /// </summary>
        private ArrayList createTableColumnSpecificationNodes;
        /// <summary>
        /// Created by getSelectColumnSpecificationCount and reused by the get and set select column
        /// methods. Setting it to null forces the next access to count the elements again.
        /// </summary>
        private BaseSQLListPartManipulator selectListManipulator;
        private bool hasEscape = false;
        private bool hasParameter = false;
        private bool m_isBatch = false;
        /// <summary>
        /// The queue of BaseBatchSubStatement entries filled by addToBatch and read by
        /// nextBatchStatement.
        /// </summary>
        private ArrayList originalSQLs;
        /// <summary>
        /// The zero-based index of the next queued sub-statement to load.
        /// </summary>
        private int currentBatch;
        /// <summary>
        /// Subtree roots for UPDATE/INSERT analysis. They arrive through the setUpdate*Node setters
        /// and are read by getUpdateTableSpecification and getUpdateColumnSpecification.
        /// </summary>
        private BaseSQLTreeNode updateTableRootNode;
        private BaseSQLTreeNode updateNamesRootNode;
        private BaseSQLTreeNode updateValuesRootNode;
        private BaseSQLTreeNode updateNameValuesRootNode;
        /// <summary>
        /// Lazy caches for getUpdateColumnSpecification. A null list means the matching count has
        /// not been computed for the current statement.
        /// </summary>
        private ArrayList updateNames;
        private int updateNamesCount;
        private ArrayList updateValues;
        private int updateValuesCount;
        private BaseSQLListPartManipulator updateNameValues;
        private int updateNamesValuesCount;
        /// <summary>
        /// The parameter marker nodes in the order returned by BaseSQLParameterProcessor.
        /// setParameter and getStringPreceedingParameter index into this list.
        /// </summary>
        private ArrayList parameterNodes;
        private string m_verb;
        /// <summary>
        /// -1 means not computed yet. getParameterCount replaces it with the real count and
        /// nextBatchStatement resets it.
        /// </summary>
        private int parameterCount = -1;
        /// <summary>
        /// Each entry is an object[]: [0] is a node whose children hold the table name parts, and
        /// [1] is the correlation name node or null, as read by getSelectTables.
        /// </summary>
        private ArrayList tableInfo;

        /// <summary>
        /// Parses and classifies the SQL immediately, so every getter is ready once construction
        /// returns.
        /// </summary>
        internal BaseSQL(System.String SQL,
            int processLevel,
            char quote,
            CommonEscapeTranslator escapeTranslator)
        {
            this.originalSQL = SQL;
            this.processLevel = processLevel;
            this.quote = quote;
            this.escapeTranslator = escapeTranslator;

            processSQL();
        }

        /// <summary>
        /// Parses a new text with the process level, quote and translator of an existing instance.
        /// </summary>
        internal BaseSQL(System.String sql, BaseSQL sqlProcessingSettingsToCopy)
        {
            this.originalSQL = sql;
            this.processLevel = sqlProcessingSettingsToCopy.processLevel;
            this.quote = sqlProcessingSettingsToCopy.quote;
            this.escapeTranslator = sqlProcessingSettingsToCopy.escapeTranslator;

            processSQL();
        }

        /// <summary>
        /// Reparses the same text at a different process level. getSelectTables uses this to obtain
        /// table info that the first parse did not collect.
        /// </summary>
        internal BaseSQL(BaseSQL copy, int processingLevel)
        {
            this.originalSQL = copy.originalSQL;
            this.processLevel = processingLevel;
            this.quote = copy.quote;
            this.escapeTranslator = copy.escapeTranslator;

            processSQL();
        }

        /// <summary>
        /// The batch constructor performs no parse. The caller must use addToBatch and then
        /// nextBatchStatement before any method that reads treeRoot.
        /// </summary>
        internal BaseSQL(char quote,
            CommonEscapeTranslator escapeTranslator)
        {
            this.quote = quote;
            this.escapeTranslator = escapeTranslator;
            this.m_isBatch = true;
        }

        internal CommonEscapeTranslator getEscapeTranslator() 
        {
            return this.escapeTranslator;
        }

        internal void setEscapeTranslator(CommonEscapeTranslator escapeTranslator) 
        {
            this.escapeTranslator = escapeTranslator;
        }

        internal void dumpTree()
        {
            // A pre-order walk from the root with no visitor set on the traverser.
            BaseSQLTreePreOrderTraverser pot = new BaseSQLTreePreOrderTraverser();

            pot.traverse(this.treeRoot);
        }

        /// <summary>
        /// The main driver for the processing/escape translation process.
        /// </summary>
        private void processSQL()
        {
            // The order matters. Escape translation needs the tree, getVerb inside resultType
            // generates text from the tree after escapes are rewritten, and the parameter nodes
            // are collected last so that they come from the final tree.
            this.buildSQLTree();

            // Escapes are translated only when a translator exists and the raw text contains '{'.
            // Otherwise the escape nodes stay in the tree untranslated.
            if (escapeTranslator != null) 
            {
                if (this.hasEscape)
                {
                    BaseSQLEscapeProcessor ep = new BaseSQLEscapeProcessor();
                    ep.processEscapes(this.treeRoot, this.escapeTranslator);
                }
            }

            resultType ();

            if (this.hasParameter)
            {
                // Counts eagerly so that parameterNodes and parameterCount are filled before
                // setParameter or getStringPreceedingParameter are called.
                getParameterCount();
            }
        }

        internal bool nextBatchStatement()
        {
            bool returnValue = false;

            if (this.originalSQLs != null)
            {
                if (this.currentBatch < this.originalSQLs.Count)
                {
                    BaseBatchSubStatement batchStatement = (BaseBatchSubStatement) this.originalSQLs[this.currentBatch];

                    // Loads the next sub-statement together with its own process level. The
                    // per-statement caches below are cleared so that lazy getters recompute them
                    // for the new tree.
                    this.originalSQL = batchStatement.originalSQL;
                    this.processLevel = batchStatement.processLevel;
                    this.parameterCount = -1;
                    this.parameterNodes = null;
                    this.updateTableRootNode = null;
                    this.updateNamesRootNode = null;
                    this.updateValuesRootNode = null;
                    this.updateNameValuesRootNode = null;
                    this.updateNames = null;
                    this.updateValues = null;
                    this.updateNameValues = null;
                    this.processSQL();
                    // The cursor advances only after the sub-statement has been parsed, so the
                    // next call loads the following entry. Once the queue is exhausted a call
                    // changes nothing.
                    this.currentBatch++;
                }
            }

            return returnValue;
        }

        internal bool isBatch()
        {
            return m_isBatch;
        }

        /// <summary>
        /// The batched sub-statements are stored in this class instead of
        /// insisting that the caller create multiple instances of this 'SQL' class.
        /// </summary>
        /// <returns></returns>
        internal int batchSize()
        {
            return this.originalSQLs.Count;
        }

        internal void addToBatch(System.String SQL, int processLevel)
        {
            // The queue is created on the first add. Each entry keeps its own process level, so
            // statements in one batch can be parsed differently.
            if (this.originalSQLs == null)
            {
                this.originalSQLs = new System.Collections.ArrayList();
            }

            BaseBatchSubStatement bss = new BaseBatchSubStatement();

            bss.originalSQL = SQL;
            bss.processLevel = processLevel;

            this.originalSQLs.Add(bss);
        }

        internal void clearBatch()
        {
            this.originalSQLs.Clear();
            // Empties the queue and rewinds the cursor so that a new batch starts at entry 0.
            this.currentBatch = 0;
        }

        /// <summary>
        /// Returns the original SQL with no escapes or marker tokens removed.
        /// </summary>
        /// <returns></returns>
        internal string getOriginal()
        {
            return this.originalSQL;
        }

        /// <summary>
        /// Rebuilds only the first (token) portion of the SQL statement.
        /// </summary>
        /// <returns></returns>
        internal string getVerb()
        {
            // Passing true to generateSQL rebuilds only the leading token part of the statement.
            // Any exception yields "", which resultType then classifies as SQL_UNKNOWN.
            try 
            {
                BaseSQLStringGenerator stringGenerator = new BaseSQLStringGenerator();
                return stringGenerator.generateSQL(this.treeRoot, true);
            }
            catch (System.Exception)
            {
            }

            return "";
        }

        internal int getType()
        {
            return this.type;
        }

        internal bool isStatementSuitableForAutoGeneratedKeys()
        {
            // Requires the PROCESS_FULL bit and a root of node type 1001. Among the root's
            // children, a second node of type 1002 gives false, and so does a 1002 node whose
            // first child exists but is not type 1004. Example: a single 1002 child whose first
            // child is 1004 gives true, and a root with no 1002 child also gives true.
            if ((this.processLevel & PROCESS_FULL) != 0)
            {
                BaseSQLTreeNode parent = this.treeRoot;

                if (parent.Type == 1001)
                {
                    BaseSQLTreeNode child = parent.leftMostChild();
                    int statementCounter = 0;

                    for (; child != null; child = child.getRightSibling())
                    {
                        if (child.Type == 1002)
                        {
                            if (++statementCounter > 1)
                            {
                                return false;
                            }

                            if (child.leftMostChild() != null && child.leftMostChild().Type != 1004)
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

        /// <summary>"ODBC99 self documentation"</summary>
        private bool isCallEscapeStatement()
        {
            // Follows only the leftmost chain: type 1001, then 1002, then 1006, then 8210 or 8209.
            // Any other shape returns false.
            BaseSQLTreeNode parent = this.treeRoot;

            if (parent.Type == 1001)
            {
                parent = parent.leftMostChild();
                if (parent.Type == 1002)
                {
                    parent = parent.leftMostChild();
                    if (parent.Type == 1006)
                    {
                        parent = parent.leftMostChild();
                        if (parent.Type == 8210 || parent.Type == 8209)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>Rebuilds the application's original SQL statement with
        /// driver-specific escapees removed or translated and parameter
        /// markers removed if requested by constructor.</summary>
        /// <returns></returns>
        internal string getFormatted()
        {
            try 
            {
                // Passing false rebuilds the whole statement from the current tree, including
                // translated escapes and values set by setParameter. Any exception yields an empty
                // string instead.
                BaseSQLStringGenerator stringGenerator = new BaseSQLStringGenerator();
                string newSQL = stringGenerator.generateSQL (this.treeRoot, false);

                return newSQL;
            }
            catch (System.Exception) 
            {
            }

            return "";
        }

        internal void getFormatted(
            UtilStringStream stringStream,
            System.Text.Encoding encoding)
        {
            // Writes the whole statement into the stream in the given encoding. Unlike the string
            // overload, exceptions are not caught here.
            BaseSQLStringGenerator stringGenerator = new BaseSQLStringGenerator();
            stringGenerator.generateSQL (this.treeRoot, stringStream, encoding);
        }

        internal string getFormattedForSelectFakePrepare()
        {
            // Only SELECT statements get the text built by generateSQLWhereZeroEqualOne. Every
            // other kind returns null.
            if (getType() == SQL_DML_SELECT)
            {
                BaseSQLStringGenerator stringGenerator = new BaseSQLStringGenerator();
                string newSQL = stringGenerator.generateSQLWhereZeroEqualOne(this.treeRoot);

                return newSQL;
            }

            return null;
        }

        /// <summary>
        /// Replaces the select list of the statement with the given string.
        /// </summary>
        internal void replaceSelectListWithString(string replacement)
        {
            // The manipulator is discarded after the replacement, so the next select-list call
            // counts the elements of the edited tree again.
            this.selectListManipulator = new BaseSQLListPartManipulator();

            this.selectListManipulator.replaceSelectList(treeRoot, replacement);

            this.selectListManipulator = null;
        }

        internal void setUpdateTableNode(BaseSQLTreeNode updateTableRootNode)
        {
            this.updateTableRootNode = updateTableRootNode;
        }

        internal void setUpdateValuesNode(BaseSQLTreeNode updateValuesRootNode)
        {
            this.updateValuesRootNode = updateValuesRootNode;
        }

        internal void setUpdateNamesNode(BaseSQLTreeNode updateNamesRootNode)
        {
            this.updateNamesRootNode = updateNamesRootNode;
        }

        internal void setUpdateNameValuesNode(BaseSQLTreeNode updateNameValuesRootNode)
        {
            this.updateNameValuesRootNode = updateNameValuesRootNode;
        }

        internal string getUpdateTableSpecification()
        {
            // Returns null when no table node was recorded or when text generation throws.
            string result = null;

            try 
            {
                if (this.updateTableRootNode != null)
                {
                    BaseSQLStringGenerator stringGenerator = new BaseSQLStringGenerator();
                    result = stringGenerator.generateSQL (this.updateTableRootNode, false);
                }
            }
            catch (Exception) 
            {
            }

            return result;
        }

        /// <summary>
        /// valueListParameterPosition is a 1-based count of list elements that contain a node of
        /// type 1018, not an element index. Positions of 0 or below, and positions beyond the
        /// counted elements, return null.
        /// </summary>
        internal string getUpdateColumnSpecification(int valueListParameterPosition)
        {
            try
            {
                if (this.type == SQL_DML_UPDATE_TABLE)
                {
                    // Counts the SET name=value elements once per statement. When no node was
                    // recorded the count stays 0 and every position returns null.
                    if (this.updateNameValuesRootNode != null && this.updateNameValues == null)
                    {
                        this.updateNameValues = new BaseSQLListPartManipulator();
                        this.updateNamesValuesCount = this.updateNameValues.countElements(this.updateNameValuesRootNode);
                    }

                    if (valueListParameterPosition <= this.updateNamesValuesCount)
                    {
                        int pCount = 0;
                        ArrayList testValues = null;
                        int index = 0;

                        // For example, with SET a=1, b=?, c=? and position 2: index 0 has no 1018
                        // node, index 1 raises pCount to 1 and its nodes are dropped, index 2
                        // raises pCount to 2 and is kept. The loop ends there and returns the name
                        // text of c.
                        while(pCount < valueListParameterPosition && index < this.updateNamesValuesCount)
                        {
                            testValues = this.updateNameValues.getElementNodes(index);

                            if (this.selectColumnSpecificationContainsNode(testValues, 1018))
                            {
                                pCount++;
                            }

                            index++;

                            // Drops the nodes of any element that does not complete the count, so
                            // running out of elements leaves testValues null and the method
                            // returns null.
                            if (pCount < valueListParameterPosition)
                            {
                                testValues = null;
                            }
                        }

                        if (testValues != null)
                        {
                            // Returns the joined node values of the element up to the first node
                            // whose value is exactly "=", which is the column side of the
                            // assignment.
                            return buildFromParts(testValues, "=");
                        }
                    }
                }
                else if (this.type == SQL_DML_INSERT_TABLE)
                {
                    if (this.updateValuesRootNode != null)
                    {
                        // The column-name list and the value list are each counted once per
                        // statement. Element 0 of each list holds its manipulator.
                        if (this.updateNames == null)
                        {
                            this.updateNames = new System.Collections.ArrayList();
                            this.updateNamesCount = getFirstTopLevelParenExpListCount(this.updateNamesRootNode, this.updateNames);
                        }

                        if (this.updateValues == null)
                        {
                            this.updateValues = new System.Collections.ArrayList();
                            this.updateValuesCount = getFirstTopLevelParenExpListCount(this.updateValuesRootNode, this.updateValues);
                        }

                        ArrayList testValues = null;
                        int index = 0;
                        int pCount = 0;

                        if (valueListParameterPosition <= this.updateValuesCount)
                        {
                            // A missing value element returns null. Example: VALUES (1, ?) with
                            // position 1 skips index 0, matches at index 1 and leaves index at 2.
                            while(pCount < valueListParameterPosition)
                            {
                                testValues = getFirstTopLevelParenExpListElementNodes(this.updateValues, index++);

                                if (testValues == null)
                                {
                                    return null;
                                }

                                if (this.selectColumnSpecificationContainsNode(testValues, 1018))
                                {
                                    pCount++;
                                }
                            }
                        }

                        // index - 1 is the zero-based position of the matched value. If the
                        // column-name list has fewer elements than that, the 1-based ordinal is
                        // returned as text, for example "2". Otherwise the column name at the same
                        // position is returned.
                        if (index != 0)
                        {
                            if (index > this.updateNamesCount)
                            {
                                return index.ToString();
                            }

                            testValues = getFirstTopLevelParenExpListElementNodes(this.updateNames, index - 1);

                            return buildFromParts(testValues, null);
                        }
                    }
                }
            }
            catch (Exception) 
            {
            }

            return null;
        }

        /// <summary>Tokenizes the SQL and builds the parse tree.</summary>
        private void buildSQLTree()
        {
            BaseSQLParser sp = null;
            int soProcessOptions = 0;

            // Both flags come from a plain character search of the raw text. A '?' or '{' anywhere
            // in it, including inside a literal, sets them.
            this.hasParameter = this.containsParameterMarker();
            this.hasEscape = this.containsEscape();

            if ((this.processLevel & PROCESS_FULL) != 0)
            {
                // The parser option bits use the same values as PROCESS_FULL (4),
                // PROCESS_PREDICATES (8) and PROCESS_TABLES (16). Bit 1 means markers are present
                // and bit 2 means escapes are to be processed. Example: FULL|TABLES with both '?'
                // and '{' gives 4|16|1|2 = 23.
                soProcessOptions |= 4;
            }

            if ((this.processLevel & PROCESS_PREDICATES) != 0)
            {
                soProcessOptions |= 8;
            }

            if ((this.processLevel & PROCESS_TABLES) != 0)
            {
                soProcessOptions |= 16;
            }

            if (this.hasParameter)
            {
                soProcessOptions |= 1;
                this.parameterNodes = new System.Collections.ArrayList();
            }

            if (this.hasEscape)
            {
                // Escapes are handed to the parser only when the text contains '{' and either
                // PROCESS_FULL or PROCESS_ESCAPES is requested.
                if ((this.processLevel & PROCESS_FULL) != 0 || (this.processLevel & PROCESS_ESCAPES) != 0)
                {
                    soProcessOptions |= 2;
                }
            }

            sp = new BaseSQLParser(this.escapeTranslator, soProcessOptions);

            // Hands this instance to the parser before parsing.
            sp.setUp(this);
            this.treeRoot = sp.parse(this.originalSQL, '\"');
            // Table info from the parser. getSelectTables reparses with PROCESS_TABLES when this
            // is null.
            this.tableInfo = sp.tableInfo;
        }


        internal int getParameterCount()
        {
            try
            {
                // The result is cached behind the -1 sentinel. Without a '?' in the text the count
                // is 0 and the processor is not run. A null node list also counts as 0. An
                // exception returns 0 and leaves the sentinel set, so the next call tries again.
                if (this.parameterCount == -1)
                {
                    if (this.hasParameter)
                    {
                        this.parameterNodes = new System.Collections.ArrayList();
                        BaseSQLParameterProcessor parameterProcessor = new BaseSQLParameterProcessor();
                        this.parameterNodes = parameterProcessor.getParameterNodes(this.treeRoot);
                        this.parameterCount = this.parameterNodes == null ? 0 : this.parameterNodes.Count;
                    }
                    else
                        this.parameterCount = 0;
                }

                return this.parameterCount;
            }
            catch (Exception) 
            {
            }

            return 0;
        }

        public int getStatementCount()
        {
            int result = 0;

            // Counts only the root's direct children of node type 1002. Deeper nodes are not
            // counted.
            for (BaseSQLTreeNode statement = this.treeRoot.leftMostChild(); statement != null; statement = statement.getRightSibling())
            {
                if (statement.Type == 1002)
                {
                    result++;
                }
            }

            return result;
        }

        internal void setParameter(int index, System.String value)
        {
            // The index is zero-based into parameterNodes. The value replaces the marker node's
            // Value in the tree. When no marker nodes were collected the call does nothing.
            if (this.parameterNodes != null)
            {
                ((BaseSQLTreeNode) this.parameterNodes[index]).Value = value;
            }
        }

        internal string getStringPreceedingParameter(int index)
        {
            string result = null;

            // Returns a value only after parameterCount has been computed as above 0. It steps
            // back from the marker past every node of type 1020 and returns the Value of the first
            // other node, or null if none precedes it.
            if (this.parameterCount > 0)
            {
                BaseSQLTreeNode parameter = (BaseSQLTreeNode) this.parameterNodes[index];

                parameter = parameter.getPrevious();

                while(parameter != null && parameter.Type == 1020)
                {
                    parameter = parameter.getPrevious();
                }

                if (parameter != null)
                {
                    result = parameter.Value;
                }
            }

            return result;
        }

        internal bool resultType()
        {
            bool resultTypeKnown;
            string s;

            s = this.getVerb();
            // The verb is compared in lower case and exactly, so "create table" must come back
            // from getVerb with a single space to match.
            this.m_verb = s.ToLower();

            // The CALL escape shape is tested before any verb text, so a call escape is reported
            // as SQL_DML_CALL whatever its leading token.
            if (this.isCallEscapeStatement())
            {
                resultTypeKnown = true;
                this.type = SQL_DML_CALL;
            }
            else if (this.m_verb.Equals("select"))
            {
                resultTypeKnown = true;
                this.type = SQL_DML_SELECT;
            }
            else if (this.m_verb.Equals("create table"))
            {
                resultTypeKnown = false;
                this.type = SQL_DDL_CREATE_TABLE;
            }
            else if (this.m_verb.Equals("insert"))
            {
                resultTypeKnown = false;
                this.type = SQL_DML_INSERT_TABLE;
            }
            else if (this.m_verb.Equals("update"))
            {
                resultTypeKnown = false;
                this.type = SQL_DML_UPDATE_TABLE;
            }
            else if (this.m_verb.Equals("delete"))
            {
                resultTypeKnown = false;
                this.type = SQL_DML_DELETE_TABLE;
            }
            else
            {
                resultTypeKnown = false;
                this.type = SQL_UNKNOWN;
            }

            // True only for CALL and SELECT. The type field is set in every branch, including
            // SQL_UNKNOWN.
            return resultTypeKnown;
        }

        internal int getCreateTableColumnSpecificationCount()
        {
            // Returns -1 for anything but CREATE TABLE. Each call replaces the node list with a
            // fresh manipulator, and the get and set column methods below depend on this call
            // having been made.
            if (this.getType() != SQL_DDL_CREATE_TABLE)
            {
                return -1;
            }

            try
            {
                this.createTableColumnSpecificationNodes = new ArrayList();
                return this.getFirstTopLevelParenExpListCount(treeRoot, this.createTableColumnSpecificationNodes);
            }
            catch (Exception) 
            {
            }

            return 0;
        }

        internal ArrayList getCreateTableColumnSpecification(int index)
        {
            try 
            {
                if (this.createTableColumnSpecificationNodes == null)
                {
                    return null;
                }
                // The index is zero-based. The result is the list of token strings for that column
                // definition, or null when the index has no element or the count was never taken.
                return getFirstTopLevelParenExpListElement(this.createTableColumnSpecificationNodes, index);
            }
            catch (Exception) 
            {
            }

            return null;
        }

        internal void setCreateTableColumnSpecification(int index, string newSpecification)
        {
            try 
            {
                if (this.createTableColumnSpecificationNodes != null)
                {
                    // The new definition text is reparsed and spliced into the tree in place of
                    // the old tokens.
                    setFirstTopLevelParenExpListElement(this.createTableColumnSpecificationNodes, index, newSpecification);
                }
            }
            catch (Exception) 
            {
            }
        }

        internal int getFirstTopLevelParenExpListCount(BaseSQLTreeNode root, ArrayList list)
        {
            // The new manipulator is appended, but the list readers below always use list[0].
            // Callers must therefore pass a new empty list so the manipulator lands at index 0.
            BaseSQLParenExpListManipulator manipulator = new BaseSQLParenExpListManipulator();

            list.Add(manipulator);

            return manipulator.countElements(root);
        }

        internal int getFirstTopLevelParenExpListCount(ArrayList list)
        {
            return getFirstTopLevelParenExpListCount(this.treeRoot, list);
        }

        internal ArrayList getFirstTopLevelParenExpListElement(ArrayList list, int index)
        {
            BaseSQLListManipulator manipulator = (BaseSQLListManipulator) list[0];
            return manipulator.getElement(index);
        }

        internal ArrayList getFirstTopLevelParenExpListElementNodes(ArrayList list, int index)
        {
            BaseSQLListManipulator manipulator = (BaseSQLListManipulator) list[0];
            return manipulator.getElementNodes(index);
        }

        internal void setFirstTopLevelParenExpListElement(ArrayList list, int index, string newElement)
        {
            BaseSQLListManipulator manipulator = (BaseSQLListManipulator) list[0];

            // A trailing space is appended before the text is reparsed and replaces the element's
            // tokens.
            manipulator.setElement(index, newElement + " ");
        }

        internal string getSelectList()
        {
            System.Text.StringBuilder selList = new System.Text.StringBuilder();

            try
            {
                // For a non-SELECT statement the count is -1, the loop never runs and the result
                // is "". Any exception returns null.
                int count = this.getSelectColumnSpecificationCount();

                for (int i = 0; i < count; i++)
                {
                    ArrayList spec = this.getSelectColumnSpecification(i);
                    int specSize = spec.Count;

                    for (int j = 0; j < specSize; j++)
                    {
                        // Each element is the plain concatenation of its token strings. Elements
                        // are joined with ", ", with no separator after the last one.
                        selList.Append((String) spec[j]);
                    }

                    if (i < count - 1)
                    {
                        selList.Append(", ");
                    }
                }
            }
            catch (Exception) 
            {
                return null;
            }

            return selList.ToString();
        }

        internal int getSelectColumnSpecificationCount()
        {
            // Returns -1 for non-SELECT statements. Each call builds a new manipulator and
            // replaces the cached one.
            if (this.getType() != SQL_DML_SELECT)
            {
                return -1;
            }

            this.selectListManipulator = new BaseSQLListPartManipulator();

            return this.selectListManipulator.countElements(treeRoot);
        }

        internal ArrayList getSelectColumnSpecification(int index)
        {
            // Counts first when no manipulator is cached. Returns null for non-SELECT statements,
            // and getElement returns null for an index that has no tokens.
            if (this.selectListManipulator == null && this.getSelectColumnSpecificationCount() == -1)
            {
                return null;
            }

            return this.selectListManipulator.getElement(index);
        }

        internal void setSelectColumnSpecification(int index, string newSpecification)
        {
            if (this.selectListManipulator == null && this.getSelectColumnSpecificationCount() == -1)
            {
                return;
            }

            // The new column text gets a trailing space and is reparsed into the tree through the
            // manipulator.
            this.selectListManipulator.setElement(index, newSpecification + " ");
        }

        internal bool selectColumnSpecificationContainsValue(ArrayList columnSpecification, string value)
        {
            int size = columnSpecification.Count;
            for (int i = 0; i < size; i++)
            {
                // Each token must equal the value as a whole, ignoring case. Substrings do not
                // match.
                if (String.Compare(value, (String) columnSpecification[i], true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        internal bool selectColumnSpecificationContainsNode(ArrayList columnSpecification, int nodeType)
        {
            int size = columnSpecification.Count;
            for (int i = 0; i < size; i++)
            {
                // Matches node types only. The list must hold BaseSQLTreeNode objects, not the
                // strings returned by getElement.
                if (nodeType == ((BaseSQLTreeNode) columnSpecification[i]).Type)
                {
                    return true;
                }
            }

            return false;
        }

        internal string buildFromParts(ArrayList parts, string delimitor)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int size = parts.Count;
            BaseSQLTreeNode node = null;

            for (int i = 0; i < size; i++)
            {
                node = (BaseSQLTreeNode) parts[i];
                if (node.Value != null)
                {
                    // Nodes with a null Value are skipped. Joining stops before the first value
                    // exactly equal to the delimiter, and a null delimiter joins every value.
                    if (delimitor != null && delimitor.Equals(node.Value))
                    {
                        break;
                    }

                    builder.Append(node.Value);
                }
            }

            return builder.ToString();
        }

        internal string getSingleTableFromSpecification()
        {
            // FROM Person p1, Customer c1, Customer c2  (return Person)
            // FROM Customer c2                          (return Customer)
            // FROM Customer                             (return Customer)
            string result = null;

            if (this.getType() == SQL_DML_SELECT)
            {
                // Collects, in order, the non-null values of nodes found under the first FROM at a
                // deeper tree level than FROM. Nodes of type 1020 and values starting with ';' are
                // not collected.
                BaseSQLFromSpecificationGenerator fsgenerator = new BaseSQLFromSpecificationGenerator();

                fsgenerator.generate(this.treeRoot);

                int count = fsgenerator.getSpecificationObjectCount();

                if (count > 0)
                {
                    result = "";
                    bool first = true;
                    // The parity of the position at which the name ends. It starts at 1 and
                    // becomes 0 when an even-positioned object starts with '.' or ':'.
                    int firstObjectResiduesAt = 1;  // 0/n=0, 1/n=1, etc

                    for (int i = 0; i < count; i++)
                    {
                        string part = fsgenerator.getSpecificationObject(i);
                        char firstCharUp = part[0];

                        if ((i % 2) == 0)
                        {
                            if (firstCharUp == '.' || firstCharUp == ':')
                            {
                                // FROM sa.Person x, y,  (0/2=0 residues at 0)
                                // FROM sa.Person.x.y,   (0/2=0 residues at 0)
                                // FROM sa.Person.x,y    (0/2=0 residues at 0)
                                firstObjectResiduesAt = 0;
                            }
                        }

                        // The name ends at the first object on the chosen parity that does not
                        // start with '.' or ':', and that object is not appended. Example:
                        // ["Customer", "c2"] appends "Customer" at i=0, ends at i=1 and returns
                        // "Customer".
                        if ((i % 2) == firstObjectResiduesAt &&  firstCharUp != '.' && firstCharUp != ':')
                        {
                            first = false;
                        }

                        // Any object starting with ',' means more than one FROM item, and the
                        // result becomes null.
                        if (firstCharUp == ',')
                        {
                            result = null;
                            break;
                        }

                        if (first)
                        {
                            result += part;
                        }
                    }
                }
            }

            return result;
        }

        internal bool lookForSelectNodeType(int nodeType)
        {
            bool result = false;

            // Searches only SELECT trees. A search exception counts as not found.
            if (this.getType() == SQL_DML_SELECT)
            {
                BaseSQLTreeNodeSearch search = new BaseSQLTreeNodeSearch();

                try
                {
                    if (search.search(this.treeRoot, nodeType) != null)
                    {
                        result = true;
                    }
                }
                catch (Exception) 
                {
                }
            }

            return result;
        }

        internal bool hasForReadOnly()
        {
            return this.hasReadOnly;
        }

        internal void hasForReadOnly(bool hasReadOnly)
        {
            this.hasReadOnly = hasReadOnly;
        }

        internal bool hasForUpdate()
        {
            return this.m_hasForUpdate;
        }

        internal void hasForUpdate(bool hasForUpdate)
        {
            this.m_hasForUpdate = hasForUpdate;
        }

        internal bool hasGroupBy()
        {
            // The presence tests here and below each search a SELECT tree for one fixed node type,
            // 1010, 1013, 1011 or 1012, and are false for other kinds.
            return lookForSelectNodeType(1010);
        }

        internal bool hasWhereClause()
        {
            bool result = false;

            switch (this.getType())
            {
                // For these kinds a WHERE node of type 1009 counts only if it has at least one
                // child.
                case SQL_DML_SELECT:
                case SQL_DML_UPDATE_TABLE:
                case SQL_DML_DELETE_TABLE:
                    BaseSQLTreeNodeSearch nodeSearch = new BaseSQLTreeNodeSearch();
                    try
                    {
                        BaseSQLTreeNode whereNode = nodeSearch.search(this.treeRoot, 1009);
                        if (whereNode != null && whereNode.LeftMostChild != null)
                        {
                            result = true;
                        }
                    }
                    catch (Exception) 
                    {
                    }
                    break;

                case SQL_DDL_CREATE_TABLE:
                case SQL_DML_CALL:
                    result = false;
                    break;

                case SQL_UNKNOWN:
                case SQL_DML_INSERT_TABLE:
                    // INSERT and unknown statements use a case-insensitive search of the raw text.
                    // Any occurrence of "where" counts, even inside a name or a literal.
                    result = this.originalSQL.ToLower().IndexOf("where") != -1;
                    break;
            }

            return result;
        }

        internal bool hasHaving()
        {
            return lookForSelectNodeType(1013);
        }

        internal bool hasSetOperation()
        {
            return lookForSelectNodeType(1011);
        }

        internal bool hasOrderBy()
        {
            return lookForSelectNodeType(1012);
        }

        internal bool hasAggregateOrParameterInSelectList(string[] functions)
        {
            if (functions == null)
            {
                return false;
            }

            // A non-SELECT statement gives a count of -1 and the result false. An empty functions
            // array also gives false, because the "?" test runs only inside the inner loop.
            int specSize = this.getSelectColumnSpecificationCount();
            ArrayList oneSpec = null;

            for (int i = 0; i < specSize; i++)
            {
                oneSpec = this.getSelectColumnSpecification(i);

                for (int j = 0; j < functions.Length; j++)
                {
                    // True when any select element has a token equal to one of the names or to
                    // "?", ignoring case.
                    if (this.selectColumnSpecificationContainsValue(oneSpec, functions[j]) ||
                        this.selectColumnSpecificationContainsValue(oneSpec, "?"))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal bool hasSelectDistinct()
        {
            int specSize = this.getSelectColumnSpecificationCount();

            if (specSize > 0)
            {
                // Only the first select element is checked, for a token equal to "DISTINCT" in any
                // case.
                ArrayList spec = this.getSelectColumnSpecification(0);

                if (this.selectColumnSpecificationContainsValue(spec, "DISTINCT"))
                {
                    return true;
                }
            }

            return false;
        }

        private bool containsParameterMarker()
        {
            if (this.originalSQL.IndexOf('?') == -1)
            {
                return false;
            }
            return true;
        }

        private bool containsEscape()
        {
            if (this.originalSQL.IndexOf('{') == -1)
            {
                return false;
            }
            return true;
        }

        internal ArrayList getPredicateParamColumnDefinitions()
        {
            BaseSQLPredicateParamProcessor processor = new BaseSQLPredicateParamProcessor();

            return processor.getDescribeSelectStatements(this.treeRoot);
        }

        internal ArrayList getSelectTables()
        {
            try
            {
                if (this.getType() == SQL_DML_SELECT)
                {
                    // When the first parse did not collect table info, a temporary copy is parsed
                    // at PROCESS_FULL | PROCESS_TABLES, and its info is cached here for later
                    // calls.
                    if (this.tableInfo == null)
                    {
                        BaseSQL tmpSql = new BaseSQL(this, PROCESS_FULL | PROCESS_TABLES);
                        this.tableInfo = tmpSql.tableInfo;
                    }
                    if (this.tableInfo != null && this.tableInfo.Count > 0)
                    {
                        ArrayList result = new ArrayList ();
                        int count = this.tableInfo.Count;
                        for (int i = 0; i < count; i++)
                        {
                            BaseSQLTableReference tableRef = new BaseSQLTableReference();
                            BaseSQLTreeNode node = (BaseSQLTreeNode) ((object[]) this.tableInfo[i])[0];
                            // The children of entry [0] supply the name parts in order. Entry [1],
                            // when present, supplies the correlation name.
                            node = node.LeftMostChild;
                            while(node != null)
                            {
                                tableRef.addPart(node.Value);
                                node = node.RightSibling;
                            }
                            node = (BaseSQLTreeNode) ((object[]) this.tableInfo[i])[1];
                            if (node != null)
                            {
                                tableRef.setCorrelation(node.Value);
                            }
                            result.Add(tableRef);
                        }
                        return result;
                    }
                    // Returns null when the statement is a SELECT with no tables. Non-SELECT
                    // statements and exceptions also end in null.
                    return null;
                }
            }
            // for Enterprise Manager, any exception is okay to ignore
            catch(Exception)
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
                    int colSize = getSelectColumnSpecificationCount();

                    if (colSize > 0)
                    {
                        // Wraps the token list of each select element. Returns null when the
                        // statement is not a SELECT or has no elements.
                        BaseSQLColumnSpecification[] result = new BaseSQLColumnSpecification[colSize];

                        for (int colIndex = 0; colIndex < colSize; colIndex++)
                        {
                            result[colIndex] = new BaseSQLColumnSpecification (getSelectColumnSpecification(colIndex));
                        }

                        return result;
                    }
                }
            }
            // for Enterprise Manager, any exception is okay to ignore
            catch (Exception)
            {
            }
            return null;
        }

        internal int RowSetSize
        {
            get
            {
                // -1 when no translator is set. Otherwise the value comes from the translator.
                int result = -1;
                if (escapeTranslator != null)
                {
                    result = escapeTranslator.RowSetSize;
                }
                return result;
            }
        }

        internal string Verb
        {
            get
            {
                // The lower-cased verb text stored by resultType, which processSQL calls on every
                // parse.
                return this.m_verb;
            }
        }

        private class BaseBatchSubStatement
        {
            /// <summary>
            /// One queued batch entry: the SQL text and the process level to parse it with.
            /// </summary>
            internal string originalSQL;
            internal int processLevel;
        }
    }
}
