/*
 * Parses one SQL statement, or a queue of batched statements taken one at a time, into a tree and
 * answers questions about it. It reports the statement kind, parameter markers, select-list
 * columns, FROM tables, create-table columns and the column an INSERT or UPDATE parameter feeds.
 * Each constructor except the batch one calls processSQL at once. processSQL parses at a level
 * derived from the PROCESS_* bitmask, rewrites escapes, sets type through resultType and counts
 * markers. Most queries check type first, so they rely on that run. Batches are filled with
 * addToBatch and stepped by nextBatchStatement, each step reprocessing the next text into the same
 * fields.
 */
namespace MiviTra.Parser {
	using System;
	using System.Collections;

	#region BaseSQL

	/// <summary>
	/// The BaseSQL is the program interface to SQL processing level objects (i.e. BaseSQL.cs)
	/// </summary>
	/// <footprint>
	/// $Revision:   1.18  $
	/// </footprint>
	internal sealed class BaseSQL
	{
		internal const string footprint = "$Revision:   1.18  $";

		/// <summary>
		/// PROCESS_* values are bit flags combined with OR into processLevel; for example
		/// PROCESS_FULL | PROCESS_TABLES is 20, and buildSQLTree tests each bit with AND.
		/// </summary>
		internal const int PROCESS_NONE = 0;
		internal const int PROCESS_PARAMS = 1; //requires tokenizing
		internal const int PROCESS_ESCAPES = 2; //requires tokenizing
		internal const int PROCESS_FULL = 4; //gets all information
		internal const int PROCESS_PREDICATES = 8; //requires tokenizing (full predicates not processed in parse)
		internal const int PROCESS_TABLES = 16; //retrieves table names

		/// <summary>
		/// SQL_* values are the statement kinds resultType stores in type; SQL_UNKNOWN covers an
		/// empty verb and any verb not matched.
		/// </summary>
		internal const int SQL_UNKNOWN = 0;
		internal const int SQL_DML_SELECT = 1;
		internal const int SQL_DDL_CREATE_TABLE = 2;
		internal const int SQL_DML_CALL = 3;
		internal const int SQL_DML_INSERT_TABLE = 4;
		internal const int SQL_DML_UPDATE_TABLE = 5;

		private string originalSQL;
		internal MiviTra.Common.CommonEscapeTranslator escapeTranslator;
		/// <summary>
		/// Bitmask of PROCESS_* flags given by the caller; buildSQLTree turns it into the parser's
		/// own level.
		/// </summary>
		private int processLevel;
		private char quote;

		/// <summary>
		/// Within this class these two are set only through the hasForUpdate(bool) and
		/// hasForReadOnly(bool) overloads below.
		/// </summary>
		private bool m_hasForUpdate = false;
		private bool hasReadOnly = false;
		/// <summary>
		/// Both flags come from a raw character scan of originalSQL in buildSQLTree: '{' sets
		/// hasEscape and '?' sets hasParameter, wherever the character appears in the text.
		/// </summary>
		private bool hasEscape = false;
		private bool hasParameter = false;

		/// <summary>
		/// -1 means the markers have not been counted yet; getParameterCount replaces it with the
		/// real count on its first call.
		/// </summary>
		private int parameterCount = -1;

		/// <summary>
		/// Holds one of the SQL_* values and is written only by resultType.
		/// </summary>
		private int type;

		private BaseSQLTreeNode treeRoot;
		/// <summary>
		/// Holder list whose element 0 is the BaseSQLParenExpListManipulator made by
		/// getCreateTableColumnSpecificationCount; while it is null the get and set methods for
		/// column specifications return null or change nothing.
		/// </summary>
		private ArrayList createTableColumnSpecificationNodes;
		/// <summary>
		/// Shared by the select-list methods: getSelectColumnSpecificationCount replaces it with a
		/// fresh walk on each call, and the element getter and setter reuse it, counting only when
		/// it is null.
		/// </summary>
		private BaseSQLListPartManipulator selectListManipulator;

		/// <summary>
		/// Queue of BaseBatchSubStatement entries in the order addToBatch added them; currentBatch
		/// is the index of the next one nextBatchStatement will load.
		/// </summary>
		private ArrayList originalSQLs;

		// For Insert/Update
		private BaseSQLTreeNode updateTableRootNode;
		/// <summary>
		/// These roots arrive through the setUpdate*Node setters; the lists and counts below are
		/// built lazily from them by getUpdateColumnSpecification and kept for later calls.
		/// </summary>
		private BaseSQLTreeNode updateNamesRootNode;
		private BaseSQLTreeNode updateValuesRootNode;
		private BaseSQLTreeNode updateNameValuesRootNode;
		/// <summary>
		/// updateNames and updateValues are holder lists with one BaseSQLParenExpListManipulator at
		/// index 0, as getFirstTopLevelParenExpListCount fills them.
		/// </summary>
		private ArrayList updateNames;
		private int updateNamesCount;
		private ArrayList updateValues;
		private int updateValuesCount;
		private BaseSQLListPartManipulator updateNameValues;
		private int updateNamesValuesCount;

		/// <summary>
		/// Marker nodes in tree order, so the index given to setParameter and
		/// getStringPreceedingParameter is the zero-based position of a marker in the statement.
		/// </summary>
		private ArrayList parameterNodes;

		/// <summary>
		/// Each entry is an object array whose element 0 is a name node and element 1 a correlation
		/// node or null, as getSelectTables reads it; it is replaced by the parser's value after
		/// each parse.
		/// </summary>
		private ArrayList tableInfo;

		#region Batch object implementation

		/// <summary>
		/// Implementation of the batch objects
		/// </summary>
		private class BaseBatchSubStatement
		{
			internal string originalSQL;
			internal int processLevel;
		}

		private bool m_isBatch = false;
		private int currentBatch = 0;

		#endregion

		#region Constructors
			
		/// <summary>
		/// Parses SQL immediately; processLevel decides how much PROCESS_* work the parse does.
		/// </summary>
		internal BaseSQL(string SQL,
						 int processLevel,
						 char quote,
						 MiviTra.Common.CommonEscapeTranslator escapeTranslator)
		{
			this.originalSQL = SQL;

			this.processLevel = processLevel;
			this.quote = quote;
			this.escapeTranslator = escapeTranslator;

			this.processSQL();
		}

		/// <summary>
		/// Parses new text using the level, quote and translator of an existing instance.
		/// </summary>
		internal BaseSQL(string sql, BaseSQL sqlProcessingSettingsToCopy) {

			this.originalSQL = sql;
			this.processLevel = sqlProcessingSettingsToCopy.processLevel;
			this.quote = sqlProcessingSettingsToCopy.quote;
			this.escapeTranslator = sqlProcessingSettingsToCopy.escapeTranslator;

			this.processSQL();
		}

		/// <summary>
		/// Reparses the text of copy at a different level; getSelectTables uses this to get table
		/// information when the first parse did not produce it.
		/// </summary>
		internal BaseSQL(BaseSQL copy, int processingLevel)
		{
			this.originalSQL = copy.originalSQL;
			this.processLevel = processingLevel;
			this.quote = copy.quote;
			this.escapeTranslator = copy.escapeTranslator;

			this.processSQL();
		}

		/// <summary>
		/// Create an empty BaseSQL object to use for batch processing
		/// </summary>
		/// <param name="quote"></param>
		/// <param name="escapeTranslator"></param>
		internal BaseSQL(char quote, MiviTra.Common.CommonEscapeTranslator escapeTranslator)
		{
			// No statement is parsed here: treeRoot, type and the other results stay unset until
			// addToBatch has queued text and nextBatchStatement loads it.
			this.quote = quote;
			this.escapeTranslator = escapeTranslator;

			this.m_isBatch = true;
		}

		#endregion

		#region Setters and Getters

		internal MiviTra.Common.CommonEscapeTranslator getEscapeTranslator()
		{
			return this.escapeTranslator;
		}

		internal void setEscapeTranslator(MiviTra.Common.CommonEscapeTranslator escapeTranslator)
		{
			this.escapeTranslator = escapeTranslator;
		}

		#endregion

		#region internal public methods

		/// <summary>
		/// For debugging purposes only.
		/// </summary>
		internal void dumpTree()
		{
			BaseSQLTreePreOrderTraverser visitor = new BaseSQLTreePreOrderTraverser();
			visitor.traverse(this.treeRoot);
		}


		#endregion

		#region core processing methods

		/// <summary>
		/// The steps run in a fixed order: build the tree, then run the escape processor when a
		/// translator exists and the text holds '{', then classify with resultType, which reads
		/// treeRoot for both of its checks, and last count the markers.
		/// </summary>
		private void processSQL()
		{
			this.buildSQLTree();

			if(this.escapeTranslator != null && this.hasEscape)
			{
				BaseSQLEscapeProcessor ep = new BaseSQLEscapeProcessor();
				ep.processEscapes(this.treeRoot, this.escapeTranslator);
			}

			this.resultType();

			// The count and nodes are reset for each statement; counting runs only with a '?'.
			this.parameterCount = -1;
			// Without a '?' the node list left from a previous statement is dropped, so
			// setParameter does nothing.
			if (!this.hasParameter) this.parameterNodes = null;
			if (this.hasParameter)
			{
				this.getParameterCount();
			}
		}

		#endregion

		#region Batch Processing

		/// <summary>
		/// Prepare the sql object to work on the next sql statement in the list
		/// </summary>
		internal bool nextBatchStatement()
		{
			// Loads the queued entry at currentBatch into originalSQL and processLevel, reparses
			// it and advances. It returns false once the queue is missing or used up, leaving the
			// last statement's results in place. Example: after two addToBatch calls, the first
			// two calls return true and the third returns false.
			bool isMore = false;

			if(this.originalSQLs != null && this.currentBatch < this.originalSQLs.Count)
			{
				BaseBatchSubStatement stmt = (BaseBatchSubStatement)this.originalSQLs[this.currentBatch];

				this.originalSQL = stmt.originalSQL;
				this.processLevel = stmt.processLevel;
				this.processSQL();

				this.currentBatch++;
				isMore = true;
			} 

			return isMore;
		}

		internal bool isBatch()
		{
			return this.m_isBatch;
		}

		internal int batchSize()
		{
			return this.originalSQLs.Count;
		}

		/// <summary>
		/// Only queues the text; nothing is parsed until nextBatchStatement reaches this entry.
		/// </summary>
		internal void addToBatch(string SQL, int processLevel)
		{
			if (this.originalSQLs == null)
				this.originalSQLs = new ArrayList();

			BaseBatchSubStatement stmt = new BaseBatchSubStatement();
			stmt.originalSQL = SQL;
			stmt.processLevel = processLevel;

			this.originalSQLs.Add(stmt);
		}

		/// <summary>
		/// Empties the queue and rewinds the index, so the next nextBatchStatement starts from a
		/// newly added first entry; the current tree and type stay as they are.
		/// </summary>
		internal void clearBatch()
		{
			this.originalSQLs.Clear();
			this.currentBatch = 0;
		}
		#endregion

		#region retrieval methods

		internal string getOriginal()
		{
			return this.originalSQL;
		}
		
		/// <summary>
		/// Takes the generator's output for the tree with its flag set to true as the verb; any
		/// exception yields "", which resultType classifies as SQL_UNKNOWN.
		/// </summary>
		internal string getVerb()
		{
			string verb;
			try
			{
				BaseSQLStringGenerator sg = new BaseSQLStringGenerator();
				verb = sg.generateSQL(this.treeRoot, true);
			}
			catch(Exception)
			{
				verb = "";
			}
			return verb;
		}
		

		internal int getType()
		{
			return this.type;
		}

		/// <summary>
		/// True only when PROCESS_FULL was requested, the root is type 1001, and at most one
		/// type-1002 child exists whose first child, if it has one, is type 1004; every other case
		/// gives false.
		/// </summary>
		internal bool isStatementSuitableForAutoGeneratedKeys()
		{
			if((this.processLevel & PROCESS_FULL) != 0)
			{
				BaseSQLTreeNode currentNode = this.treeRoot;

				if(currentNode.Type == 1001) // root
				{
					currentNode = currentNode.leftMostChild();
        
					// Search for any statements that are not SELECT or UPDATE
					int count = 0;
					while(currentNode != null)
					{
						if(currentNode.Type == 1002) // statement
						{
							// The pre-increment makes the second statement node found end the
							// search with false.
							if (++count > 1) return false;

							if(currentNode.leftMostChild() != null && currentNode.leftMostChild().Type != 1004) return false;
						}
						currentNode = currentNode.getRightSibling();
					}

					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Follows the leftmost children from the root through the statement and escape nodes, and
		/// accepts only when the node under the escape is type 8210 or 8209.
		/// </summary>
		private bool isCallEscapeStatement()
		{
			BaseSQLTreeNode currentNode = this.treeRoot;

			if(currentNode.Type == 1001) // root
			{
				currentNode = currentNode.leftMostChild();

				if(currentNode.Type == 1002) // statement
				{
					currentNode = currentNode.leftMostChild();

					if(currentNode.Type == 1006) // escape
					{
						currentNode = currentNode.leftMostChild();

						if(currentNode.Type == 8210 ||
						currentNode.Type == 8209)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Regenerates text from the current treeRoot rather than from originalSQL, with the
		/// generator flag false; any exception yields "".
		/// </summary>
		internal string getFormatted()
		{
			string formatted;
			try
			{
				BaseSQLStringGenerator sg = new BaseSQLStringGenerator();
				formatted = sg.generateSQL(this.treeRoot, false);
			}
			catch(Exception)
			{
				formatted = "";
			}
			return formatted;
		}

		// Used for conversion of SELECT * into a Describe on a COUNT statement for scrollable cursors
		internal void replaceSelectListWithString(string replacement)
		{
			// A throwaway manipulator swaps the whole select-list subtree for one node holding the
			// replacement. Clearing the field afterwards makes the next select-list query rebuild
			// its element map from the changed tree.
			this.selectListManipulator = new BaseSQLListPartManipulator();
			this.selectListManipulator.replaceSelectList(this.treeRoot, replacement);
			this.selectListManipulator = null;	// Mark for garbage collection
		}

		/// <summary>
		/// These setters only store roots for getUpdateColumnSpecification; lists it has already
		/// built from earlier roots are not reset.
		/// </summary>
		internal void setUpdateTableNode(BaseSQLTreeNode updateTableRootNode) {
			this.updateTableRootNode = updateTableRootNode;
		}

		internal void setUpdateValuesNode(BaseSQLTreeNode updateValuesRootNode) {
			this.updateValuesRootNode = updateValuesRootNode;
		}

		internal void setUpdateNamesNode(BaseSQLTreeNode updateNamesRootNode) {
			this.updateNamesRootNode = updateNamesRootNode;
		}

		internal void setUpdateNameValuesNode(BaseSQLTreeNode updateNameValuesRootNode) {
			this.updateNameValuesRootNode = updateNameValuesRootNode;
		}

		/// <summary>
		/// Regenerates the table part from updateTableRootNode; null when no root was set or
		/// generation throws.
		/// </summary>
		internal string getUpdateTableSpecification() {
			string tableSpecification = null;
			try {
				if (updateTableRootNode != null) {
					BaseSQLStringGenerator sg = new BaseSQLStringGenerator();
					tableSpecification = sg.generateSQL(updateTableRootNode, false);				
				}
			}
			catch(Exception) {
			}
			return tableSpecification;
		}

		/// <summary>
		/// Maps a one-based parameter position to the column it sets. It returns null for other
		/// statement kinds, positions that match nothing, or any exception.
		/// </summary>
		internal string getUpdateColumnSpecification(int valueListParameterPosition) {
			try {
				if (type == SQL_DML_UPDATE_TABLE) {
					// Parse the UpdateNameValues assignment list if required
					if (updateNameValuesRootNode != null && updateNameValues == null) {
						updateNameValues = new BaseSQLListPartManipulator();
						updateNamesValuesCount = updateNameValues.countElements(updateNameValuesRootNode);
					}

					// Positions beyond the assignment count are skipped, and position 0 never
					// enters the loop, so both end in null.
					if (valueListParameterPosition <= updateNamesValuesCount) {
						// Walk the list of param markers to determine the element which uses the parameter
						int markerCounter = 0;
						ArrayList parenExpList = null;
						int updateNamesValuesPosition = 0;
						// Example: SET a = ?, b = 5, c = ? with position 2 finds markers in
						// elements 0 and 2 and stops there; buildFromParts then returns the text
						// of element 2 before its "=" node, the column c.
						while (markerCounter < valueListParameterPosition && updateNamesValuesPosition < updateNamesValuesCount) {
							parenExpList = updateNameValues.getElementNodes(updateNamesValuesPosition);
							if (selectColumnSpecificationContainsNode(parenExpList, 1018)) { // parameter marker
								++markerCounter;
							}
							updateNamesValuesPosition++;
							// The element is kept only if it holds the wanted marker, so running
							// out of elements leaves null.
							if (markerCounter < valueListParameterPosition) {
								parenExpList = null;
							}
						}

						if (parenExpList != null) {							
							return buildFromParts(parenExpList, "=");
						}
					}
				}
				else {
					// For INSERT, nothing is returned unless a values root was set.
					if (type == SQL_DML_INSERT_TABLE && updateValuesRootNode != null) {
						// Parse the Update Names list if required
						if (updateNames == null) {
							updateNames = new ArrayList();
							updateNamesCount = getFirstTopLevelParenExpListCount(updateNamesRootNode, updateNames);
						}

						// Parse the Update Values list if required
						if (updateValues == null) {
							updateValues = new ArrayList();
							updateValuesCount = getFirstTopLevelParenExpListCount(updateValuesRootNode, updateValues);
						}

						ArrayList parenExpList = null;
						int updateValuesPosition = 0;
						int i = 0;

						if (valueListParameterPosition <= updateValuesCount) {
							// Walk the list of parameter markers to determine the value element which uses the parameter
							while (i < valueListParameterPosition) {
								// The post-increment leaves updateValuesPosition as the one-based
								// number of the value element that holds the wanted marker.
								parenExpList = getFirstTopLevelParenExpListElementNodes(updateValues, updateValuesPosition++);
								// Some result/value set didn't have a corresponding value
								if (parenExpList == null) return null;
								if (selectColumnSpecificationContainsNode(parenExpList, 1018)) { // parameter marker
									++i;
								}
							}
						}
						// Example: INSERT INTO t (a, b) VALUES (1, ?) with position 1 skips the
						// first value, finds the marker in the second, so updateValuesPosition is
						// 2 and the second name, b, is returned.
						if (updateValuesPosition != 0) {
							// If the value list count is larger than the name list because we have the technique...
							// VALUES (?, ?, ?) -- The same value inserted multiple times
							// Be sure to handle it.
							if (updateValuesPosition > updateNamesCount) {
								// The one-based value position comes back as text, e.g. "3" when
								// the marker is in the third value but only two names exist.
								return updateValuesPosition.ToString();
							}
							else {
								// Take the first name list and that is the answer
								parenExpList = getFirstTopLevelParenExpListElementNodes(updateNames, updateValuesPosition - 1);
								return buildFromParts(parenExpList, null);
							}
						}
					}
				}
			}
			catch(Exception) {
			}
			return null;
		}

		#endregion

		#region core private procssing methods

		/// <summary>
		/// Chooses the parser level from the caller's bits and the raw text. FULL, PREDICATES and
		/// TABLES pass straight through; PARAMS is added only when the text has '?'. ESCAPES is
		/// added only when the text has '{' and FULL or ESCAPES was asked for. Example: level
		/// PROCESS_ESCAPES (2) with "SELECT ? FROM t" becomes PROCESS_PARAMS (1).
		/// </summary>
		private void buildSQLTree()
		{
			BaseSQLParser p = null;
			int pprocessLevel = PROCESS_NONE;

			this.hasParameter = this.containsParameterMarker();
			this.hasEscape = this.containsEscape();

			//figure out what level of parsing we need
			if ((this.processLevel & PROCESS_FULL) != 0)		pprocessLevel |= PROCESS_FULL;
			if ((this.processLevel & PROCESS_PREDICATES) != 0)	pprocessLevel |= PROCESS_PREDICATES;
			if ((this.processLevel & PROCESS_TABLES) != 0)		pprocessLevel |= PROCESS_TABLES;
				
			if (this.hasParameter)
			{
				pprocessLevel |= PROCESS_PARAMS;
				// Each parse that sees a '?' starts with an empty marker list; getParameterCount
				// later replaces it with the processor's result.
				this.parameterNodes = new ArrayList();
			}

			if (this.hasEscape)
				if ((this.processLevel & PROCESS_FULL) != 0 || (this.processLevel & PROCESS_ESCAPES) != 0)
					pprocessLevel |= PROCESS_ESCAPES;


			p = new BaseSQLParser(this.escapeTranslator, pprocessLevel);
			// The parser receives this instance before it parses.
			p.setUp(this);

			this.treeRoot = p.parse(this.originalSQL, '"');

			// tableInfo is replaced after every parse, so a batch step drops the tables of the
			// previous statement.
			this.tableInfo = p.tableInfo;
		}

		/// <summary>
		/// On the first call it collects marker nodes from the tree and caches the count. Text
		/// without '?' gives 0 without a walk, a null node list gives 0, and an exception returns 0
		/// while the cache stays at -1 so a later call tries again.
		/// </summary>
		internal int getParameterCount()
		{
			int count;

			try
			{
				if (this.parameterCount == -1)
					if(this.hasParameter)
					{
						this.parameterNodes = new ArrayList();
						BaseSQLParameterProcessor pp = new BaseSQLParameterProcessor();
						this.parameterNodes = pp.getParameterNodes(this.treeRoot);
						this.parameterCount = this.parameterNodes == null ? 0 : this.parameterNodes.Count;
					}
					else
						this.parameterCount = 0;

				count = this.parameterCount;
			}
			catch(Exception)
			{
				count = 0;
			}

			return count;
		}

		/// <summary>
		/// Overwrites the Value of the zero-based index-th marker node in the tree; ignored when
		/// the statement had no '?'.
		/// </summary>
		internal void setParameter(int index, string value)
		{
			if (this.parameterNodes != null)
				((BaseSQLTreeNode)this.parameterNodes[index]).Value = value;
		}

		/// <summary>
		/// Get the string of unparsed sql that preceeds the param marker which is
		/// candidate as the current parameter
		/// </summary>
		/// <param name="index"></param>
		/// <returns>String of text preceeding the parameter</returns>
		internal string getStringPreceedingParameter(int index)
		{
			// Returns null until a count above zero has been cached. Otherwise it steps back from
			// the marker past type-1020 nodes and returns the value of the first other node, or
			// null if none precedes it.
			string stringPreceedingParameter = null;

			if (this.parameterCount > 0)
			{
				BaseSQLTreeNode paramNode = (BaseSQLTreeNode)this.parameterNodes[index];

				// Get the node prior
				BaseSQLTreeNode priorNode = paramNode.getPrevious();

				// If the prior was whitespace, skip it
				while (priorNode != null && priorNode.Type == 1020)
				{
					priorNode = priorNode.getPrevious();
				}

				// Collect the string if not reached end of the statement.
				if (priorNode != null)
				{ 
					stringPreceedingParameter = priorNode.Value;
				}
			}
			return stringPreceedingParameter;
		}

		#endregion

		//what is the sql verb of the sql statement we are executing
		internal Boolean resultType()
		{
			// The call-escape shape is checked first, then the verb is compared case-insensitively
			// with select, create table, insert and update; only the call and select kinds return
			// true. Example: "SELECT" sets SQL_DML_SELECT and returns true, while "delete" sets
			// SQL_UNKNOWN and returns false.
			Boolean returnsResult;
						
			string verb = this.getVerb();

			if (this.isCallEscapeStatement())
			{
				returnsResult = true;
				type = SQL_DML_CALL;
			}
			else 
				if (string.Compare(verb, "select", true) == 0) 
				{
					returnsResult = true;
					type = SQL_DML_SELECT;
				}
				else
					if (string.Compare(verb, "create table", true) == 0) 
					{
						returnsResult = false;
						type = SQL_DDL_CREATE_TABLE;
					}
					else
						if (string.Compare(verb, "insert", true) == 0)
						{
							returnsResult = false;
							type = SQL_DML_INSERT_TABLE;
						}
						else
							if (string.Compare(verb, "update", true) == 0)
							{
								returnsResult = false;
								type = SQL_DML_UPDATE_TABLE;
							}
							else 
							{
								returnsResult = false;
								type = SQL_UNKNOWN;
							}

			return returnsResult;		
		}


		/// <summary>
		/// Returns -1 for anything but CREATE TABLE. Otherwise it rebuilds the holder list on every
		/// call and returns the element count from BaseSQLParenExpListManipulator, or 0 on an
		/// exception.
		/// </summary>
		internal int getCreateTableColumnSpecificationCount()
		{
			int count;

			if(this.getType() != SQL_DDL_CREATE_TABLE)
				count = -1;
			else
			{
				try 
				{
					this.createTableColumnSpecificationNodes = new ArrayList();
					count = this.getFirstTopLevelParenExpListCount(this.treeRoot, this.createTableColumnSpecificationNodes);
				}
				catch(Exception)
				{
					count = 0;
				}
			}

			return count;
		}

		/// <summary>
		/// Null before the count method has built the holder, for an index with no tokens, or on
		/// any exception.
		/// </summary>
		internal ArrayList getCreateTableColumnSpecification(int index)
		{
			ArrayList columnDef;

			try 
			{
				if (this.createTableColumnSpecificationNodes == null) 
				{
					columnDef = null;
				}
				else 
				{
					columnDef = this.getFirstTopLevelParenExpListElement(this.createTableColumnSpecificationNodes, index);
				}
			}
			catch(Exception)
			{
				columnDef = null;
			}

			return columnDef;
		}

		/// <summary>
		/// Does nothing before the count method has run, and ignores any exception from the splice.
		/// </summary>
		internal void setCreateTableColumnSpecification(int index, string newSpecification)
		{
			try 
			{
				if (this.createTableColumnSpecificationNodes != null) 
				{
					this.setFirstTopLevelParenExpListElement(this.createTableColumnSpecificationNodes,
						index,
						newSpecification);
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Adds a new manipulator to list and returns its count; the helpers below read only
		/// list[0], so a second call on the same list adds one they never use.
		/// </summary>
		internal int getFirstTopLevelParenExpListCount(BaseSQLTreeNode root,
				ArrayList list)
		{
			BaseSQLParenExpListManipulator m = new BaseSQLParenExpListManipulator();
			list.Add(m);
			return m.countElements(root);
		}

		internal int getFirstTopLevelParenExpListCount(ArrayList list)
		{
			return this.getFirstTopLevelParenExpListCount(this.treeRoot, list);
		}

		internal ArrayList getFirstTopLevelParenExpListElement(ArrayList list, int index)
		{
			BaseSQLListManipulator p = (BaseSQLListManipulator)list[0];
			return p.getElement(index);
		}	

		internal ArrayList getFirstTopLevelParenExpListElementNodes(ArrayList list, int index)
		{
			BaseSQLListManipulator p = (BaseSQLListManipulator)list[0];
			return p.getElementNodes(index);
		}	

		/// <summary>
		/// A space is appended to the replacement text before the manipulator parses and splices it
		/// in.
		/// </summary>
		internal void setFirstTopLevelParenExpListElement(ArrayList list, int index, string newElement)
		{
			BaseSQLListManipulator p = (BaseSQLListManipulator)list[0];
			p.setElement(index, (newElement + " "));
		}

		#region selectlist methods

		/// <summary>
		/// Joins each element's token values and puts ", " between elements. A non-SELECT counts
		/// -1, so the result is "". An element with no tokens makes getElement return null, the
		/// Count access throws, and null is returned.
		/// </summary>
		internal String getSelectList()
		{
			System.Text.StringBuilder selectList = new System.Text.StringBuilder();
			try
			{
				ArrayList columnSpecification = null;
				int numCols = this.getSelectColumnSpecificationCount();
				int sizeColumnSpecification;
				int i;
				for (i = 0; i < numCols; i++) 
				{
					columnSpecification = this.getSelectColumnSpecification(i);
					sizeColumnSpecification = columnSpecification.Count;
					int j;
					for (j = 0; j < sizeColumnSpecification; j++) 
					{
						selectList.Append((string)columnSpecification[j]);
					}
					if (i < numCols-1) selectList.Append(", ");
				}
			} 
			catch(Exception) 
			{
				return null;
			}
			return selectList.ToString();
		}

		/// <summary>
		/// Returns -1 for a non-SELECT; otherwise it replaces selectListManipulator with a fresh
		/// walk, so the count and element map match the current tree.
		/// </summary>
		internal int getSelectColumnSpecificationCount()
		{
			if (this.getType() != SQL_DML_SELECT) return -1;

			this.selectListManipulator = new BaseSQLListPartManipulator();
			return this.selectListManipulator.countElements(this.treeRoot);
		}

		/// <summary>
		/// Counts only when no manipulator exists yet; a non-SELECT then gets null.
		/// </summary>
		internal ArrayList getSelectColumnSpecification(int index)
		{
			if (this.selectListManipulator == null && this.getSelectColumnSpecificationCount() == -1) return null;

			return this.selectListManipulator.getElement(index);
		}

		/// <summary>
		/// The parsed text replaces the element's tokens from its first non-blank one to its last;
		/// a non-SELECT is ignored.
		/// </summary>
		internal void setSelectColumnSpecification(int index, string newSpecification)
		{
			if (this.selectListManipulator == null && this.getSelectColumnSpecificationCount() == -1) return;

			this.selectListManipulator.setElement(index, (newSpecification + " "));
		}

		/// <summary>
		/// Compares whole tokens ignoring case, so the value must equal one token exactly.
		/// </summary>
		internal bool selectColumnSpecificationContainsValue(ArrayList columnSpecification, string value)
		{
			int size = columnSpecification.Count;
			for (int i = 0; i < size; i++) 
			{
				string col = (string)columnSpecification[i];
				if (string.Compare(value, col,true) == 0) return true;
			}
			return false;
		}

		/// <summary>
		/// Matches by node type rather than text, so the list must hold tree nodes such as
		/// getElementNodes returns.
		/// </summary>
		internal bool selectColumnSpecificationContainsNode(ArrayList columnSpecification, int nodeType)
		{
			int size = columnSpecification.Count;
			for (int i = 0; i < size; i++) 
			{
				if (nodeType == ((BaseSQLTreeNode)columnSpecification[i]).Type) return true;
			}
			return false;
		}

		#endregion

		/// <summary>
		/// Concatenates non-null node values and stops before the first node whose value equals
		/// delimitor; a null delimitor takes every node. Example: nodes "a", " ", "=", " ", "?"
		/// with "=" give "a ".
		/// </summary>
		internal string buildFromParts(ArrayList parts, string delimitor)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int partsSize = parts.Count;
			BaseSQLTreeNode node = null;
			for (int i = 0; i < partsSize; i++) 
			{
				node = (BaseSQLTreeNode)parts[i];
				if (node.Value != null) 
				{
					if (delimitor != null && delimitor.Equals(node.Value)) {						
						break;
					}
					sb.Append(node.Value);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Rebuilds a dotted table name from the tokens after FROM. It is null for a non-SELECT,
		/// when there are no tokens, or when any token starts with ','. Positions of the parity
		/// startPos must start with '.' or ':', and the first one that does not stops the
		/// appending. Example: "S", ".T" give "S.T", while "A", "B" give "A".
		/// </summary>
		internal string getSingleTableFromSpecification()
		{
			string tableName = null;
			if (this.getType() == SQL_DML_SELECT)
			{
				BaseSQLFromSpecificationGenerator fsg = new BaseSQLFromSpecificationGenerator();
				fsg.generate(this.treeRoot);
				int count = fsg.getSpecificationObjectCount();
				if (count > 0)
				{
					tableName = "";
					bool isValid = true;
					int startPos = 1;
					for (int i = 0; i < count; i++)
					{
						string s = fsg.getSpecificationObject(i);
						char firstChar = s[0];
						if (i % 2 == 0)
							if (firstChar == '.' || firstChar == ':')
								startPos = 0;
						if (i % 2 == startPos && firstChar != '.' && firstChar != ':')
							isValid = false;
						if (firstChar == ',')
						{
							tableName = null;
							break;
						}
						
						if (isValid) tableName += s;
					}
				}
			}
			return tableName;
		}

		/// <summary>
		/// This method will look anywhere within the SELECT to see if a given node type
		/// exists within it.
		/// </summary>
		internal bool lookForSelectNodeType(int nodeType)
		{
			// False for a non-SELECT or when the search throws; otherwise true if a node of
			// nodeType exists anywhere in the tree.
			bool isFound = false;

			if (this.getType() == SQL_DML_SELECT)
			{
				BaseSQLTreeNodeSearch s = new BaseSQLTreeNodeSearch();

				try
				{
					if (s.search(this.treeRoot, nodeType) != null) isFound = true;
				}
				catch(Exception)
				{
				}
			}
			return isFound;
		}

		internal bool hasForReadOnly()
		{
			return hasReadOnly;
		}

		internal void hasForReadOnly (bool hasReadOnly)
		{
			this.hasReadOnly = hasReadOnly;
		}

		internal bool hasForUpdate()
		{
			return this.m_hasForUpdate;
		}

		internal void hasForUpdate (bool hasForUpdate)
		{
			this.m_hasForUpdate = hasForUpdate;
		}

		/// <summary>
		/// This check and hasHaving, hasSetOperation and hasOrderBy each search a SELECT tree for
		/// one node type and are false for any other statement kind.
		/// </summary>
		internal bool hasGroupBy()
		{
			return this.lookForSelectNodeType(1010);
		}

		/// <summary>
		/// SELECT and UPDATE search the tree for a type-1009 node, and CREATE TABLE and CALL give
		/// false. INSERT and unknown kinds fall back to a lowercase substring test of the raw text,
		/// so "INSERT INTO t SELECT * FROM u WHERE x = 1" is true.
		/// </summary>
		internal bool hasWhereClause()
		{
			bool b_hasWhere = false;

			switch(this.getType())
			{
				case SQL_DML_SELECT:
				case SQL_DML_UPDATE_TABLE:
					BaseSQLTreeNodeSearch s = new BaseSQLTreeNodeSearch();
					try
					{
						if (s.search(this.treeRoot, 1009) != null) b_hasWhere = true;
					}
					catch(Exception) {}
					break;
				case SQL_DDL_CREATE_TABLE:
				case SQL_DML_CALL:
					b_hasWhere = false;
					break;
				case SQL_UNKNOWN:
				case SQL_DML_INSERT_TABLE:
					b_hasWhere = (this.originalSQL.ToLower().IndexOf("where") == -1) ? false : true;
					break;
			}

			return b_hasWhere;
		}

		internal bool hasHaving()
		{
			return this.lookForSelectNodeType(1013);
		}

		internal bool hasSetOperation()
		{
			return this.lookForSelectNodeType(1011);
		}

		internal bool hasOrderBy()
		{
			return this.lookForSelectNodeType(1012);
		}

		/// <summary>
		/// True when any select element has a token equal, ignoring case, to one of functions, or a
		/// "?" token. Null functions, an empty array or a non-SELECT give false, because the "?"
		/// test runs inside the function loop.
		/// </summary>
		internal bool hasAggregateOrParameterInSelectList(string[] functions)
		{
			bool found = false;
			if (functions == null) return found;

			int numelements = this.getSelectColumnSpecificationCount();
			ArrayList columnSpecification;
			for (int i = 0; i < numelements; i++) 
			{
				columnSpecification = this.getSelectColumnSpecification(i);
				for (int j = 0; j < functions.Length; j++) 
				{
					if (this.selectColumnSpecificationContainsValue(columnSpecification, functions[j])) return true;
					if (this.selectColumnSpecificationContainsValue(columnSpecification, "?")) return true;
				}
			}
			return found;
		}

		// checks if first specification is 'DISTINCT' - used for DESCRIBE decicion
		internal bool hasSelectDistinct()
		{
			// Looks only at element 0 for a DISTINCT token; no elements, or a non-SELECT with its
			// count of -1, gives false.
			int size = this.getSelectColumnSpecificationCount();
			ArrayList columnSpecification;
			if (size > 0) 
			{
				columnSpecification = this.getSelectColumnSpecification(0);
				if (this.selectColumnSpecificationContainsValue(columnSpecification, "DISTINCT") == true) return true;
			}
			return false;
		}

		/// <summary>
		/// Both scans run on the raw text before parsing, to choose the parse level.
		/// </summary>
		private bool containsParameterMarker()
		{
			if (this.originalSQL.IndexOf('?') == -1) return false;
            return true;
		}

		private bool containsEscape()
		{
			if (this.originalSQL.IndexOf('{') == -1) return false;
			return true;
		}

		/// <summary>
		/// Hands the whole tree to the predicate processor, with no type check made here.
		/// </summary>
		internal ArrayList getPredicateParamColumnDefinitions()
		{
			BaseSQLPredicateParamProcessor sqlPredicateParamProcessor = new BaseSQLPredicateParamProcessor();
			return sqlPredicateParamProcessor.getDescribeSelectStatements(this.treeRoot);
		}

		/// <summary>
		/// Walk the tree rates the list of table references.  Generate the tableInfo if necessary
		/// </summary>
		internal ArrayList getSelectTables()
		{
			// For a SELECT without table information, a temporary instance reparses the text with
			// TABLES|FULL. Each entry then becomes a BaseSQLTableReference built from the values
			// of the name node's children and the optional correlation node. The result is null
			// for a non-SELECT, when no tables are found, or on any exception.
			try
			{
				if (this.getType() == SQL_DML_SELECT)
				{
					if (this.tableInfo == null)
					{
						BaseSQL sql = new BaseSQL(this, BaseSQL.PROCESS_TABLES | BaseSQL.PROCESS_FULL);
						this.tableInfo = sql.tableInfo;
					}

					if(this.tableInfo != null && this.tableInfo.Count > 0)
					{
						ArrayList tables = new ArrayList();

						int size = this.tableInfo.Count;
						for(int i = 0; i < size; i++)
						{
							BaseSQLTableReference reference = new BaseSQLTableReference();

							BaseSQLTreeNode nameNode = (BaseSQLTreeNode)((object[])this.tableInfo[i])[0];
							nameNode = nameNode.LeftMostChild;
							while (nameNode != null)
							{
								reference.addPart(nameNode.Value);
								nameNode = nameNode.RightSibling;
							}

							nameNode = (BaseSQLTreeNode)((object[])this.tableInfo[i])[1];
							if (nameNode != null)
							{
								reference.setCorrelation(nameNode.Value);
							}

							tables.Add(reference);
						}

						return tables;
					}
					else
					{
						return null;
					}
				}
			}
			catch(Exception)
			{
			}

			return null;
		}		

		/// <summary>
		/// Retrieves an array of column references
		/// </summary>
		internal BaseSQLColumnSpecification[] getSelectColumns() 
		{
			// Wraps each select element's token value list in a BaseSQLColumnSpecification; null
			// for a non-SELECT, zero elements or any exception.
			try
			{
				if (this.getType() == SQL_DML_SELECT)
				{
					int numberOfColumns = this.getSelectColumnSpecificationCount();

					if(numberOfColumns > 0)
					{
						BaseSQLColumnSpecification[] columns = new BaseSQLColumnSpecification[numberOfColumns];

						for(int i = 0; i < numberOfColumns; i++)
						{
							columns[i] = new BaseSQLColumnSpecification(this.getSelectColumnSpecification(i));
						}

						return columns;
					}
				}
			}
			catch(Exception)
			{
			}

			return null;
		}		

		/// <summary>
		/// -1 when no translator is set, otherwise the translator's value.
		/// </summary>
		internal int RowSetSize {
			get {
				int rowSetSize = -1;
				if (this.escapeTranslator != null) {
					rowSetSize = escapeTranslator.RowSetSize;
				}
				return rowSetSize;
			}
		}

	}

	#endregion
}
