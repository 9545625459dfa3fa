/*
 * Holds one SQL text with its token tree and answers questions about it: statement kind, parameter
 * marker tokens, select-list groups, table name, clause presence, and the text tied to the n-th
 * marker group in UPDATE and INSERT. Each constructor except the embedded one runs Parse. Parse
 * tokenizes with flags taken from buildFlags and from the text, and lets PlaceholderReplacer
 * rewrite the tree when the text has '{' and a renderer is set. It then classifies the statement
 * and collects marker tokens, except for CREATE TABLE and DDL. Queries walk rootToken with
 * visitors and cache some results in fields.
 */
using System;
using System.Collections;
using System.Text;

namespace Formula.Parser
{
    /// <summary>
    /// LanguageParsing class contains methods for manupulating and checking
    /// input SQL language string.
    /// </summary>
    internal sealed class SqlStatement
    {
        internal const string RevisionId = "$Revision:   1.30.4.0  $";
        private string sqlText;
        private bool isCommitted;
        private bool isFlagged;
        internal MiviTra.Common.SqlClauseRenderer context;
        /// <summary>
        /// Flag bits. Tokenize passes on only FlagFour, FlagEight and FlagSixteen, and both the
        /// (statement, int) constructor and MoveNextBatch overwrite this before parsing.
        /// </summary>
        private int buildFlags;
        private bool emptyIsNull;
        private char quoteEscapeChar;
        /// <summary>
        /// A Kind* value set by ClassifyStatement on every parse; KindNone and KindOther are both
        /// 0.
        /// </summary>
        private int statementKind;
        private SqlToken rootToken;
        /// <summary>
        /// Holds one FunctionArgumentCounter at index 0 once CollectTableColumns has run; null
        /// before that.
        /// </summary>
        private ArrayList tableColumns;
        /// <summary>
        /// Splitter shared by CountArgumentGroups, GetArgumentGroup and SetArgumentText.
        /// CountArgumentGroups replaces it on each call, and AssignParameters leaves it null.
        /// </summary>
        private CommaSeparatedList columnList;
        internal const int KindNone = 0;
        internal const int FlagOne = 1;
        internal const int FlagTwo = 2;
        internal const int FlagFour = 4;
        internal const int FlagEight = 8;
        internal const int FlagSixteen = 16;
        private bool hasEscapeBrace;
        private bool hasParameterMarker;
        private bool isEmbedded;
        internal const int KindOther = 0;
        internal const int KindSelect = 1;
        internal const int KindCreateTable = 2;
        internal const int KindSpecial = 3;
        internal const int KindInsert = 4;
        internal const int KindUpdate = 5;
        internal const int KindDelete = 6;
        internal const int KindDdl = 7;
        private ArrayList batchRows;
        private int batchIndex;
        /// <summary>
        /// These four are set only through their setters. GetLimitText reads limitNode, the INSERT
        /// branch of GetValueAt reads startNode and endNode, and its UPDATE branch reads
        /// offsetNode.
        /// </summary>
        private SqlToken limitNode;
        private SqlToken startNode;
        private SqlToken endNode;
        private SqlToken offsetNode;
        /// <summary>
        /// Each group list holds one FunctionArgumentCounter at index 0, built on first use by
        /// GetValueAt; the matching count is the number that counter reported.
        /// </summary>
        private ArrayList startNodeGroups;
        private int startNodeCount;
        private ArrayList endNodeGroups;
        private int endNodeCount;
        /// <summary>
        /// Splitter over offsetNode and its group count, built on first use by the UPDATE branch of
        /// GetValueAt.
        /// </summary>
        private CommaSeparatedList offsetList;
        private int offsetCount;
        /// <summary>
        /// Marker tokens in visit order from CollectColumns; entry i is the i-th marker.
        /// </summary>
        private ArrayList parameterTokens;
        private string lowerText;
        /// <summary>
        /// Copied from the tokenizer after each parse. Each entry is an object[] whose slots 0 and
        /// 1 hold tokens read by GetAliasPairs.
        /// </summary>
        private ArrayList aliasEntries;
        private SqlDialect dialect;
        /// <summary>
        /// Marker texts copied by CacheColumnNames. Once this is non-null, GetColumnText answers
        /// from it rather than from the tokens.
        /// </summary>
        private string[] cachedColumnNames;
        /// <summary>
        /// One queued text for MoveNextBatch; Position is loaded into buildFlags when the row is
        /// parsed.
        /// </summary>
        private class BatchRow
        {
            internal string Text;
            internal int Position;
            public BatchRow() { }
        }
        // misc library functions
        internal SqlStatement(string str, int constructFlag, char dblQuoteEscChar,
            bool emptyStringIsNull, MiviTra.Common.SqlClauseRenderer outputMsgHndlr, SqlDialect parseIdt)
        {
            sqlText = str;
            buildFlags = constructFlag;
            quoteEscapeChar = dblQuoteEscChar;
            emptyIsNull = emptyStringIsNull;
            context = outputMsgHndlr;
            dialect = parseIdt;
            // Parsing runs inside the constructor, so the kind and marker tokens are ready on
            // return. The renderer must already be in context for brace rewriting to happen.
            Parse();
        }

        /// <summary>
        /// Copies the settings of another statement, but not its tree, batch rows or cached lists.
        /// </summary>
        internal SqlStatement(string str, SqlStatement LanguageParsingClass)
        {
            sqlText = str;
            buildFlags = LanguageParsingClass.buildFlags;
            quoteEscapeChar = LanguageParsingClass.quoteEscapeChar;
            emptyIsNull = LanguageParsingClass.emptyIsNull;
            context = LanguageParsingClass.context;
            dialect = LanguageParsingClass.dialect;
            Parse();
        }

        /// <summary>
        /// Re-parses the other statement's text with the int as build flags. GetAliasPairs uses
        /// this with 20 (FlagSixteen | FlagFour) to obtain alias entries.
        /// </summary>
        internal SqlStatement(SqlStatement LanguageParsingClass, int startIndex)
        {
            sqlText = LanguageParsingClass.sqlText;
            buildFlags = startIndex;
            quoteEscapeChar = LanguageParsingClass.quoteEscapeChar;
            emptyIsNull = LanguageParsingClass.emptyIsNull;
            context = LanguageParsingClass.context;
            dialect = LanguageParsingClass.dialect;
            Parse();
        }

        /// <summary>
        /// Leaves the text and tree unset and does not call Parse, so rootToken stays null until
        /// MoveNextBatch parses a queued row.
        /// </summary>
        internal SqlStatement(char dblQuoteEscChar, bool emptyStringIsNull, MiviTra.Common.SqlClauseRenderer outputMsgHndlr, SqlDialect parseIdt)
        {
            quoteEscapeChar = dblQuoteEscChar;
            emptyIsNull = emptyStringIsNull;
            context = outputMsgHndlr;
            dialect = parseIdt;
            isEmbedded = true;
        }

        // *******************
        // overloaded simple methods
        // *******************

        internal MiviTra.Common.SqlClauseRenderer GetContext()
        {
            return context;
        }

        internal void SetContext(MiviTra.Common.SqlClauseRenderer outputMsgHndlr)
        {
            context = outputMsgHndlr;
        }

        /// <summary>
        /// No visitor is registered through method_0 before this walk, unlike the other walks here.
        /// </summary>
        internal void WalkRoot()
        {
            TreeWalker LanguageParsingPreOrderTreeWalkerClass = new TreeWalker();
            LanguageParsingPreOrderTreeWalkerClass.method_2(rootToken);
        }

        // *******************
        // main parser - only does first step of parsing (tokenizing)
        // *******************

        private void Parse()
        {
            // Order matters. Tokenize sets hasEscapeBrace and hasParameterMarker, and the rewrite
            // changes the tree before ClassifyStatement reads its leading text. CountColumns needs
            // statementKind in order to skip CREATE TABLE and DDL.
            Tokenize();
            if (context != null && hasEscapeBrace)
            {
                PlaceholderReplacer LanguageParsingTransformerClass = new PlaceholderReplacer(dialect);
                LanguageParsingTransformerClass.Apply(rootToken, context);
            }
            // determine the type of the language string
            ClassifyStatement();
            if (hasParameterMarker) CountColumns();
        }

        // ***********************************
        // rescan methods
        // First step in parsing
        // ***********************************

        internal bool MoveNextBatch()
        {
            bool nextRecaned = false;
            // Each call consumes one row: its text and Position replace sqlText and buildFlags,
            // the statement is re-parsed, and batchIndex advances. With no rows left, nothing
            // changes.
            if (batchRows != null && batchIndex < batchRows.Count)
            {
                BatchRow row = (BatchRow)batchRows[batchIndex];
                sqlText = row.Text;
                buildFlags = row.Position;
                // parse step 1 - produce Lexical Token tree
                Parse();
                batchIndex++;
            }
            return nextRecaned;
        }

        internal bool IsEmbeddedStatement()
        {
            return isEmbedded;
        }

        internal int GetBatchCount()
        {
            return batchRows.Count;
        }

        internal void AddBatchRow(string statement, int offset)
        {
            // MoveNextBatch parses the rows in the order they were added.
            if (batchRows == null) batchRows = new ArrayList();
            BatchRow pair = new BatchRow();
            pair.Text = statement;
            pair.Position = offset;
            batchRows.Add(pair);
        }

        internal void ClearBatch()
        {
            // Resets the cursor so MoveNextBatch starts at the first row added afterwards.
            batchRows.Clear();
            batchIndex = 0;
        }

        // *********************
        // get the original unparsed SQL language string
        // *********************

        internal string GetSqlText()
        {
            return sqlText;
        }

        //***********************
        // gets the leading keyword(s) of the SQL language string;
        // returns an empty string when it cannot be read
        //***********************
        internal string GetFirstToken()
        {
            string ddString;
            try
            {
                TokenTextReader converterClass = new TokenTextReader();
                ddString = converterClass.method_0(rootToken, true);
            }
            catch (Exception)
            {
                // Any reader failure gives an empty string, which ClassifyStatement turns into
                // KindOther.
                return "";
            }
            return ddString;
        }

        // *********************
        // Gets the identifier of the SQL language.
        // *********************

        internal int GetStatementKind()
        {
            return statementKind;
        }

        //***********************
        // determine if the input SQL string is a CALL escape syntax:
        //     e.g. {CALL procname(?, "vc22str")}
        //***********************
        internal bool HasSingleSubquery()
        {
            bool returnValue = false;
            // Answered only when FlagFour is in buildFlags and the root is kind 1001; otherwise
            // the result is false.
            if ((buildFlags & SqlStatement.FlagFour) != 0)
            {
                SqlToken token = rootToken;
                if (token.method_0() == 1001)
                {
                    token = token.method_16();
                    int numRecognizedBrace = 0;
                    // Scans the root's children (method_16, then method_17). A second kind-1002
                    // child gives false, and so does one whose method_16 token exists and is not
                    // kind 1004.
                    for (; token != null; token = token.method_17())
                    {
                        if (token.method_0() == 1002)
                        {
                              if (++numRecognizedBrace > 1) return false;
                              if (token.method_16() != null &&
                                    token.method_16().method_0() != 1004)
                                  return false;
                        }
                    }
                    // Reached with zero or one acceptable kind-1002 child, so a root without any
                    // such child also gives true.
                    return true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Checks one fixed chain through method_16: root kind 1001, then 1002, then 1006, then
        /// 8210 or 8209. Only the first token at each level is examined.
        /// </summary>
        private bool IsCallSyntax()
        {
            SqlToken tokenTemp = rootToken;
            if (tokenTemp.method_0() == 1001)
            {
                tokenTemp = tokenTemp.method_16();
                if (tokenTemp.method_0() == 1002)
                {
                    tokenTemp = tokenTemp.method_16();
                    if (tokenTemp.method_0() == 1006)
                    {
                        tokenTemp = tokenTemp.method_16();
                        if (tokenTemp.method_0() == 8210 ||
                            tokenTemp.method_0() == 8209)
                            return true;
                    }
                }
            }
            return false;
        }

        //***********************
        // gets the SQL language string in a reconstructed form
        //***********************
        internal string GetDisplayText()
        {
            string strCall;
            try
            {
                TokenTextReader converterClass = new TokenTextReader();
                // Uses the same reader as GetFirstToken but with false, giving the text of the
                // whole tree; failures give an empty string.
                strCall = converterClass.method_0(rootToken, false);
            }
            catch (Exception)
            {
                return "";
            }
            return strCall;
        }

        //***********************
        // writes the SQL language string in a reconstructed form
        //***********************
        internal void WriteTo(SourceReader ddConnection, Encoding charset)
        {
            // Unlike GetDisplayText, reader exceptions are not caught here.
            TokenTextReader converterClass = new TokenTextReader();
            converterClass.method_1(rootToken, ddConnection, charset);
        }

        //***********************
        // gets the first clause of a select statement
        //***********************
        internal string GetFirstClause()
        {

            if (GetStatementKind() == SqlStatement.KindSelect)
            {
                TokenTextReader converterClass = new TokenTextReader();
                string proc = converterClass.method_2(rootToken);
                return proc;
            }
            else
            {
                return null;
            }
        }
        // ********************************
        // rescan methods 
        // ********************************

        internal void AssignParameters(string offset)
        {
            // Split inserts the offset text at each kind-1014 token. The splitter is then dropped,
            // which also clears any select-list splitter that CountArgumentGroups cached in the
            // same field.
            columnList = new CommaSeparatedList(dialect);
            columnList.Split(rootToken, offset);
            columnList = null;
        }

        internal void SetLimitNode(SqlToken listOfCols)
        {
            limitNode = listOfCols;
        }

        internal void SetEndNode(SqlToken listOfVals)
        {
            endNode = listOfVals;
        }

        internal void SetStartNode(SqlToken listOfCols)
        {
            startNode = listOfCols;
        }

        internal void SetOffsetNode(SqlToken listOfVals)
        {
            offsetNode = listOfVals;
        }

        internal string GetLimitText()
        {
            // Null when limitNode is unset or the reader throws.
            string ddTableName = null;
            try
            {
                if (limitNode != null)
                {
                    TokenTextReader converterClass = new TokenTextReader();
                    ddTableName = converterClass.method_0(limitNode, false);
                }
            }
            catch (Exception)
            {
                // do nothing; returns null
            }
            return ddTableName;
        }

        internal string GetValueAt(int index)
        {
            try
            {
                // For UPDATE, index is 1-based and counts only the groups of offsetNode that
                // contain a kind-1018 token; the result is that group's text before its '=' token.
                // E.g. with three groups where only the first and third hold kind-1018 tokens,
                // index 2 skips the second group and returns the third group's text up to '='.
                if (statementKind == SqlStatement.KindUpdate)
                {
                    // handle UPDATE statement
                    if (offsetNode != null && offsetList == null)
                    {
                        offsetList = new CommaSeparatedList(dialect);
                        offsetCount = offsetList.CountGroups(offsetNode);
                    }
                    if (index <= offsetCount)
                    {
                        // need to find out the element corresponding to the number of Ps,
                        // but exclude the rhs which is set by the subQuery
                        int numRecognizedPs = 0;
                        ArrayList al = null;
                        int el = 0;
                        // al is cleared after each group until the index-th marker group is
                        // reached, so al is non-null after the loop only on success. Index 0 never
                        // enters the loop and gives null.
                        while (numRecognizedPs < index && el < offsetCount)
                        {
                            al = offsetList.GetNodes(el);
                            if (ContainsKind(al, 1018)) numRecognizedPs++;
                            el++;
                            if (numRecognizedPs < index) al = null;
                        }
                        if (al != null)
                        {
                            return JoinText(al, "=");
                        }
                    }
                }
                else if (statementKind == SqlStatement.KindInsert && endNode != null)
                {
                    // handle INSERT statement
                    if (startNodeGroups == null)
                    {
                        // For INSERT, both group lists are built once and reused, and startNode
                        // groups are paired by position with endNode groups.
                        startNodeGroups = new ArrayList();
                        startNodeCount = CollectNodes(startNode, startNodeGroups);
                    }
                    if (endNodeGroups == null)
                    {
                        endNodeGroups = new ArrayList();
                        endNodeCount = CollectNodes(endNode, endNodeGroups);
                    }
                    // this logic is specifically used to handle multiple insert value lists.
                    ArrayList al = null;
                    int i = 0;
                    int numRecognizedPs = 0;
                    // there are multiple rows of value lists
                    if (index <= endNodeCount)
                    {
                        // Finds the endNode group that holds the index-th kind-1018 token. i ends
                        // one past that group's position, and a missing group gives null.
                        while (numRecognizedPs < index)
                        {
                            al = GetNodesByKey(endNodeGroups, i++);
                            if (al == null) return null;
                            if (ContainsKind(al, 1018)) numRecognizedPs++;
                        }
                    }
                    // handle 'insert into table default' case
                    if (i == 0)
                    {
                        // found out that the InsertDirect statement is produced through InsertSimple statement
                        return null;
                    }
                    else
                    {
                        // With index 0 or above endNodeCount, i stays 0 and the result is null.
                        // When i exceeds the startNode group count, the 1-based position is
                        // returned as text. E.g. if only the second and third value groups hold
                        // kind-1018 tokens, index 1 gives i = 2 and returns the text of start
                        // group 1; with a single start group it returns '2'.
                        if (i > startNodeCount)
                        {
                            // we know that # of cols specified is less than # of value lists,
                            // return the matching col name
                            return i.ToString();
                        }
                        else
                        {
                            al = GetNodesByKey(startNodeGroups, i - 1);
                            return JoinText(al, null);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // do nothing; return null
            }
            return null;
        }

        // ***************************
        // This parsing method produces the LanguageParsing Parse tree from input statement
        // ***************************
        private void Tokenize()
        {
            TokenBuilder tokenGeneratorClass = null;
            int bitExFlag = 0;
            // Checks to see if input statment is query escape syntax
            hasParameterMarker = ContainsParameterMarker(sqlText, dialect);
            // Checks to see if stament has the JDBC CALL syntax: { ..... }
            hasEscapeBrace = HasEscapeBrace();
            // Only FlagFour, FlagEight and FlagSixteen pass from buildFlags; FlagOne and FlagTwo
            // are derived from the text.
            if ((buildFlags & SqlStatement.FlagFour) != 0) bitExFlag |= SqlStatement.FlagFour;
            if ((buildFlags & SqlStatement.FlagEight) != 0) bitExFlag |= SqlStatement.FlagEight;
            if ((buildFlags & SqlStatement.FlagSixteen) != 0) bitExFlag |= SqlStatement.FlagSixteen;
            if (hasParameterMarker) bitExFlag |= SqlStatement.FlagOne;
            // FlagTwo needs a '{' in the text and either FlagFour or FlagTwo in buildFlags. E.g.
            // buildFlags 2 and text '{call p(?)}', under a dialect in neither group, give 1 | 2 =
            // 3.
            if (hasEscapeBrace)
                if ((buildFlags & SqlStatement.FlagFour) != 0 || (buildFlags & SqlStatement.FlagTwo) != 0)
                    bitExFlag |= SqlStatement.FlagTwo;
            // Create parse tree with optional build flags, and optional outMsgHndlr flags
            tokenGeneratorClass = new TokenBuilder(context, bitExFlag, emptyIsNull, dialect);
            // Modify the Lex. scanner here...
            tokenGeneratorClass.method_0(this);
            rootToken = tokenGeneratorClass.method_1(sqlText, '"');
            // Read later by GetAliasPairs; if this is null, GetAliasPairs re-parses.
            aliasEntries = tokenGeneratorClass.arrayList_0;
        }

        // **************************
        // Return the number of input parameters in the input SQL language string
        // **************************
        internal int CountColumns()
        {
            return CollectColumns(dialect);
        }

        // **************************
        // return the numbers of input params in a SQL language string based on specified parser type
        // **************************
        internal int CollectColumns(SqlDialect parser_idt)
        {
            // Returns 0 without walking when no marker character was seen or the kind is CREATE
            // TABLE or DDL; in that case parameterTokens is left as it was.
            if (!hasParameterMarker || statementKind == SqlStatement.KindCreateTable || statementKind == SqlStatement.KindDdl) return 0;

            // The marker kind follows the argument, which may differ from the statement's own
            // dialect.
            NodeCollector getInputParamClass = new NodeCollector(parser_idt);
            parameterTokens = getInputParamClass.CollectMatches(rootToken);
            return parameterTokens.Count;
        }

        public int CountSubqueries()
        {
            int num = 0;
            // Counts only the root's direct children (method_16, then method_17) that are of kind
            // 1002.
            for (SqlToken token = rootToken.method_16(); token != null; token = token.method_17())
                if (token.method_0() == 1002) num++;
            return num;
        }

        // *************************
        // set a token to a new value
        // added check to see if result Array is null
        // bugid: 37281
        // *************************
        internal void SetColumnText(int selectedElement, string newToken)
        {
            if (parameterTokens != null || selectedElement < 0)
                ((SqlToken)parameterTokens[selectedElement]).method_3(newToken);
        }

        internal string GetColumnText(int selectedElement)
        {
            // After CacheColumnNames, answers come from the snapshot, so later SetColumnText
            // changes to the tokens are not seen here.
            if (cachedColumnNames == null)
                return ((SqlToken)parameterTokens[selectedElement]).method_2();
            else
                return cachedColumnNames[selectedElement];
        }

        internal void CacheColumnNames()
        {
            // CountColumns re-walks the tree and refreshes parameterTokens before copying. With no
            // markers, any earlier snapshot stays.
            int numInputParam = CountColumns();
            if (numInputParam > 0)
            {
                cachedColumnNames = new string[numInputParam];
                for (int i = 0; i < numInputParam; i++)
                    cachedColumnNames[i] = ((SqlToken)parameterTokens[i]).method_2();
            }
        }

        internal string GetColumnAlias(int selectedElement)
        {
            string parameter = null;
            if (CountColumns() > 0)
            {
                SqlToken tokenTemp = (SqlToken)parameterTokens[selectedElement];
                // CountColumns above refreshes parameterTokens first. From the marker, the chain
                // follows method_18 and skips kind-1020 tokens; the first other token's text is
                // the alias, or null if the chain ends.
                tokenTemp = tokenTemp.method_18();
                // added this while loop to filter out other tokens linked to it
                // bugid: 37354
                while (tokenTemp != null && tokenTemp.method_0() == 1020)
                    tokenTemp = tokenTemp.method_18();
                if (tokenTemp != null) parameter = tokenTemp.method_2();
            }
            return parameter;
        }

        // **********************
        // determine the SQL language type of a statement
        // **********************

        internal bool ClassifyStatement()
        {
    	    bool supported;	// If the input statment is supported
            string strLanguage = GetFirstToken();
            // lowerText keeps this lower-cased text for LowerText(). The call-shape test below
            // comes before every keyword test, so a matching tree is KindSpecial whatever its
            // leading text.
            lowerText = strLanguage.ToLower();
            // check for call syntax
            if (IsCallSyntax())
            {
                supported = true;
                statementKind = SqlStatement.KindSpecial;		// mark as a PROCEDURE
            }
            else if (( lowerText.Equals("select") ||
                       lowerText.Equals("with") ||
                       lowerText.Equals("xquery")
                     )) 
            {
               supported = true;
               statementKind = SqlStatement.KindSelect; 		// mark as a SELECT statement
            }
            else if (lowerText.Equals("insert"))
            {
                supported = false;
                statementKind = SqlStatement.KindInsert; 	// mark as an INSERT statement
            }
            else if (lowerText.Equals("update"))
            {
                supported = false;
                statementKind = SqlStatement.KindUpdate; 	// mark as an UPDATE statement
            }
            else if (lowerText.Equals("delete"))
            {
                supported = false;
                statementKind = SqlStatement.KindDelete; 	// mark as a DELETE statement
            }
            else if (lowerText.Equals("create table"))
            {
                // The exact 'create table' test precedes the StartsWith tests, so only other forms
                // such as 'create index' fall to KindDdl.
                supported = false;
                statementKind = SqlStatement.KindCreateTable;		// mark as a CREATE TABLE statement
            }
            else if ( lowerText.StartsWith("create") || 
                      lowerText.StartsWith("alter") ||
                      lowerText.StartsWith("drop")
                    ) 
            {
               supported = false;
               statementKind = SqlStatement.KindDdl; 		// mark as a DDL statement
            }
            else 
            {
               supported = false;
               statementKind = SqlStatement.KindOther; 		// mark as a UNRECOGNIZED statement
            }
            // Only the call shape and select/with/xquery report true; the kind is stored in every
            // case.
            return supported;
        }

        // ***********************
        // analyze the create table statement
        // ***********************
        internal int CollectTableColumns()
        {
            // Returns -1 for other kinds and 0 if the walk throws; each call starts a fresh list.
            if (GetStatementKind() != SqlStatement.KindCreateTable) return -1;
            try
            {
                tableColumns = new ArrayList();
                return CollectNodes(rootToken, tableColumns);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        internal ArrayList GetTableColumnRow(int inx)
        {
            try
            {
                // Null until CollectTableColumns has run, and null on failure.
                if (tableColumns == null) return null;
                return GetValuesByKey(tableColumns, inx);
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal void SetTableColumnName(int inx, string newToken)
        {
            try
            {
                // SetValueByKey appends a space to newToken; failures are swallowed.
                if (tableColumns != null) SetValueByKey(tableColumns, inx, newToken);
            }
            catch (Exception)
            {
            }
        }

        internal int CollectNodes(SqlToken nodePtr, ArrayList EheaderListStruct)
        {
            // The *ByKey helpers read index 0 of the list, which is the counter added by the first
            // CollectNodes call on it.
            FunctionArgumentCounter analyzeHeaderTreeWalkerClass = new FunctionArgumentCounter(dialect);
            EheaderListStruct.Add(analyzeHeaderTreeWalkerClass);
            return analyzeHeaderTreeWalkerClass.CountArguments(nodePtr);
        }

        internal int CollectRootNodes(ArrayList EheaderListStruct)
        {
            return CollectNodes(rootToken, EheaderListStruct);
        }

        internal ArrayList GetValuesByKey(ArrayList EheaderListStruct, int inx)
        {
            GroupedTokens preOrderTreekWalkerClass = (GroupedTokens)EheaderListStruct[0];
            return preOrderTreekWalkerClass.GetValues(inx);
        }

        internal ArrayList GetNodesByKey(ArrayList EheaderListStruct, int inx)
        {
            GroupedTokens preOrderTreekWalkerClass = (GroupedTokens)EheaderListStruct[0];
            return preOrderTreekWalkerClass.GetNodes(inx);
        }

        internal void SetValueByKey(ArrayList EheaderListStruct, int inx, string newToken)
        {
            GroupedTokens preOrderTreekWalkerClass = (GroupedTokens)EheaderListStruct[0];
            preOrderTreekWalkerClass.ReplaceValue(inx, newToken + " ");
        }

        //**************************
        // joins the column groups of the select list, separated by commas
        //**************************
        internal string JoinColumns()
        {
            StringBuilder str = new StringBuilder();
            try
            {
                // Group texts are concatenated and the groups are joined by ', '; e.g. groups [a]
                // and [b, ' ', x] give 'a, b x'. A non-SELECT statement gives -1 groups and an
                // empty string. Any exception, such as an empty group whose list is null, gives
                // null.
                int noHeader = CountArgumentGroups();
                for (int i = 0; i < noHeader; i++)
                {
                    ArrayList vList = GetArgumentGroup(i);
                    int vListItems = vList.Count;
                    for (int j = 0; j < vListItems; j++) str.Append((String)vList[j]);
                    if (i < noHeader - 1) str.Append(", ");
                }
            }
            catch (Exception)
            {
                return null;
            }
            return str.ToString();
        }

        internal int CountArgumentGroups()
        {
            if (GetStatementKind() != SqlStatement.KindSelect) return -1;
            // A new splitter walks the whole tree on every call and replaces the cached one that
            // GetArgumentGroup and SetArgumentText read.
            columnList = new CommaSeparatedList(dialect);
            return columnList.CountGroups(rootToken);
        }

        internal ArrayList GetArgumentGroup(int inx)
        {
            // The kind check runs only when no splitter is cached; for non-SELECT statements the
            // result is null.
            if (columnList == null && CountArgumentGroups() == -1) return null;
            return columnList.GetValues(inx);
        }

        internal void SetArgumentText(int inx, String newToken)
        {
            if (columnList == null && CountArgumentGroups() == -1) return;
            // The splitter's pairs are not rebuilt after the splice, so GetArgumentGroup keeps
            // reading the old tokens until CountArgumentGroups walks again.
            columnList.ReplaceValue(inx, newToken + " ");
        }

        internal bool ContainsText(ArrayList vList, String matchedStr)
        {
            int numTokens = vList.Count;
            // Compares whole texts, ignoring case: 'distinct' matches 'DISTINCT', but ' distinct'
            // does not.
            for (int i = 0; i < numTokens; i++)
                if (String.Compare(matchedStr, (string)vList[i], true) == 0)
                    return true;
            return false;
        }

        internal bool ContainsKind(ArrayList vList, int matchedTokenId)
        {
            int numTokens = vList.Count;
            // Compares each token's method_0 with the kind; GetValueAt uses this to find groups
            // holding kind-1018 tokens.
            for (int i = 0; i < numTokens; i++)
                if (matchedTokenId == ((SqlToken)vList[i]).method_0())
                    return true;
            return false;
        }
        internal string JoinText(ArrayList vList, string endingToken)
        {
            // Tokens with null text are skipped, and joining stops before the first text equal to
            // endingToken; a null endingToken joins everything. E.g. texts c, ' ', '=', ' ', ?
            // with '=' give 'c '.
            StringBuilder str = new StringBuilder();
            int numTokens = vList.Count;
            SqlToken token = null;
            for (int i = 0; i < numTokens; i++)
            {
                token = (SqlToken)vList[i];
                if (token.method_2() != null)
                {
                    if (endingToken != null && endingToken.Equals(token.method_2()))
                    {
                        break;
                    }
                    str.Append(token.method_2());
                }
            }
            return str.ToString();
        }

        // ************
        // gets the table name that follows FROM in a select statement
        // ************
        internal string GetTableName()
        {
            string procName = null;
            // Works only for SELECT; a statement with no collected FROM tokens gives null.
            if (GetStatementKind() == SqlStatement.KindSelect)
            {
                TableNameCollector getProcNameClass = new TableNameCollector();
                getProcNameClass.Collect(rootToken);
                int numTokens = getProcNameClass.GetTableCount();
                if (numTokens > 0)
                {
                    procName = "";
                    bool jointOk = true;
                    // const: DBObjOrParmIdent should always start at ( or .
                    int ident = 1;
                    for (int i = 0; i < numTokens; i++)
                    {
                        string tokenStr = getProcNameClass.GetTableNameAt(i);
                        char firstChar = tokenStr[0];
                        // check to see if syntax ok:
                        if (i % 2 == 0)
                            if (firstChar == '.' || firstChar == ':')
                                ident = 0;
                        // Names and '.'/':' separators must alternate. ident is the parity at
                        // which separators belong: 1 by default, 0 if a separator appears at an
                        // even position. After the first break nothing more is appended, so texts
                        // t, x give 't' while db, ., t give 'db.t'.
                        if ((i % 2 == ident) && (firstChar != '.' && firstChar != ':'))
                            jointOk = false;
                        // a list of several tables yields no name
                        if (firstChar == ',')
                        {
                            procName = null;
                            break;
                        }
                        if (jointOk)
                            procName += tokenStr;
                    }
                }
            }
            return procName;
        }

        // *************************
        // determine if the select statement contains an element of the given kind
        // *************************
        internal bool HasNodeOfKind(int clauseElmtID)
        {
            bool retFlag = false;
            if (GetStatementKind() == SqlStatement.KindSelect)
            {
                // Non-SELECT statements and finder exceptions both give false.
                TokenFinder getClauseClass = new TokenFinder();
                try
                {
                    if (getClauseClass.method_0(rootToken, clauseElmtID) != null)
                        retFlag = true;
                }
                catch (Exception)
                {
                    // do nothing; returns false
                }
            }
            return retFlag;
        }

        internal bool GetIsFlagged()
        {
            return isFlagged;
        }

        internal void SetIsFlagged(bool flagSign)
        {
            isFlagged = flagSign;
        }

        internal bool GetIsCommitted()
        {
            return isCommitted;
        }

        internal void SetIsCommitted(bool flagSign)
        {
            isCommitted = flagSign;
        }

        /// <summary>
        /// Like the other Has* wrappers below, this passes a kind to HasNodeOfKind and is false for
        /// any non-SELECT statement.
        /// </summary>
        internal bool HasTopClause()
        {
            return HasNodeOfKind(1010);
        }

        // *************************
        // determines if a SQL language contains a WHERE clause
        // *************************
        internal bool HasWhereClause()
        {
            bool retFlag = false;
            // SELECT, UPDATE and DELETE look for a kind-1009 token with a non-null method_8.
            // KindOther and INSERT search the raw text, so 'somewhere' in any name also counts.
            // DDL matches no case and stays false.
            switch (GetStatementKind())
            {
                case SqlStatement.KindSelect:
                case SqlStatement.KindUpdate:
                case SqlStatement.KindDelete:
                    TokenFinder getClauseClass = new TokenFinder();
                    try
                    {
                        SqlToken nodePtr = getClauseClass.method_0(rootToken, 1009);
                        if (nodePtr != null && nodePtr.method_8() != null) retFlag = true;
                    }
                    catch (Exception)
                    {
                        // do nothing; returns false
                    }
                    break;
                case SqlStatement.KindCreateTable:
                case SqlStatement.KindSpecial:
                    retFlag = false;
                    break;
                case SqlStatement.KindOther:
                case SqlStatement.KindInsert:
                    retFlag = (sqlText.ToLower().IndexOf("where") != -1);
                    break;
            }
            return retFlag;
        }

        internal bool HasGroupBy()
        {
            return HasNodeOfKind(1013);
        }

        internal bool HasHaving()
        {
            return HasNodeOfKind(1011);
        }

        internal bool HasOrderBy()
        {
            return HasNodeOfKind(1012);
        }

        // *************************
        // determines if select stamement has a column that contains matched string (case insensitive)
        // *************************
        internal bool MatchesAnyName(string[] colName)
        {
            // A non-SELECT statement gives -1 groups and false. A group matches if any of its
            // tokens equals one of the names, ignoring case, or is exactly '?'.
            if (colName == null) return false;
            int numCols = CountArgumentGroups();
            for (int i = 0; i < numCols; i++)
            {
                ArrayList vList = GetArgumentGroup(i);
                for (int j = 0; j < colName.Length; j++)
                    if (ContainsText(vList, colName[j]) || ContainsText(vList, "?"))
                        return true;
            }
            return false;
        }

        // *************************
        // determine if the select statement has 'select distinct'
        // *************************
        internal bool HasDistinct()
        {
            int numCols = CountArgumentGroups();
            if (numCols > 0)
            {
                // Only the first group is checked.
                ArrayList vList = GetArgumentGroup(0);
                if (ContainsText(vList, "DISTINCT")) return true;
            }
            return false;
        }

        // ***********************************
        // determine of the statement should be processed by QuerySubstitution logic
        // ***********************************
        internal static bool ContainsParameterMarker(string str, SqlDialect parser_idt)
        {
            char[] ca;
            // Quote-only dialects look for ':', placeholder-only ones for '@', and const_4 or any
            // other dialect for any of '?', '@' and ':'. The raw text is scanned, so e.g. '12:30'
            // inside a literal counts.
            if (SqlStatement.IsQuoteDialect(parser_idt) && !SqlStatement.IsPlaceholderDialect(parser_idt))
                ca = new char[] {':'};
            else if (SqlStatement.IsPlaceholderDialect(parser_idt) && !SqlStatement.IsQuoteDialect(parser_idt))
                ca = new char[] {'@'};
            else
                ca = new char[] {'?', '@', ':'};
            if (str.IndexOfAny(ca) == -1) return false;
            return true;
        }

        // ***************************
        // determine if the statement should be processed by call syntax logic
        // ***************************
        private bool HasEscapeBrace()
        {
            // Any '{' anywhere in the raw text counts.
            if (sqlText.IndexOf('{') == -1) return false;
            return true;
        }

        internal ArrayList GetTokenList ()
        {
            ExpressionCollector getPropertyClass = new ExpressionCollector (dialect);
            return getPropertyClass.BuildClauses (rootToken);
        } // GetTokenList
        
        internal ArrayList GetAliasPairs()
        {
            try
            {
                // check to see if selList is set
                if (GetStatementKind() == SqlStatement.KindSelect)
                {
                    if (aliasEntries == null)
                    {
                        // The copy re-parses with 20 (FlagSixteen | FlagFour) and its entries are
                        // cached here. If those are null too, the next call re-parses again.
                        SqlStatement temp = new SqlStatement(this, SqlStatement.FlagSixteen | SqlStatement.FlagFour);
                        aliasEntries = temp.aliasEntries;
                    }
                    if (aliasEntries != null && aliasEntries.Count > 0)
                    {
                        // construct class to return SQL auxiliary data for describe
                        ArrayList describe = new ArrayList();
                        int n = aliasEntries.Count;
                        for (int i = 0; i < n; i++)
                        {
                            ColumnReference auxData = new ColumnReference();
                            // Slot 0 gives the first part: its method_8 token and each token after
                            // it via method_6 are added in turn. Slot 1, when present, gives the
                            // second part via method_1.
                            SqlToken token = (SqlToken)((object[])aliasEntries[i])[0];
                            token = token.method_8();
                            for (; token != null; token = token.method_6()) auxData.method_0(token.method_2());
                            token = (SqlToken)((object[])aliasEntries[i])[1];
                            if (token != null) auxData.method_1(token.method_2());
                            describe.Add(auxData);
                        }
                        return describe;
                    }
                    else
                        return null;

                }
            }
            catch (Exception)
            {
                // do nothing; return null
            }
            return null;
        }

        internal TokenSequence[] GetTokenSequences()
        {
            try
            {
                // check to see if selList is set
                if (GetStatementKind() == SqlStatement.KindSelect)
                {
                    // Builds one TokenSequence per select group over that group's texts. No
                    // groups, a non-SELECT kind (-1) or an exception gives null.
                    int numHeads = CountArgumentGroups();
                    if (numHeads > 0)
                    {
                        TokenSequence[] describe = new TokenSequence[numHeads];
                        for (int i = 0; i < numHeads; i++) describe[i] = new TokenSequence(GetArgumentGroup(i), dialect);
                        return describe;
                    }
                }
            }
            catch (Exception)
            {
                // do nothing; return null
            }
            return null;
        }

        // simple methods by attrs
        internal int ContextId()
        {
            int num = -1;
            // -1 when no renderer is set.
            if (context != null) num = context.get_RowSetSize();
            return num;
        }

        internal string LowerText()
        {
            return lowerText;
        }

        internal static bool IsPlaceholderDialect(SqlDialect parser_idt)
        {
            // const_4 passes both dialect tests. ContainsParameterMarker then treats it as
            // neither, while NodeCollector treats it as a placeholder dialect.
            if (
                 parser_idt == SqlDialect.const_3 ||
                 parser_idt == SqlDialect.const_2 ||
                 parser_idt == SqlDialect.const_4
                ) return true;
            return false;
        }

        internal static bool IsQuoteDialect(SqlDialect parser_idt)
        {
            if (parser_idt == SqlDialect.const_1 || parser_idt == SqlDialect.const_4) return true;
            return false;
        }
    }
}
