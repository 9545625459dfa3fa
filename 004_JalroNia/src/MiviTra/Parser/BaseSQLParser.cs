/*
 * Turns a SQL string into a tree of BaseSQLTreeNode objects by recursive descent over
 * BaseSQLScanner tokens, keeping the tokens together with the white space and comments between
 * them. The match and parse methods read from scanner.scanPosition and leave their result in the
 * shared nodeSubParse field, which is null on failure. Most of them put scanPosition back when
 * they fail, so the caller can try another alternative. A caller must take nodeSubParse right
 * after each call, because the next call overwrites it. parse is the entry point; setUp, if called
 * first, names the BaseSQL that is told about INSERT and UPDATE parts and FOR clauses. Table
 * references of the outermost query collect in tableInfo, and brace escapes are either parsed in
 * detail or kept as opaque text, as getEscapeTranslationNeeded decides.
 */
namespace MiviTra.Parser
{
    using MiviTra.Common;
    using System;
    using System.Collections;
    using System.Text;

    /// <summary>
    /// <para>
    /// The Basic syntax for SQL is: 
    /// </para>
    /// <code> 
    /// Statment = Select | Insert | Update | Delete | Create | Unknown
    /// Select = 'SELECT' List 'FROM' TableReference 'WHERE' SearchCondition 
    ///          'ORDER BY' Order 'FOR' ForClause
    /// Insert = 'INSERT' 'INTO' Name ColumnList 'VALUES' Expression
    /// Update = 'UPDATE' Name 'SET' List 'WHERE' SearchCondition
    /// Delete = 'DELETE' ['FROM'] Name 'WHERE' SearchCondition
    /// List = Anything
    /// TableReference = Name [CorrelationName] [',' TableReference]
    /// SearchCondition = Anything
    /// Order = Anything
    /// ColumnList = ( Name*)
    /// Expression = Parameter | '(' Parameter ')'
    /// </code>
    /// <para>
    /// Anything = string of all almost characters except for statment seperators
    /// Name = a possibly qualified, usually unquoted name.
    /// Parameter = Parameter
    /// </para>
    /// </summary>
    internal sealed class BaseSQLParser
    {
        internal const string footprint = "$Revision:   1.13  $";

        /// <summary>
        /// Receives parts of INSERT and UPDATE statements and the FOR UPDATE or FOR READ ONLY
        /// flags. Every use is guarded by a null check, so leaving it null only skips the
        /// notifications. The calls are made as each part is matched, before the whole statement is
        /// known to parse, and a later rollback of the cursor does not undo them.
        /// </summary>
        internal BaseSQL sqlProcessor = null;
        /// <summary>
        /// Created anew by every parse call. Its scanPosition is the parser's only cursor: methods
        /// save it before trying an alternative and write it back to undo the tokens they read.
        /// </summary>
        internal BaseSQLScanner scanner = null;
        /// <summary>
        /// Result register shared by all match and parse methods. Each method sets it to the node
        /// it built, or to null on failure or when an optional part is absent. Parents read it
        /// immediately after the call and hang it under their own node with setNextChild or
        /// addNextSibling.
        /// </summary>
        private BaseSQLTreeNode nodeSubParse = null;
        /// <summary>
        /// List of object[2] entries, one for each recorded table reference: element 0 is the
        /// qualified-name node and element 1 is the correlation-name node or null. It is created by
        /// the outermost SELECT when the FROM flag is set and can be read after parse. parse does
        /// not clear it, and a SELECT that finds it already non-null is handled as nested and adds
        /// nothing. Failed FROM or join attempts trim it back to the count it had when they
        /// started.
        /// </summary>
        internal ArrayList tableInfo = null;

        /// <summary>
        /// Consulted only through getEscapeTranslationNeeded, which skips it for outer join escapes
        /// when the FROM flag is set.
        /// </summary>
        private CommonEscapeTranslator escapeTranslator = null;  // object that tells parser how to translate escapes or if not if an escape is handled by the underlying provider - if null then no translation occurs

        /// <summary>
        /// CX_PROCESSLEVEL_NONE and CX_PROCESSLEVEL_STATEMENT are compared with == in parseSQL.
        /// Everywhere else single flags are tested with &amp;, so the DML, ESCAPE, FROM, PREDICATE
        /// and PARAMETER handling switch on independently. PREDICATE and FROM also widen the list
        /// of words that matchIdentifierOrUnknownKeyword refuses.
        /// </summary>
        private int processLevel;         // Field to Name Level of Parsing [optionally OR'ed]
        // 0x0 (no parsing, the SQL is kept as a whole)
        // 0x1 (parse parameters)
        // 0x2 (parse escapes)
        // 0x4 (parse DML statements) 
        // 0x8 (parse where predicates)
        // 0x10 (parse from clause table references)

        private bool intoIsOptional;

        /// <summary>
        /// True only while parseOuterJoinEscape runs. It makes
        /// lookAheadForVerboseJoinOutsideOJEscape answer false, so tables inside an outer join
        /// escape are recorded even when a join word such as LEFT or ON follows them.
        /// </summary>
        internal bool parsingOJEscape;

        /// <summary>
        /// Handed to the scanner in parse; the parser itself does not branch on it.
        /// </summary>
        private SQLDialect m_sqlDialect;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal BaseSQLParser(CommonEscapeTranslator escapeTranslator, int processLevel, bool intoIsOptional, SQLDialect dialect)
        {
            // Only stores settings. No scanner exists until parse is called, and setUp can be
            // called before parse to attach a processor.
            this.escapeTranslator = escapeTranslator;
            this.processLevel = processLevel;
            this.intoIsOptional = intoIsOptional;
            m_sqlDialect = dialect;
        }
        /// <summary>
        /// Method setUp.  Sets the processor that is informed about the parsed statement.
        /// </summary>
        /// <param name="sqlProcessor">Parameter of type SQL</param>
        internal void setUp(BaseSQL sqlProcessor)
        {
            // Optional, since every use of sqlProcessor is null-checked. The processor stays
            // attached across later parse calls.
            this.sqlProcessor = sqlProcessor;
        }
        /// <summary>
        /// Method parse, parses the SQL passed in and returns the parsed query.
        /// </summary>
        /// <param name="SQL">A string value for the SQL to be parsed.</param>
        /// <param name="quotedIdentifierDelimitor">For the dialect we're parsing, the delimiter to use to seperate quoted identifiers.</param>
        /// <returns>The root node of the parse tree.</returns>
        internal BaseSQLTreeNode parse(string SQL, char quotedIdentifierDelimitor)
        {
            // The tree root is returned. If parseSQL fails, the whole input becomes a single
            // SQL_NODE leaf that holds the original text.
            BaseSQLTreeNode treeNode = null;
            // A fresh scanner for each call starts the cursor at the beginning of the new text.
            // The single quote is passed as the string delimiter and the caller's character as the
            // quoted-identifier delimiter.
            this.scanner = new BaseSQLScanner();
            this.scanner.setup(SQL, '\'', quotedIdentifierDelimitor, m_sqlDialect);

            // Leading white space and comments are consumed and dropped, so the tree starts at the
            // first real token.
            this.tossLeadingWhiteSpace();

            if (parseSQL())
                treeNode = this.nodeSubParse;
            else
                treeNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE, SQL);

            return treeNode;
        }

        private void tossLeadingWhiteSpace()
        {
            this.matchWhiteSpaceOrComment();
            this.nodeSubParse = null;
        }

        /// <summary>
        /// Picks the parsing depth from processLevel and wraps the result under a CX_NODETYPE_SQL
        /// root node.
        /// </summary>
        private bool parseSQL()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL);
            // No parsing at all: the scanner's whole text is kept as one leaf under an OTHERSQL
            // node, and no tokens after the leading white space are read.
            if (this.processLevel == SQLProcessLevels.CX_PROCESSLEVEL_NONE)
            {
                BaseSQLTreeNode opaqueNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_OTHERSQL);
                opaqueNode.setNextChild(new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE, scanner.getSQL()));
                newNode.setNextChild(opaqueNode);
                this.nodeSubParse = newNode;
                parsedOK = true;
            }
            else if (this.processLevel == SQLProcessLevels.CX_PROCESSLEVEL_STATEMENT)
            {
                // Statement kinds are not recognised at this level. The text goes straight to the
                // generic component scan, which still splits out parenthesized groups, and splits
                // out parameters and escapes where their flags allow.
                if (parseUnknownStatement())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                    parsedOK = true;
                }
            }
            else
            {
                // Full parsing: a list of statements, each one tried as SELECT, INSERT, UPDATE,
                // DELETE and CREATE TABLE, and finally as unknown text.
                parseStatementList();
                newNode.setNextChild(this.nodeSubParse);
                this.nodeSubParse = newNode;
                parsedOK = true;
            }
            if (!parsedOK)
                this.nodeSubParse = null;
            return parsedOK;
        }

        /// <summary>
        /// Tries the statement kinds in a fixed order and wraps the first success in a STATEMENT
        /// node. parseUnknownStatement must stay last: it reports success for any input and reads
        /// to the end of the text, so no alternative placed after it would ever be tried. Each
        /// earlier alternative restores scanPosition when it fails, so every try starts at the same
        /// token.
        /// </summary>
        private bool parseStatement()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            if (this.parseSelectStatement() ||
            this.parseInsertStatement() ||
            this.parseUpdateStatement() ||
            this.parseDeleteStatement() ||
            this.parseCreateStatement() ||
            this.parseUnknownStatement())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_STATEMENT);
                newNode.setNextChild(this.nodeSubParse);
                this.nodeSubParse = newNode;
                parsedOK = true;
            }
            if (!parsedOK)
                this.nodeSubParse = null;
            return parsedOK;
        }

        /// <summary>
        /// Reads statements until the end of the text. After each statement, the optional separator
        /// and, if the text ends there, the end node are added as siblings of the first statement
        /// node. For 'SELECT a FROM t; SELECT b FROM u' the loop runs twice: statement and
        /// separator node, then the second statement, whose separator step finds no semicolon
        /// before the end-of-text check ends the loop.
        /// </summary>
        private void parseStatementList()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            BaseSQLTreeNode statementListNode = null;
            bool done = false;

            while (!done)
            {
                if (this.parseStatement())
                {
                    if (statementListNode == null)
                        statementListNode = this.nodeSubParse;
                    else
                        statementListNode.addNextSibling(this.nodeSubParse);

                    // The separator step succeeds even without a semicolon, and leaves
                    // nodeSubParse null in that case.
                    if (this.parseStatementSeparator())
                    {
                        statementListNode.addNextSibling(this.nodeSubParse);
                        // The end of the text is checked only after a statement. If more text
                        // follows, the loop parses another statement.
                        if (matchEndOfStatementTerminal())
                        {
                            statementListNode.addNextSibling(this.nodeSubParse);
                            parsedOK = true;
                            done = true;
                        }
                    }
                }
                else if (matchEndOfStatementTerminal())
                {
                    parsedOK = true;
                    done = true;
                }
            }
            if (parsedOK)
            {
                this.nodeSubParse = statementListNode;
            }
            else
            {
                this.nodeSubParse = null;
            }
        }

        /// <summary>
        /// The separator is optional, so this always reports success and statement parsing can
        /// continue. A semicolon is wrapped in a STA_REP_SEP node.
        /// </summary>
        private bool parseStatementSeparator()
        {
            this.nodeSubParse = null;
            // A statemenet separator is optional in the form of a semicolon

            if (this.matchSemicolonTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_STA_REP_SEP);
                newNode.setNextChild(this.nodeSubParse);
                this.nodeSubParse = newNode;
            }

            return true;
        }


        /// <summary>
        /// Matches CREATE TABLE followed by at least one item of any text. Reserved words are taken
        /// as ordinary names because ignoreKeyWords is true, so the column definitions are kept as
        /// a flat list up to a token the list cannot take, such as a semicolon. No processLevel
        /// flag gates this statement.
        /// </summary>
        private bool parseCreateStatement()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;

            // Saved so that a failed match leaves the cursor where parseStatement expects the next
            // alternative to start.
            int beginPos = this.scanner.scanPosition;

            if (this.matchCreateTable())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_CREATE_STMT);
                newNode.setNextChild(this.nodeSubParse);

                if (this.parseAlmostAnything(/*mustBeNonNull*/true, /*ignoreKeyWords*/true, /*untilTokens*/null))
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                    parsedOK = true;
                }
            }

            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }

        /// <summary>
        /// A query expression followed by optional ORDER BY and FOR clauses. The optional parts
        /// report success when absent, so this fails only when no query expression parses, when
        /// ORDER BY has nothing after it, or when a FOR clause does not complete.
        /// </summary>
        private bool parseSelectStatement()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;
            if (this.parseQueryExpression())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SELECT_STMT);
                newNode.setNextChild(this.nodeSubParse);
                // ORDER BY is parsed here, after any UNION, INTERSECT or EXCEPT inside the query
                // expression, so it belongs to the whole statement. A subquery goes through
                // parseQueryExpression only and gets no ORDER BY parse.
                if (this.parseOrderByClause())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    if (this.parseForClause())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = newNode;
                        parsedOK = true;
                    }
                }
            }

            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }


        /// <summary>
        /// Parses SELECT list [FROM] [WHERE] [GROUP BY] [HAVING] [set operation]. It does not put
        /// scanPosition back on failure. Callers that need to retry, such as parseSelectStatement
        /// and parseSubQuery, restore their own saved position.
        /// </summary>
        private bool parseQueryExpression()
        {
            if ((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_DML) == 0)
            {
                // How DML parsing handles escapes is done differently.  
                // If we are not also parsing DML, then our escape handling 
                // takes over to deal with our left outer join escapes.

                // This change supports outer join translation only.
                if ((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_ESCAPE) == 0 ||
                    this.getEscapeTranslationNeeded(SQLNodeTypes.CX_NODETYPE_OUTER_JOIN_ESCAPE) != 2)
                    return false;
            }

            bool parsedOK = false;
            this.nodeSubParse = null;
            ArrayList outsideTableInfo = null;
            if (this.matchSelectTerminal())
            {
                // Only the outermost SELECT owns a table list. On entry a null list means
                // "outermost", so a new list is made and remembered in outsideTableInfo. A
                // non-null list means this SELECT is nested, so the list is remembered in
                // outsideTableInfo, tableInfo is set to null and inner FROM tables are not recorded.
                if ((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_FROM) != 0)
                {
                    if (this.tableInfo == null)
                    {
                        this.tableInfo = new ArrayList();
                        outsideTableInfo = this.tableInfo;
                    }
                    else
                    {
                        outsideTableInfo = this.tableInfo;
                        this.tableInfo = null;
                    }
                }

                // Each clause parser below reports success with nothing when its keyword is
                // absent, so the chain breaks only on a malformed clause. For 'SELECT a, b FROM t
                // WHERE x = 1', the list stops at FROM because FROM is a refused word, the FROM
                // clause records t, and the WHERE clause takes 'x = 1'.
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_QUERY_EXP);
                newNode.setNextChild(this.nodeSubParse);
                // The select list is required. It stops at the first refused keyword, such as
                // FROM, WHERE or UNION.
                if (this.parseList())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    if (this.parseFromClause())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        if (this.parseWhereClause())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                            if (this.parseGroupByClause())
                            {
                                newNode.setNextChild(this.nodeSubParse);
                                if (this.parseHavingClause())
                                {
                                    newNode.setNextChild(this.nodeSubParse);
                                    if (this.parseSetOperation())
                                    {
                                        newNode.setNextChild(this.nodeSubParse);
                                        this.nodeSubParse = newNode;
                                        parsedOK = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // tableInfo is set back to the list remembered in outsideTableInfo. For a nested query
            // that is the enclosing query's list, so its later FROM tables are still recorded.
            // Where no SELECT matched, nothing was remembered and tableInfo is left as it was.
            if (!parsedOK)
                this.nodeSubParse = null;
            if (parsedOK || outsideTableInfo != null)
                this.tableInfo = outsideTableInfo;
            return parsedOK;
        }

        /// <summary>
        /// DELETE [FROM] name [WHERE ...]. WHERE is optional because parseWhereClause succeeds with
        /// an empty node when the keyword is missing. This needs the DML flag and, unlike INSERT
        /// and UPDATE, reports nothing to sqlProcessor.
        /// </summary>
        private bool parseDeleteStatement()
        {
            if ((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_DML) == 0)
                return false;

            bool parsedOK = false;
            this.nodeSubParse = null;

            int beginPos = this.scanner.scanPosition;

            if (this.matchDeleteTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_DELETE_STMT);
                newNode.setNextChild(this.nodeSubParse);

                // When present, the optional FROM keyword node is attached as a child.
                if (this.matchFromTerminal())
                {
                    newNode.setNextChild(this.nodeSubParse);
                }
                // The table name may be qualified with dots. parseQualifiedName does not rewind on
                // failure; the restore below does.
                if (parseQualifiedName())
                {
                    newNode.setNextChild(this.nodeSubParse);

                    if (this.parseWhereClause())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = newNode;
                        parsedOK = true;
                    }
                }
            }
            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }

        /// <summary>
        /// INSERT [INTO] name [(columns)] followed by VALUES (...), a parenthesized query, or
        /// DEFAULT VALUES. This needs the DML flag. Any failure restores the cursor so that
        /// parseStatement can try UPDATE next.
        /// </summary>
        private bool parseInsertStatement()
        {
            if ((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_DML) == 0)
                return false;

            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;
            if (this.matchInsertTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_INSERT_STMNT);
                newNode.setNextChild(this.nodeSubParse);

                // The INTO may be optional... depends on the dialect
                bool matchedInto = this.matchIntoTerminal();
                // Without INTO, the statement continues only when the dialect makes INTO optional,
                // and no INTO node is added.
                if (matchedInto || this.intoIsOptional)
                {
                    if (matchedInto)
                    {
                        newNode.setNextChild(this.nodeSubParse);
                    }

                    if (parseQualifiedName())
                    {
                        // sqlProcessor learns the table, column-list and value nodes as each one
                        // is matched, before the statement is known to complete.
                        if (this.sqlProcessor != null)
                        {
                            this.sqlProcessor.setUpdateTableNode(this.nodeSubParse);
                        }

                        newNode.setNextChild(this.nodeSubParse);
                        // The column list is optional and can be any parenthesized text. When it
                        // is absent, nodeSubParse is null and setUpdateNamesNode receives null.
                        if (this.parseColumnList())
                        {
                            if (this.sqlProcessor != null)
                            {
                                this.sqlProcessor.setUpdateNamesNode(this.nodeSubParse);
                            }

                            newNode.setNextChild(this.nodeSubParse);
                            if (this.matchValuesTerminal())
                            {
                                newNode.setNextChild(this.nodeSubParse);
                                // VALUES takes a parenthesized group of any text, such as '(1, ?,
                                // 'x')', and that group is what setUpdateValuesNode receives. Only
                                // this form reports values.
                                if (this.parseParenthesizedExpression())
                                {
                                    if (this.sqlProcessor != null)
                                    {
                                        this.sqlProcessor.setUpdateValuesNode(this.nodeSubParse);
                                    }


                                    newNode.setNextChild(this.nodeSubParse);
                                    this.nodeSubParse = newNode;
                                    parsedOK = true;
                                }
                            }
                            else if (this.parseSubQuery())
                            {
                                newNode.setNextChild(this.nodeSubParse);
                                this.nodeSubParse = newNode;
                                parsedOK = true;
                            }
                            else if (this.matchDefaultTerminal())
                            {
                                newNode.setNextChild(this.nodeSubParse);
                                if (this.matchValuesTerminal())
                                {
                                    newNode.setNextChild(this.nodeSubParse);
                                    this.nodeSubParse = newNode;
                                    parsedOK = true;
                                }
                            }
                        }
                    }
                }
            }
            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }

        /// <summary>
        /// UPDATE name SET list [WHERE ...], which needs the DML flag. The SET list ends at the
        /// first refused keyword, so for 'UPDATE t SET a = 1, b = 2 WHERE id = 3' the node passed
        /// to setUpdateNameValuesNode covers the text from 'a' up to WHERE.
        /// </summary>
        private bool parseUpdateStatement()
        {
            if ((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_DML) == 0)
                return false;

            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;
            if (this.matchUpdateTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_UPDATE_STMNT);
                newNode.setNextChild(this.nodeSubParse);
                if (this.parseQualifiedName())
                {
                    if (this.sqlProcessor != null)
                    {
                        this.sqlProcessor.setUpdateTableNode(this.nodeSubParse);
                    }
                    newNode.setNextChild(this.nodeSubParse);
                    if (this.matchSetTerminal())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        if (this.parseList())
                        {
                            if (this.sqlProcessor != null)
                            {
                                this.sqlProcessor.setUpdateNameValuesNode(this.nodeSubParse);
                            }
                            newNode.setNextChild(this.nodeSubParse);
                            if (this.parseWhereClause())
                            {
                                newNode.setNextChild(this.nodeSubParse);
                                this.nodeSubParse = newNode;
                                parsedOK = true;
                            }
                        }
                    }
                }
            }
            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }


        /// <summary>
        /// Accepts name(.name)*. Runs of dots such as "a..b" are accepted, because empty parts are
        /// skipped. A semicolon right after the name is taken together with the number after it.
        /// </summary>
        private bool parseQualifiedName()
        {
            bool parsedOK = false;

            // The first part must be a name that is not a refused keyword, so FROM or WHERE can
            // never start a table name.
            if (matchIdentifierOrUnknownKeyword(/*ignoreKeyWords*/false))
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE);
                newNode.setNextChild(this.nodeSubParse);

                for (; ; )
                {
                    // Each round takes one or more dots and then a name, so 'a.b.c' runs twice and
                    // stops at the first token that is not a dot. A dot with no name after it ends
                    // the loop without success, and the tokens already read are not given back
                    // here; callers restore the cursor.
                    if (matchDotTerminal())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        while (matchDotTerminal())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                        }
                        if (this.matchIdentifierOrUnknownKeyword(/*ignoreKeyWords*/false))
                            newNode.setNextChild(this.nodeSubParse);
                        else
                        {
                            // Badly formed name.
                            break;
                        }
                    }
                    else
                    {
                        // this capture is here to check for a semicolon at the end of the "name" that could happen if a table statement
                        // was parsed (such as with an order by clause)
                        int semicolonPos = this.scanner.scanPosition;
                        // The cursor is saved first because matchSemicolonTerminal consumes the
                        // semicolon before isNumberAhead looks past it. The else branch puts it
                        // back when no number follows, so in 't; SELECT ...' the semicolon is left
                        // for the statement separator.
                        if (matchSemicolonTerminal() && isNumberAhead())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                            // The number after the semicolon (a numbered procedure, name;1) is
                            // taken; any other semicolon is left to end the statement.
                            matchAnyToken();  // need to get the rest of the table expression
                            newNode.setNextChild(this.nodeSubParse);
                            this.nodeSubParse = newNode;
                            parsedOK = true;
                        }
                        else
                        {
                            this.scanner.scanPosition = semicolonPos;
                            this.nodeSubParse = newNode;
                            parsedOK = true;
                        }
                        break;
                    }
                }
            }
            if (!parsedOK)
                this.nodeSubParse = null;
            return parsedOK;
        }

        /// <summary>
        /// Wraps whatever parseUnknownStatementComponents gathered in an OTHERSQL node. It reports
        /// success for any input, which is why it is tried last.
        /// </summary>
        private bool parseUnknownStatement()
        {
            // Just encapsulate the other stuff.
            // This is almost identical to just modifying parseStatement (above) by adding a last method name to 
            // to the series of choices, but if used in all cases, it would mask the other useful processing in parseStatement (above)
            this.nodeSubParse = null;
            BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_OTHERSQL);
            this.parseUnknownStatementComponents();
            newNode.setNextChild(this.nodeSubParse);
            this.nodeSubParse = newNode;
            return true;
        }

        /// <summary>
        /// Reads to the end of the text, alternating between runs of plain tokens and pieces that
        /// get a structure of their own. Each round gathers a run, up to the next parameter, left
        /// brace, left parenthesis or comma, into one text node. It then stops at the end of the
        /// text, or takes a parameter, an escape or a parenthesized group, or else a single token.
        /// For 'EXEC p ?, (1)' with parameter parsing on, this yields 'EXEC p ', the parameter, the
        /// comma, the group and the end node.
        /// </summary>
        private void parseUnknownStatementComponents()
        {
            this.nodeSubParse = null;
            bool done = false;
            BaseSQLTreeNode statementListNode = null;
            BaseSQLTreeNode lastParsedNode = null;

            // stop at parameters, escapes, parentheses and commas.
            int[] exceptionTokenList = new int[6];
            exceptionTokenList[0] = SQLTokenTypes.CX_SUBTOKENTYPE_QUESTION_MARK_PARAMETER;
            exceptionTokenList[1] = SQLTokenTypes.CX_SUBTOKENTYPE_NAMED_PARAMETER;
            exceptionTokenList[2] = SQLTokenTypes.CX_SUBTOKENTYPE_COLON_PARAMETER;
            exceptionTokenList[3] = SQLTokenTypes.CX_SUBTOKENTYPE_LEFTBRACE;
            exceptionTokenList[4] = SQLTokenTypes.CX_SUBTOKENTYPE_LEFTPAREN;
            exceptionTokenList[5] = SQLTokenTypes.CX_SUBTOKENTYPE_COMMA;

            while (!done)
            {
                // White space and comments are not in the list, so they are glued into the run's
                // text. The run also keeps right parentheses and right braces, since those are not
                // stop tokens.
                if (this.matchAlmostAnyTokens(exceptionTokenList))
                {
                    // The first node found heads the list. Later nodes are linked after the last
                    // one added, which is tracked in lastParsedNode.
                    if (statementListNode == null)
                        statementListNode = this.nodeSubParse;
                    else
                    {
                        if (lastParsedNode == null)
                            statementListNode.addNextSibling(this.nodeSubParse);

                        else
                            lastParsedNode.addNextSibling(this.nodeSubParse);

                        lastParsedNode = this.nodeSubParse;
                    }
                    this.nodeSubParse = null;
                }
                // The end of the text can follow a run directly. Its node, which has a null value,
                // is added so that the list ends with it.
                if (this.matchEndOfStatementTerminal())
                {
                    if (statementListNode == null)
                        statementListNode = this.nodeSubParse;
                    else
                    {
                        if (lastParsedNode == null)
                            statementListNode.addNextSibling(this.nodeSubParse);
                        else
                            lastParsedNode.addNextSibling(this.nodeSubParse);

                        lastParsedNode = this.nodeSubParse;
                    }
                    this.nodeSubParse = statementListNode;
                    done = true;
                }
                else if (this.parseParameter() ||
                this.parseEscape() ||
                this.parseParenthesizedExpression())
                {
                    // A parameter splits out only when the PARAMETER flag is set, and an escape
                    // only when the ESCAPE flag is set. Otherwise the token falls through to the
                    // single-token branch.
                    if (statementListNode == null)
                        statementListNode = this.nodeSubParse;
                    else
                    {
                        if (lastParsedNode == null)
                            statementListNode.addNextSibling(this.nodeSubParse);
                        else
                            lastParsedNode.addNextSibling(this.nodeSubParse);

                        lastParsedNode = this.nodeSubParse;
                    }
                }
                else
                {
                    // Takes one stop token that no structured parse accepted: a comma, a '{' that
                    // starts no known escape, a '(' without a matching ')', or a parameter mark
                    // when parameter parsing is off. Taking it guarantees progress, so the loop
                    // cannot stall on the same token.
                    this.matchAnyToken();
                    if (statementListNode == null)
                        statementListNode = this.nodeSubParse;
                    else
                    {
                        if (lastParsedNode == null)
                            statementListNode.addNextSibling(this.nodeSubParse);

                        else
                            lastParsedNode.addNextSibling(this.nodeSubParse);

                        lastParsedNode = this.nodeSubParse;
                    }
                }
            }
        }

        /// <summary>
        /// A required run of list items, wrapped in a LIST node. It fails when the first token is
        /// not accepted, as in 'SELECT FROM t', which has no select list.
        /// </summary>
        private bool parseList()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            if (this.parseAlmostAnything(/*mustBeNonNull*/true, /*ignoreKeyWords*/false, /*untilTokens*/null))
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_LIST);
                newNode.setNextChild(this.nodeSubParse);
                this.nodeSubParse = newNode;
                parsedOK = true;
            }

            if (!parsedOK)
                this.nodeSubParse = null;

            return parsedOK;
        }

        /// <summary>
        /// FROM is optional. When the FROM flag is set, this tries an outer join escape or a
        /// table-reference list and records tables in tableInfo. Otherwise, or if that attempt
        /// fails, the clause is kept as a generic list.
        /// </summary>
        private bool parseFromClause()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            if (this.matchFromTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_FROM_CLAUSE);
                int oldTableInfoCount = 0;
                if (this.tableInfo != null)
                    oldTableInfoCount = this.tableInfo.Count;

                newNode.setNextChild(this.nodeSubParse);
                if ((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_FROM) != 0)
                {
                    if (this.parseOuterJoinEscape() || this.parseTableReference())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = newNode;
                        parsedOK = true;
                    }
                }
                // Entries that the failed table-reference attempt added are removed, so only the
                // fallback's result remains. The generic list records no tables.
                if (!parsedOK)
                {
                    if (this.tableInfo != null)
                        this.tableInfo.RemoveRange(oldTableInfoCount, (this.tableInfo.Count - oldTableInfoCount));

                    if (this.parseList())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = newNode;
                        parsedOK = true;
                    }
                }
            }
            else
            {
                parsedOK = true;
            }

            if (!parsedOK)
                this.nodeSubParse = null;

            return parsedOK;
        }

        /// <summary>
        /// Unlike the other optional clauses, a missing WHERE still yields an empty WHERE_CLAUSE
        /// node, so the statement node always gets a where child.
        /// </summary>
        private bool parseWhereClause()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_WHERE_CLAUSE);
            if (this.matchWhereTerminal())
            {
                newNode.setNextChild(this.nodeSubParse);
                if (this.parsePredicate())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                    parsedOK = true;
                }
            }
            else
            {
                this.nodeSubParse = newNode;
                parsedOK = true;
            }
            if (!parsedOK)
                this.nodeSubParse = null;

            return parsedOK;
        }

        /// <summary>
        /// With the PREDICATE flag, this parses [NOT] predicate-type [rest], or ( predicate )
        /// [rest]. Without the flag, or when that fails, the condition is read again from the start
        /// as a generic list and returned without a PREDICATE wrapper. For 'a = 1 AND b IS NULL'
        /// with the flag, the comparison takes 'a = 1' because AND is refused as a name, and the
        /// rest parses 'b IS NULL' through a recursive call.
        /// </summary>
        private bool parsePredicate()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_PREDICATE);

            // A where clause predicate is only parsed in detail when predicate parsing is on.
            if ((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_PREDICATE) != 0)
            {
                // An optional leading NOT is attached first. If nothing after it parses, the
                // cursor goes back to before it.
                if (this.matchNotTerminal())
                    newNode.setNextChild(this.nodeSubParse);

                if (this.parsePredicateType())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    parsedOK = true;

                    // Only check for more predicate parts when we have an actual predicate type
                    if (this.parseRestOfPredicate())
                        newNode.setNextChild(this.nodeSubParse);
                }
                else
                {
                    // A parenthesized predicate is tried from the original position. The inner
                    // call handles nested parentheses recursively, and an inner comparison stops
                    // its right side at ')', which leaves the parenthesis for this match.
                    this.scanner.scanPosition = beginPos;
                    if (this.matchLeftParenTerminal())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        if (this.parsePredicate())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                            if (this.matchRightParenTerminal())
                            {
                                parsedOK = true;
                                newNode.setNextChild(this.nodeSubParse);

                                // Only check for more predicate parts when we have an actual predicate type
                                if (this.parseRestOfPredicate())
                                    newNode.setNextChild(this.nodeSubParse);
                            }
                        }
                    }
                }
            }
            if (!parsedOK)
            {
                // Fallback: everything from the start is read again as a generic list. Without the
                // PREDICATE flag, AND, OR and IS are ordinary names there, so 'a = 1 AND b = 2'
                // becomes one list.
                this.scanner.scanPosition = beginPos;
                if (this.parseAlmostAnything(/*mustBeNonNull*/true, /*ignoreKeyWords*/false, /*untilTokens*/null))
                    parsedOK = true;
                else
                    this.scanner.scanPosition = beginPos;
            }
            else
                this.nodeSubParse = newNode;

            return parsedOK;
        }

        /// <summary>
        /// Optional tail of a predicate: IS [NOT] TRUE, FALSE or UNKNOWN, then AND or OR followed
        /// by another predicate. The recursion makes 'p1 AND p2 OR p3' nest to the right. This
        /// returns false, with a null node, when neither part is present.
        /// </summary>
        private bool parseRestOfPredicate()
        {
            bool parsedOK = false;
            BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE);
            if (this.parseTruthPart())
            {
                newNode.setNextChild(this.nodeSubParse);
                parsedOK = true;
            }
            // An AND or OR with no predicate after it makes the tail fail, even when a truth part
            // was found.
            if (this.matchAndTerminal() || this.matchOrTerminal())
            {
                newNode.setNextChild(this.nodeSubParse);

                if (this.parsePredicate())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    parsedOK = true;
                }
                else
                {
                    parsedOK = false;
                }
            }
            if (parsedOK)
                this.nodeSubParse = newNode;
            else
                this.nodeSubParse = null;
            return parsedOK;
        }

        /// <summary>
        /// Matches IS [NOT] TRUE, FALSE or UNKNOWN after a predicate. An IS followed by anything
        /// else, such as NULL, is given back.
        /// </summary>
        private bool parseTruthPart()
        {
            bool parsedOK = false;
            int beginPos = this.scanner.scanPosition;

            BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE);

            if (this.matchIsTerminal())
            {
                newNode.setNextChild(this.nodeSubParse);

                if (this.matchNotTerminal())
                    newNode.setNextChild(this.nodeSubParse);

                if (this.matchTrueTerminal())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    parsedOK = true;
                }
                else if (this.matchFalseTerminal())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    parsedOK = true;
                }
                else if (this.matchUnknownTerminal())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    parsedOK = true;
                }
            }
            if (parsedOK)
                this.nodeSubParse = newNode;
            else
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }

        /// <summary>
        /// Tries comparison, BETWEEN, IN, LIKE and IS NULL in that order, each from the same start.
        /// Each left operand is read as a generic list that stops at its own keywords. In 'a
        /// BETWEEN 1 AND 2', the comparison try reads 'a BETWEEN 1', finds AND instead of an
        /// operator and fails, and the BETWEEN try then succeeds.
        /// </summary>
        private bool parsePredicateType()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_PREDICATE_TYPE);

            if (this.parseComparisonPredicate())
            {
                newNode.setNextChild(this.nodeSubParse);
                parsedOK = true;
            }
            else
            {
                // Each try restores the cursor itself, and the cursor is also reset here before
                // the next try.
                this.scanner.scanPosition = beginPos;
                if (this.parseBetweenPredicate())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    parsedOK = true;
                }
                else
                {
                    this.scanner.scanPosition = beginPos;
                    if (this.parseInPredicate())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        parsedOK = true;
                    }
                    else
                    {
                        this.scanner.scanPosition = beginPos;
                        if (this.parseLikePredicate())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                            parsedOK = true;
                        }
                        else if (this.parseNullPredicate())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                            parsedOK = true;
                        }
                    }
                }
            }
            if (!parsedOK)
                this.scanner.scanPosition = beginPos;
            else
                this.nodeSubParse = newNode;
            return parsedOK;
        }

        /// <summary>
        /// value IS [NOT] NULL. The left side stops at IS, which is given as a string until-token.
        /// </summary>
        private bool parseNullPredicate()
        {
            bool parsedOK = false;

            int beginPos = this.scanner.scanPosition;
            object[] tokenList = { "is" };
            BaseSQLTreeNode newNode = null;
            if (this.parseValueExpression(tokenList))
            {
                newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE);
                newNode.setNextChild(this.nodeSubParse);
                if (this.matchIsTerminal())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    if (this.matchNotTerminal())
                        newNode.setNextChild(this.nodeSubParse);

                    if (this.matchNullTerminal())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        parsedOK = true;
                    }
                }
            }
            if (parsedOK)
                this.nodeSubParse = newNode;
            else
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }


        /// <summary>
        /// value op value, where op is an OPERATOR or '=' token. The right side stops at ')', so a
        /// comparison inside a parenthesized predicate leaves the closing parenthesis for
        /// parsePredicate. It otherwise ends at the first refused word, such as AND when predicate
        /// parsing is on.
        /// </summary>
        private bool parseComparisonPredicate()
        {
            bool parsedOK = false;

            int beginPos = this.scanner.scanPosition;
            // Until-tokens can be boxed token-type ints or keyword strings; parseAlmostAnything
            // tells them apart by their type.
            object[] tokenList = new object[2];
            tokenList[0] = SQLTokenTypes.CX_SUBTOKENTYPE_OPERATOR;
            tokenList[1] = SQLTokenTypes.CX_SUBTOKENTYPE_EQUALS;
            if (this.parseValueExpression(tokenList))
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_COMP_PREDICATE);
                newNode.setNextChild(this.nodeSubParse);
                if (this.matchCompareOpTerminal())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    object[] tokenList1 = new object[1];
                    tokenList1[0] = SQLTokenTypes.CX_SUBTOKENTYPE_RIGHTPAREN;
                    if (this.parseValueExpression(tokenList1))
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        parsedOK = true;
                    }
                }
                this.nodeSubParse = newNode;
            }

            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// value [NOT] BETWEEN low AND high. The low bound stops at AND, and the high bound stops
        /// at ')' or at the first refused word.
        /// </summary>
        private bool parseBetweenPredicate()
        {
            bool parsedOK = false;

            int beginPos = this.scanner.scanPosition;
            object[] tokenList = new object[2];
            tokenList[0] = "not";
            tokenList[1] = "between";
            if (this.parseValueExpression(tokenList))
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_BETWEEN_PREDICATE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.matchNotTerminal())
                    newNode.setNextChild(this.nodeSubParse);

                if (this.matchBetweenTerminal())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    object[] tokenList1 = new object[1];
                    tokenList1[0] = "and";
                    if (this.parseValueExpression(tokenList1))
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        if (this.matchAndTerminal())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                            object[] tokenList2 = new object[1];
                            tokenList2[0] = SQLTokenTypes.CX_SUBTOKENTYPE_RIGHTPAREN;
                            if (this.parseValueExpression(tokenList2))
                            {
                                newNode.setNextChild(this.nodeSubParse);
                                this.nodeSubParse = newNode;
                                parsedOK = true;
                            }
                        }
                    }
                }
            }

            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// value [NOT] IN followed by a parenthesized query or a list. For 'x IN (1, 2)', each
        /// value is read up to a comma or ')', the separators are attached to the PAREN_EXPRESSION
        /// node, and the loop ends at ')'.
        /// </summary>
        private bool parseInPredicate()
        {
            bool parsedOK = false;
            BaseSQLTreeNode inPredNode=null;
            int beginPos = this.scanner.scanPosition;
            object[] tokenList = new object[2];
            tokenList[0] = "in";
            tokenList[1] = "not";
            if (this.parseValueExpression(tokenList))
            {
                inPredNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_IN_PREDICATE);
                inPredNode.setNextChild(this.nodeSubParse);
                if (this.matchNotTerminal())
                    inPredNode.setNextChild(this.nodeSubParse);

                if (this.matchInTerminal())
                {
                    inPredNode.setNextChild(this.nodeSubParse);
                    // A query is tried first. It parses only where parseQueryExpression is
                    // enabled; otherwise the list form is used.
                    if (this.parseSubQuery())
                    {
                        inPredNode.setNextChild(this.nodeSubParse);
                    }
                    else if (this.matchLeftParenTerminal())
                    {
                        BaseSQLTreeNode expressionListNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_PAREN_EXPRESSION);
                        inPredNode.setNextChild(expressionListNode);
                        expressionListNode.setNextChild(this.nodeSubParse);

                        object[] tokenList1 = new object[2];
                        tokenList1[0] = SQLTokenTypes.CX_SUBTOKENTYPE_COMMA;
                        tokenList1[1] = SQLTokenTypes.CX_SUBTOKENTYPE_RIGHTPAREN;
                        bool moreInList = true;
                        // Set before the loop; a value without a following comma or ')' clears it
                        // and ends the loop. An empty '()' still parses, because an until-token
                        // seen first counts as success with nothing read.
                        parsedOK = true;

                        do
                        {
                            if (this.parseValueExpression(tokenList1))
                            {
                                expressionListNode.setNextChild(this.nodeSubParse);
                                if (this.matchCommaTerminal())  // more to come
                                {
                                    expressionListNode.setNextChild(this.nodeSubParse);
                                }
                                else if (this.matchRightParenTerminal())  // we're done
                                {
                                    expressionListNode.setNextChild(this.nodeSubParse);
                                    moreInList = false;
                                }
                                else
                                    parsedOK = false;
                            }
                            else
                                parsedOK = false;
                        }
                        while ((parsedOK == true) && (moreInList != false));
                    }
                }
            }
            if (parsedOK)
            {
                this.nodeSubParse = inPredNode;
            }
            else
            {
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }


        /// <summary>
        /// value [NOT] LIKE pattern [ESCAPE c]. The pattern stops at ESCAPE or ')'. After ESCAPE,
        /// exactly one more token is taken.
        /// </summary>
        private bool parseLikePredicate()
        {
            bool parsedOK = false;
            BaseSQLTreeNode likePredNode=null;
            int beginPos = this.scanner.scanPosition;
            object[] tokenList = new object[2];
            tokenList[0] = "like";
            tokenList[1] = "not";
            if (this.parseValueExpression(tokenList))
            {
                likePredNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_LIKE_PREDICATE);
                likePredNode.setNextChild(this.nodeSubParse);
                if (this.matchNotTerminal())
                    likePredNode.setNextChild(this.nodeSubParse);

                if (this.matchLikeTerminal())
                {
                    likePredNode.setNextChild(this.nodeSubParse);
                    object[] tokenList2 = new object[2];
                    tokenList2[0] = "escape";
                    tokenList2[1] = SQLTokenTypes.CX_SUBTOKENTYPE_RIGHTPAREN;
                    if (this.parseValueExpression(tokenList2))
                    {
                        likePredNode.setNextChild(this.nodeSubParse);

                        if (this.matchEscapeTerminal())
                        {
                            likePredNode.setNextChild(this.nodeSubParse);
                            this.matchAnyToken();  // need to get the rest of the string literal for the Escape
                            likePredNode.setNextChild(this.nodeSubParse);
                        }
                        parsedOK = true;
                    }
                }
            }
            if (parsedOK)
            {
                this.nodeSubParse = likePredNode;
            }
            else
            {
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }

        /// <summary>
        /// Reads a required generic list that stops before any of the given until-tokens and wraps
        /// it in a node whose type is the literal given here. The until-token itself is not
        /// consumed.
        /// </summary>
        private bool parseValueExpression(object[] lookAheadTerminatingTokens)
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;
            BaseSQLTreeNode valueExpressionNode = new BaseSQLTreeNode(1047);
            if (this.parseAlmostAnything(/*mustBeNonNull*/true, /*ignoreKeyWords*/false, lookAheadTerminatingTokens))
            {
                valueExpressionNode.setNextChild(this.nodeSubParse);
                parsedOK = true;
            }
            if (!parsedOK)
                this.scanner.scanPosition = beginPos;
            else
            {
                this.nodeSubParse = valueExpressionNode;
            }

            return parsedOK;
        }

        /// <summary>
        /// GROUP BY followed by at least one item. When GROUP BY is absent, this succeeds with a
        /// null node.
        /// </summary>
        private bool parseGroupByClause()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            if (this.matchGroupBy())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_GROUP_BY_CLAUSE);
                newNode.setNextChild(this.nodeSubParse);
                if (this.parseAlmostAnything(/*mustBeNonNull*/true, /*ignoreKeyWords*/false, /*untilTokens*/null))
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                    parsedOK = true;
                }
            }
            else
            {
                parsedOK = true;
            }
            if (!parsedOK)
                this.nodeSubParse = null;

            return parsedOK;
        }

        /// <summary>
        /// HAVING uses the same predicate parser as WHERE. When HAVING is absent, this succeeds
        /// with a null node.
        /// </summary>
        private bool parseHavingClause()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;

            if (this.matchHavingTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_HAVING_CLAUSE);
                newNode.setNextChild(this.nodeSubParse);
                if (parsePredicate())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                    parsedOK = true;
                }
            }
            else
                parsedOK = true;

            if (!parsedOK)
                this.nodeSubParse = null;

            return parsedOK;
        }

        /// <summary>
        /// FOR UPDATE [OF list] or FOR READ ONLY. Any other word after FOR fails the clause and
        /// gives the FOR back, which makes parseSelectStatement fail. On success the processor is
        /// told which kind was seen; when FOR is absent, this succeeds with a null node.
        /// </summary>
        private bool parseForClause()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            if (this.matchForTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_FOR_CLAUSE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.matchUpdateTerminal())
                {
                    newNode.setNextChild(this.nodeSubParse);

                    if (this.matchOfTerminal())
                    {
                        newNode.setNextChild(this.nodeSubParse);

                        if (this.parseList())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                            this.nodeSubParse = newNode;
                            if (this.sqlProcessor != null)
                                this.sqlProcessor.hasForUpdate(true); // this tells about the for update
                            parsedOK = true;
                        }
                    }
                    else
                    {
                        this.nodeSubParse = newNode;
                        if (this.sqlProcessor != null)
                            this.sqlProcessor.hasForUpdate(true); // this tells about the for update
                        parsedOK = true;
                    }
                }
                else if (this.matchReadTerminal())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    if (this.matchOnlyTerminal())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = newNode;
                        if (this.sqlProcessor != null)
                            this.sqlProcessor.hasForReadOnly(true); // this tells us about the for read only
                        parsedOK = true;
                    }
                }
            }
            else
                parsedOK = true;

            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }

            return parsedOK;
        }

        /// <summary>
        /// UNION, INTERSECT or EXCEPT, then an optional ALL and CORRESPONDING [BY (...)], then the
        /// next query. The next query goes through parseQueryExpression again, which reads its own
        /// set operation, so 'A UNION B UNION C' nests to the right.
        /// </summary>
        private bool parseSetOperation()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;

            if (this.parseSetOperator())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SET_OPERATION);
                newNode.setNextChild(this.nodeSubParse);

                if (this.parseAllPart())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    if (this.parseCorrespondingClause())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        if (this.parseSetOperationLastPart())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                            this.nodeSubParse = newNode;
                            parsedOK = true;
                        }
                    }
                }
            }
            else
                parsedOK = true;

            if (!parsedOK)
                this.nodeSubParse = null;

            return parsedOK;
        }

        /// <summary>
        /// CORRESPONDING with an optional BY part. When CORRESPONDING is absent, this succeeds with
        /// a null node.
        /// </summary>
        private bool parseCorrespondingClause()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;

            if (this.matchCorrespondingTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.parseByPart())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                    parsedOK = true;
                }
            }
            else
                parsedOK = true;

            if (!parsedOK)
                this.nodeSubParse = null;

            return parsedOK;
        }

        /// <summary>
        /// BY must be followed by a parenthesized group. Without BY, this succeeds with nothing.
        /// </summary>
        private bool parseByPart()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;

            if (this.matchByTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.parseParenthesizedExpression())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                    parsedOK = true;
                }
            }
            else
            {
                this.nodeSubParse = null;
                parsedOK = true;
            }

            if (!parsedOK)
                this.nodeSubParse = null;

            return parsedOK;
        }

        /// <summary>
        /// The right-hand query of a set operation. When parseQueryExpression fails, the right side
        /// is kept as a generic list instead. Because tableInfo is still set by the enclosing
        /// SELECT, this query counts as nested and its FROM tables are not recorded.
        /// </summary>
        private bool parseSetOperationLastPart()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;

            if (this.parseQueryExpression())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE);
                newNode.setNextChild(this.nodeSubParse);
                this.nodeSubParse = newNode;
                parsedOK = true;
            }
            else if (this.parseAlmostAnything(/*mustBeNonNull*/true, /*ignoreKeyWords*/false, /*untilTokens*/null))
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE);
                newNode.setNextChild(this.nodeSubParse);
                this.nodeSubParse = newNode;
                parsedOK = true;
            }


            if (!parsedOK)
                this.nodeSubParse = null;

            return parsedOK;
        }

        /// <summary>
        /// ORDER BY followed by at least one item. When ORDER BY is absent, this succeeds with a
        /// null node.
        /// </summary>
        private bool parseOrderByClause()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;

            if (this.matchOrderByTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_ORDER_BY_CLAUSE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.parseAlmostAnything(/*mustBeNonNull*/true, /*ignoreKeyWords*/false, /*untilTokens*/null))
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                    parsedOK = true;
                }
            }
            else
                parsedOK = true;

            if (!parsedOK)
                this.nodeSubParse = null;

            return parsedOK;
        }

        /// <summary>
        /// Optional ALL. This always succeeds, with a null node when ALL is absent.
        /// </summary>
        private bool parseAllPart()
        {
            this.nodeSubParse = null;

            if (this.matchAllTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE);
                newNode.setNextChild(this.nodeSubParse);
                this.nodeSubParse = newNode;
            }
            return true;
        }

        /// <summary>
        /// Optional column list. This always succeeds, with a null node when the list is absent, so
        /// parseInsertStatement needs no branch for the missing case.
        /// </summary>
        private bool parseColumnList()
        {
            this.nodeSubParse = null;

            if (this.parseParenthesizedExpression())
            {
                BaseSQLTreeNode columnList = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE);
                columnList.setNextChild(this.nodeSubParse);
                this.nodeSubParse = columnList;
            }
            return true;
        }



        /// <summary>
        /// Returns the matched set keyword node itself, without wrapping it.
        /// </summary>
        private bool parseSetOperator()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;

            if (this.matchUnionTerminal())
            {
                parsedOK = true;
            }
            else if (this.matchIntersectTerminal())
            {
                parsedOK = true;
            }
            else if (this.matchExceptTerminal())
            {
                parsedOK = true;
            }
            else
                this.nodeSubParse = null;

            if (!parsedOK)
                this.nodeSubParse = null;

            return parsedOK;
        }

        /// <summary>
        /// Core loop behind every 'anything' rule. Each round first peeks for an until-token
        /// without consuming it and stops with success if one is next. Otherwise it tries names,
        /// dots, unknown tokens, literals, escapes, parameters, commas, operators, subqueries and
        /// parenthesized groups, linking each result after the first. It stops at the first token
        /// none of these take, such as a refused keyword, ')', '}' or ';'. With '=' as until-token,
        /// 'f(a, b) = 1' yields 'f' and '(a, b)' and stops before '='.
        /// </summary>
        private bool parseAlmostAnything(bool mustBeNonNull, bool ignoreKeyWords, object[] untilTokens)
        {
            bool parsedOK = false;

            bool done = false;
            bool untilFound = false;

            BaseSQLTreeNode listNode = null;

            while (!done)
            {
                this.nodeSubParse = null;

                // run thru untilTokens to see if an until token is found.
                if (untilTokens != null)
                {
                    for (int i = 0; i < untilTokens.Length; i++)
                    {
                        bool match;
                        // Ints are token types checked with matchTerminal, and strings are
                        // keywords checked with matchKeywordTerminal. Both checks run in
                        // look-ahead mode, so the until-token stays for the caller.
                        if (untilTokens[i].GetType() == typeof(Int32))
                        {
                            match = this.matchTerminal((int)untilTokens[i], SQLNodeTypes.CX_NODETYPE_SQL_NODE, true);
                        }
                        else
                        {
                            match = this.matchKeywordTerminal((string)untilTokens[i], true);
                        }

                        if (match)
                        {
                            // An until-token ends the loop with success even when nothing was
                            // read, so mustBeNonNull matters only when the loop stops on an
                            // unaccepted token.
                            untilFound = true;
                            done = true;
                            parsedOK = true;
                            break;
                        }
                    }
                }

                // the expression.
                if (!untilFound)
                {
                    // parseSubQuery comes before parseParenthesizedExpression so that '(SELECT
                    // ...)' gets a query structure where SELECT parsing is enabled. The until
                    // check runs only between items, so a comma or ')' inside a nested group never
                    // stops the outer loop.
                    if (this.matchIdentifierOrUnknownKeyword(ignoreKeyWords) ||
                    this.matchDotTerminal() ||
                    this.matchUnknownTokenTerminal() ||
                    this.matchStringLiteralTerminal() ||
                    this.parseEscape() ||
                    this.parseParameter() ||
                    this.matchCommaTerminal() ||
                    this.matchCompareOpTerminal() ||
                    this.matchEqualOperatorTerminal() ||
                    this.parseSubQuery() ||
                    this.parseParenthesizedExpression())
                    {
                        if (listNode == null)
                            listNode = this.nodeSubParse;
                        else
                            listNode.addNextSibling(this.nodeSubParse);

                        parsedOK = true;
                    }
                    else
                    {
                        // Only a loop that read nothing can still be failing here. With
                        // mustBeNonNull false, an empty result succeeds with a null node.
                        if (!mustBeNonNull)
                        {
                            this.nodeSubParse = null;
                            parsedOK = true;
                        }
                        done = true;
                    }
                }
            }
            if (!parsedOK)
                this.nodeSubParse = null;
            else
                this.nodeSubParse = listNode;

            return parsedOK;
        }

        /// <summary>
        /// '(' any text ')' with reserved words allowed inside, so '(SELECT x FROM u ORDER BY x)'
        /// parses here even where parseSubQuery cannot. '()' is accepted too. Without a matching
        /// ')', the cursor returns to before '('.
        /// </summary>
        private bool parseParenthesizedExpression()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            if (this.matchLeftParenTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_PAREN_EXPRESSION);
                newNode.setNextChild(this.nodeSubParse);

                // Keeps the '(' node just matched, because parseAlmostAnything overwrites
                // nodeSubParse. The inner items hang under that node, and the ')' hangs under the
                // PAREN_EXPRESSION node.
                BaseSQLTreeNode almostAnythingNode = this.nodeSubParse;
                if (this.parseAlmostAnything(/*mustBeNonNull*/false, /*ignoreKeyWords*/true, /*untilTokens*/null))
                {
                    almostAnythingNode.setNextChild(this.nodeSubParse);
                    if (this.matchRightParenTerminal())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = newNode;
                        parsedOK = true;
                    }
                }
            }
            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }

        /// <summary>
        /// '(' query ')', with the query node hanging under the '(' node. This fails where
        /// parseQueryExpression is disabled, or when the query has text it cannot take before ')',
        /// such as ORDER BY. parseAlmostAnything then tries parseParenthesizedExpression.
        /// </summary>
        private bool parseSubQuery()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            if (this.matchLeftParenTerminal())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_PAREN_EXPRESSION);
                newNode.setNextChild(this.nodeSubParse);

                BaseSQLTreeNode matchQueryExpression = this.nodeSubParse;
                if (this.parseQueryExpression())
                {
                    matchQueryExpression.setNextChild(this.nodeSubParse);
  
                    if (this.matchRightParenTerminal())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = newNode;
                        parsedOK = true;
                    }
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// Needs the ESCAPE flag. A '{' is first peeked for and given back, and then the escape
        /// kinds are tried in order: CALL, FN, OJ, T, D, TS, ESCAPE and EXT. Each kind asks
        /// getEscapeTranslationNeeded about its own type and reads the '{' again with that answer.
        /// A '{' that no kind accepts makes this fail with the cursor restored.
        /// </summary>
        private bool parseEscape()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            // can we process escapes?
            if ((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_ESCAPE) == 0)
                return false;

            int beginPos = this.scanner.scanPosition;

            // Matcher for all escapes, if this matches, truly this is an escape and we should proceed
            if (matchLeftBraceTerminal(0))
            {
                this.scanner.scanPosition = beginPos;
            }
            else
            {
                this.scanner.scanPosition = beginPos;
                return false;
            }

            // now call all of the escape handlers.
            if (this.parseCallEscape() ||
            this.parseFunctionEscape() ||
            this.parseOuterJoinEscape() ||
            this.parseTimeEscape() ||
            this.parseDateEscape() ||
            this.parseTimestampEscape() ||
            this.parseEscapeEscape() ||
            this.parseExtensionEscape())
            {
                parsedOK = true;
            }

            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }

        // Known external escapes fall in the class that implements escape_extension.
        // For now assume all external escapes conform to the extension escape.
        private bool parseExtensionEscape()
        {
            // { EXT name token }: the name must pass matchExtensionNameTerminal, and exactly one
            // unknown-type token must come before the closing brace.
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            int translationNeeded = this.getEscapeTranslationNeeded(SQLNodeTypes.CX_NODETYPE_EXTENSION_ESCAPE);

            if (matchLeftBraceTerminal(translationNeeded))
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_EXTENSION_ESCAPE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.matchExtTerminal())
                {
                    newNode.setNextChild(this.nodeSubParse);

                    if (this.matchExtensionNameTerminal())
                    {
                        newNode.setNextChild(this.nodeSubParse);

                        if (this.matchUnknownTokenTerminal())
                        {
                            newNode.setNextChild(this.nodeSubParse);

                            if (this.matchRightBraceTerminal(translationNeeded))
                            {
                                newNode.setNextChild(this.nodeSubParse);
                                this.nodeSubParse = newNode;
                                parsedOK = true;
                            }
                        }
                    }
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }


        /// <summary>
        /// Accepts an identifier only if CommonExtensionEscape.validateExtensionName approves it.
        /// Trailing white space is attached as a child, as with every terminal.
        /// </summary>
        private bool matchExtensionNameTerminal()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;
            BaseSQLToken token = this.scanner.getNextToken();

            if (token.Type == SQLTokenTypes.CX_SUBTOKENTYPE_IDENTIFIER)
            {
                if (CommonExtensionEscape.validateExtensionName(token.Value))
                {
                    BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE, token.Value);
                    this.matchWhiteSpaceOrComment();
                    if (this.nodeSubParse == null)
                        this.nodeSubParse = newNode;
                    else
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = newNode;
                    }
                    parsedOK = true;
                }
            }
            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }


        /// <summary>
        /// { T literal }. With no translation the literal is checked; otherwise the content is kept
        /// opaque. The D and TS escapes below follow the same pattern with their own keyword and
        /// node type.
        /// </summary>
        private bool parseTimeEscape()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            // When the answer is CX_ESCAPETRANSLATIONTYPE_BACKDOOR, the brace and keyword nodes
            // are rewritten to single spaces, which leaves only the escape's content as text.
            int translationNeeded = this.getEscapeTranslationNeeded(SQLNodeTypes.CX_NODETYPE_TIME_ESCAPE);

            if (matchLeftBraceTerminal(translationNeeded))
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_TIME_ESCAPE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.matchTTerminal(translationNeeded))
                {
                    newNode.setNextChild(this.nodeSubParse);
                    if (this.parseRemainingStringLiteralEscape(newNode, translationNeeded))
                    {
                        this.nodeSubParse = newNode;
                        parsedOK = true;
                    }
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// Same shape as the T escape, with the keyword D.
        /// </summary>
        private bool parseDateEscape()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            int translationNeeded = this.getEscapeTranslationNeeded(SQLNodeTypes.CX_NODETYPE_DATE_ESCAPE);

            if (matchLeftBraceTerminal(translationNeeded))
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_DATE_ESCAPE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.matchDTerminal(translationNeeded))
                {
                    newNode.setNextChild(this.nodeSubParse);

                    if (this.parseRemainingStringLiteralEscape(newNode, translationNeeded))
                    {
                        this.nodeSubParse = newNode;
                        parsedOK = true;
                    }
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// Same shape as the T escape, with the keyword TS. matchKeywordTerminal compares whole
        /// tokens, so a TS token never matches the T escape.
        /// </summary>
        private bool parseTimestampEscape()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            int translationNeeded = this.getEscapeTranslationNeeded(SQLNodeTypes.CX_NODETYPE_TIMESTAMP_ESCAPE);

            if (matchLeftBraceTerminal(translationNeeded))
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_TIMESTAMP_ESCAPE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.matchTsTerminal(translationNeeded))
                {
                    newNode.setNextChild(this.nodeSubParse);

                    if (this.parseRemainingStringLiteralEscape(newNode, translationNeeded))
                    {
                        this.nodeSubParse = newNode;
                        parsedOK = true;
                    }
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// { ESCAPE literal } shares the string-literal tail with the T, D and TS escapes.
        /// </summary>
        private bool parseEscapeEscape()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            int translationNeeded = this.getEscapeTranslationNeeded(SQLNodeTypes.CX_NODETYPE_ESCAPE_ESCAPE);

            if (matchLeftBraceTerminal(translationNeeded))
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_ESCAPE_ESCAPE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.matchEscapeTerminal())
                {
                    newNode.setNextChild(this.nodeSubParse);

                    if (this.parseRemainingStringLiteralEscape(newNode, translationNeeded))
                    {
                        this.nodeSubParse = newNode;
                        parsedOK = true;
                    }
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        // This handles the parsing of the string literal.
        private bool parseRemainingStringLiteralEscape(BaseSQLTreeNode nodeEscape, int translationNeeded)
        {
            // With CX_ESCAPETRANSLATIONTYPE_NONE, the escape must be exactly one string literal
            // followed by '}'. Otherwise everything up to the closing brace is read as opaque
            // pieces, and the escape node is retyped to SQL_NODE, so it no longer carries its
            // escape type. The pieces are attached to the node passed in.
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            // We'll parse if we don't have to translate.  Otherwise treat as black box.
            if (translationNeeded == SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE)
            {
                if (this.matchStringLiteralTerminal())
                {
                    nodeEscape.setNextChild(this.nodeSubParse);
                    if (this.matchRightBraceTerminal(translationNeeded))
                    {
                        nodeEscape.setNextChild(this.nodeSubParse);
                        parsedOK = true;
                    }
                }
            }
            else
            {
                // translation is needed.  So go into black box mode.
                this.parseRestOfEscape(translationNeeded); // parse up to the right brace;

                nodeEscape.setNextChild(this.nodeSubParse);
                nodeEscape.Type = SQLNodeTypes.CX_NODETYPE_SQL_NODE;
                parsedOK = true;
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }

            return parsedOK;
        }


        /// <summary>
        /// { FN name (args) }. With no translation, the name node gets the type returned by
        /// CommonFunctionEscape.validateScalarFunctionName, and the arguments are split into
        /// PARAMETER nodes. Otherwise the content is opaque and the node is retyped to SQL_NODE.
        /// </summary>
        private bool parseFunctionEscape()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            int translationNeeded = this.getEscapeTranslationNeeded(SQLNodeTypes.CX_NODETYPE_FUNCTION_ESCAPE);

            if (matchLeftBraceTerminal(translationNeeded))
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_FUNCTION_ESCAPE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.matchFnTerminal(translationNeeded))
                {
                    newNode.setNextChild(this.nodeSubParse);

                    // We'll parse if we don't have to translate.  Otherwise treat as black box.
                    if (translationNeeded == SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE)
                    {
                        if (this.matchScalarFunctionNameTerminal())
                        {
                            newNode.setNextChild(this.nodeSubParse);

                            if (this.parseEscapeParameterList())
                            {
                                newNode.setNextChild(this.nodeSubParse);
                                if (this.matchRightBraceTerminal(translationNeeded))
                                {
                                    newNode.setNextChild(this.nodeSubParse);
                                    this.nodeSubParse = newNode;
                                    parsedOK = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // translation is needed.  So go into black box mode.
                        this.parseRestOfEscape(translationNeeded); // parse up to the right brace;

                        newNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = newNode;
                        newNode.Type = SQLNodeTypes.CX_NODETYPE_SQL_NODE;
                        parsedOK = true;
                    }
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// Tries '{ ? = CALL name(args) }' first, typed CALL_OR_RETURN_ESCAPE, and then '{ CALL
        /// name(args) }', typed CALL_ESCAPE. The second try starts again from the '{' and asks for
        /// the translation again, since the two types can get different answers.
        /// </summary>
        private bool parseCallEscape()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;

            int beginPos = this.scanner.scanPosition;
            int translationNeeded;

            translationNeeded = this.getEscapeTranslationNeeded(SQLNodeTypes.CX_NODETYPE_CALL_OR_RETURN_ESCAPE);

            if (matchLeftBraceTerminal(translationNeeded))
            {
                // First try the one with the return parameter.
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_CALL_OR_RETURN_ESCAPE);
                newNode.setNextChild(this.nodeSubParse);
                // The return value must be a parameter, so this form needs the PARAMETER flag.
                if (this.parseParameter())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    if (this.matchEqualOperatorTerminal())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        if (this.matchCallTerminal())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                            if (this.parseRemainingCallEscape(newNode, translationNeeded))
                            {
                                this.nodeSubParse = newNode;
                                parsedOK = true;
                            }
                        }
                    }
                }
            }

            // If no luck, try the one without the return parameter.
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;

                // re-determine the translation level, without return parameter, for CALL escape.
                translationNeeded = this.getEscapeTranslationNeeded(SQLNodeTypes.CX_NODETYPE_CALL_ESCAPE);

                if (matchLeftBraceTerminal(translationNeeded))
                {
                    BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_CALL_ESCAPE);
                    newNode.setNextChild(this.nodeSubParse);
                    if (this.matchCallTerminal())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        if (this.parseRemainingCallEscape(newNode, translationNeeded))
                        {
                            this.nodeSubParse = newNode;
                            parsedOK = true;
                        }
                    }
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// With no translation, this reads a qualified procedure name, so 'pkg.proc' and 'proc;1'
        /// both work, then an optional argument list and '}'. Otherwise the rest up to '}' is
        /// opaque.
        /// </summary>
        private bool parseRemainingCallEscape(BaseSQLTreeNode nodeEscape, int translationNeeded)
        {
            bool parsedOK = false;
            this.nodeSubParse = null;

            int beginPos = this.scanner.scanPosition;

            if (translationNeeded == SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE)
            {
                if (this.parseQualifiedName())
                {
                    nodeEscape.setNextChild(this.nodeSubParse);
                    if (this.parseEscapeParameterList())
                    {
                        nodeEscape.setNextChild(this.nodeSubParse);
                        if (this.matchRightBraceTerminal(translationNeeded))
                        {
                            nodeEscape.setNextChild(this.nodeSubParse);
                            parsedOK = true;
                        }
                    }
                }
            }
            else
            {
                // translation is needed.  So go into black box mode.
                this.parseRestOfEscape(translationNeeded); // parse up to the right brace.

                nodeEscape.setNextChild(this.nodeSubParse);
                nodeEscape.Type = SQLNodeTypes.CX_NODETYPE_SQL_NODE;
                parsedOK = true;
            }

            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// { OJ join }. With FROM parsing on, getEscapeTranslationNeeded always answers NONE for
        /// this type, so the join is parsed and its tables are recorded. Otherwise the translator
        /// can ask for opaque handling.
        /// </summary>
        private bool parseOuterJoinEscape()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            // Set for the duration of the escape so that table references inside it are recorded
            // even before join words. It is cleared before returning.
            this.parsingOJEscape = true; // we're in the outer join escape

            int beginPos = this.scanner.scanPosition;

            // Determine if translation is needed.
            int translationNeeded = this.getEscapeTranslationNeeded(SQLNodeTypes.CX_NODETYPE_OUTER_JOIN_ESCAPE);

            if (this.matchLeftBraceTerminal(translationNeeded))
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_OUTER_JOIN_ESCAPE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.matchOjTerminal(translationNeeded))
                {
                    newNode.setNextChild(this.nodeSubParse);

                    if (translationNeeded == SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE)
                    {
                        if (this.parseOuterJoin())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                            if (this.matchRightBraceTerminal(translationNeeded))
                            {
                                newNode.setNextChild(this.nodeSubParse);
                                this.nodeSubParse = newNode;
                                parsedOK = true;
                            }
                        }
                    }
                    else
                    {
                        // translation is needed or someone asked for parsing it as a black box.  So go into black box mode.
                        this.parseRestOfEscape(translationNeeded); // parse up to the right brace

                        newNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = newNode;
                        newNode.Type = SQLNodeTypes.CX_NODETYPE_SQL_NODE;
                        parsedOK = true;
                    }
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }

            this.parsingOJEscape = false; // we're out of the outer join escape

            return parsedOK;
        }

        /// <summary>
        /// table join-type (join | table) ON condition. The right side tries a nested join first.
        /// In '{oj a LEFT OUTER JOIN b LEFT OUTER JOIN c ON x ON y}', the inner join covers b, c
        /// and 'x', stopping at ON because ON is refused as a name, and the outer join takes 'y'.
        /// </summary>
        private bool parseOuterJoin()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;
            // Table count on entry. On failure, the entries this attempt added are cut off again,
            // since parseTableReference records tables before the whole join is known to parse.
            int oldTableInfoCount = 0;
            if (this.tableInfo != null)
                oldTableInfoCount = this.tableInfo.Count;

            if (this.parseTableReference())
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE);
                newNode.setNextChild(this.nodeSubParse);

                if (this.parseJoinType(newNode))
                {
                    newNode.setNextChild(this.nodeSubParse);

                    if (this.parseOuterJoinOrTableReference())
                    {
                        newNode.setNextChild(this.nodeSubParse);

                        if (this.matchOnTerminal())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                            if (this.parseSearchCondition())
                            {
                                newNode.setNextChild(this.nodeSubParse);
                                this.nodeSubParse = newNode;
                                parsedOK = true;
                            }
                        }
                    }
                }
            }
            if (!parsedOK)
            {
                if (this.tableInfo != null)
                    this.tableInfo.RemoveRange(oldTableInfoCount, (this.tableInfo.Count - oldTableInfoCount));

                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }


        /// <summary>
        /// A nested join is tried first. Any table entries from that attempt are removed before a
        /// plain table reference is tried from the same place.
        /// </summary>
        private bool parseOuterJoinOrTableReference()
        {
            this.nodeSubParse = null;
            int oldTableInfoCount = 0;
            if (this.tableInfo != null)
                oldTableInfoCount = this.tableInfo.Count;

            if (this.parseOuterJoin())
            {
                return true;
            }

            if (this.tableInfo != null)
                this.tableInfo.RemoveRange(oldTableInfoCount, (this.tableInfo.Count - oldTableInfoCount));

            if (this.parseTableReference())
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Matches LEFT, RIGHT or FULL followed by OUTER JOIN; a plain 'LEFT JOIN' is refused. The
        /// join node passed in is retyped as soon as the direction word matches. If OUTER JOIN is
        /// missing, parseOuterJoin discards that node anyway.
        /// </summary>
        private bool parseJoinType(BaseSQLTreeNode nodeOuterJoin)
        {
            bool parsedOK = false;

            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            BaseSQLTreeNode blackNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE);

            if (this.matchLeftTerminal())
            {
                nodeOuterJoin.Type = SQLNodeTypes.CX_NODETYPE_LEFT_OUTER_JOIN;
                blackNode.setNextChild(this.nodeSubParse);
                parsedOK = true;
            }
            else if (this.matchRightTerminal())
            {
                nodeOuterJoin.Type = SQLNodeTypes.CX_NODETYPE_RIGHT_OUTER_JOIN;
                blackNode.setNextChild(this.nodeSubParse);
                parsedOK = true;
            }
            else if (this.matchFullTerminal())
            {
                nodeOuterJoin.Type = SQLNodeTypes.CX_NODETYPE_FULL_OUTER_JOIN;
                blackNode.setNextChild(this.nodeSubParse);
                parsedOK = true;
            }

            if (parsedOK)
            {
                parsedOK = false;
                if (this.matchKeywordTerminal("outer", false))
                {
                    blackNode.setNextChild(this.nodeSubParse);

                    if (this.matchKeywordTerminal("join", false))
                    {
                        blackNode.setNextChild(this.nodeSubParse);

                        this.nodeSubParse = blackNode;
                        parsedOK = true;
                    }
                }
            }


            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// name [correlation] [, table ...]. The name is recorded in tableInfo when FROM parsing is
        /// on, a list exists and no join word follows it. For 'FROM a x, b' the entries are {a, x}
        /// and {b, null}. The comma recursion attaches the later tables under this TABLE_NODE.
        /// </summary>
        private bool parseTableReference()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            BaseSQLTreeNode newNode = null;

            if (this.parseQualifiedName())
            {
                newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_TABLE_NODE);
                newNode.setNextChild(this.nodeSubParse);
                object[] newTableInfo = null;
                if ((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_FROM) != 0
                && this.tableInfo != null
                && !this.lookAheadForVerboseJoinOutsideOJEscape())
                {
                    newTableInfo = new object[2];
                    // nodeSubParse is still the name node here, because the look-ahead restores it
                    // after peeking.
                    newTableInfo[0] = this.nodeSubParse;
                    this.tableInfo.Add(newTableInfo);
                }

                if (this.parseCorrelationName())
                {
                    newNode.setNextChild(this.nodeSubParse);
                    parsedOK = true;
                    if ((this.tableInfo != null)
                    && (newTableInfo != null)
                    && !this.lookAheadForVerboseJoinOutsideOJEscape())
                    {
                        newTableInfo[1] = this.nodeSubParse;
                    }
                }

                // Comma separated table lists, as in SELECT * FROM a, b, are allowed.
                if ((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_FROM) != 0)
                {
                    if (this.matchCommaTerminal())
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        if (this.parseTableReference())
                        {
                            newNode.setNextChild(this.nodeSubParse);
                        }
                    }
                }
                if (parsedOK)
                    this.nodeSubParse = newNode;
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// Look ahead for verbose joins
        /// </summary>
        private bool lookAheadForVerboseJoinOutsideOJEscape()
        {
            // Peeks one token and reports whether it is CROSS, LEFT, RIGHT, FULL, INNER or ON.
            // Inside an outer join escape it answers false without peeking. Both nodeSubParse and
            // the cursor are put back, because callers use the node from their previous match
            // right after this call.
            if (parsingOJEscape == true)
                return false;

            bool joinFound = false;
            BaseSQLTreeNode tempNode = this.nodeSubParse;
            int beginPos = this.scanner.scanPosition;

            if (this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_IDENTIFIER, SQLNodeTypes.CX_NODETYPE_SQL_NODE, /*lookAheadOnly*/false))
            {
                if (this.nodeSubParse.equalsIgnoreCase("CROSS")
                    || this.nodeSubParse.equalsIgnoreCase("LEFT")
                    || this.nodeSubParse.equalsIgnoreCase("RIGHT")
                    || this.nodeSubParse.equalsIgnoreCase("FULL")
                    || this.nodeSubParse.equalsIgnoreCase("INNER")
                    || this.nodeSubParse.equalsIgnoreCase("ON"))
                {
                    joinFound = true;
                }
            }

            this.nodeSubParse = tempNode;
            this.scanner.scanPosition = beginPos;

            return joinFound;
        }


        /// <summary>
        /// Optional alias: any name that is not a refused word. This always succeeds and leaves
        /// nodeSubParse null when no alias follows, so a table followed by WHERE or ON gets no
        /// alias.
        /// </summary>
        private bool parseCorrelationName()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            if (matchIdentifierOrUnknownKeyword(/*ignoreKeyWords*/false))
            {
                parsedOK = true;
            }
            else
            {
                parsedOK = true;  // they don't have to be there.
            }

            if (!parsedOK)
                this.nodeSubParse = null;

            return parsedOK;
        }

        /// <summary>
        /// The condition is kept as one generic list that ends at the first refused word, '}' or
        /// ')'. On failure, the empty node of the literal type is left in nodeSubParse instead of
        /// null.
        /// </summary>
        private bool parseSearchCondition()
        {
            // Go ahead and match this as a black box since parsing a search condition is mostly irrelevant.
            bool parsedOK = false;
            this.nodeSubParse = null;

            BaseSQLTreeNode newNode = new BaseSQLTreeNode(1038);

            int beginPos = this.scanner.scanPosition;

            if (this.parseAlmostAnything(/*mustBeNonNull*/true, /*ignoreKeyWords*/false, /*untilTokens*/null))
            {
                newNode.setNextChild(this.nodeSubParse);
                this.nodeSubParse = newNode;
                parsedOK = true;
            }

            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = newNode; // something that can be used.
            }
            return parsedOK;
        }

        /// <summary>
        /// '()' and '(args)' give a PAREN_EXPRESSION node with the parentheses and arguments as
        /// children, and no '(' at all gives the same node empty. A '(' without a matching ')'
        /// fails and rewinds.
        /// </summary>
        private bool parseEscapeParameterList()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            BaseSQLTreeNode parameterListNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_PAREN_EXPRESSION);
            int beginPos = this.scanner.scanPosition;

            if (this.matchLeftParenTerminal())
            {
                parameterListNode.setNextChild(this.nodeSubParse);

                if (this.matchRightParenTerminal())
                {
                    parameterListNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = parameterListNode;
                    parsedOK = true;
                }
                else
                {
                    this.parseEscapeParameters();

                    parameterListNode.setNextChild(this.nodeSubParse);

                    if (this.matchRightParenTerminal())
                    {
                        parameterListNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = parameterListNode;
                        parsedOK = true;
                    }
                }
            }
            else  // allow a missing list in the function escape.  Eg: fn curtime
            {
                this.nodeSubParse = parameterListNode;
                parsedOK = true;
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// Splits arguments at top-level commas by recursion: one PARAMETER node, then, if a comma
        /// follows, the comma and the remaining arguments linked as its siblings. 'a, b, c' gives
        /// three PARAMETER nodes with the two commas between them, and the recursion depth grows
        /// with the number of arguments.
        /// </summary>
        private void parseEscapeParameters()
        {
            this.nodeSubParse = null;
            this.parseEscapeParameter();
            BaseSQLTreeNode almostAnythingNode = this.nodeSubParse;
            if (this.matchCommaTerminal())
            {
                almostAnythingNode.addNextSibling(this.nodeSubParse);
                this.parseEscapeParameters();
                almostAnythingNode.addNextSibling(this.nodeSubParse);
                this.nodeSubParse = almostAnythingNode;
                return;
            }
            this.nodeSubParse = almostAnythingNode;
        }

        /// <summary>
        /// Wraps whatever components follow in a PARAMETER node, so an empty argument still yields
        /// a PARAMETER node.
        /// </summary>
        private void parseEscapeParameter()
        {
            this.nodeSubParse = null;
            BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_PARAMETER);
            this.parseEscapeParameterComponents();
            newNode.setNextChild(this.nodeSubParse);
            this.nodeSubParse = newNode;
        }

        /// <summary>
        /// Takes tokens one at a time by recursion until one is not accepted, so a comma, ')' or
        /// '}' ends an argument. Unlike parseAlmostAnything, it accepts semicolons and ignores
        /// reserved words, and it takes '=' but not OPERATOR tokens.
        /// </summary>
        private void parseEscapeParameterComponents()
        {
            this.nodeSubParse = null;
            if (this.matchIdentifierOrUnknownKeyword(/*ignoreKeyWords*/true) ||
            this.matchUnknownTokenTerminal() ||
            this.matchStringLiteralTerminal() ||
            this.matchDotTerminal() ||
            this.parseParameter() ||
            this.matchSemicolonTerminal() ||
            this.matchEqualOperatorTerminal() ||
            this.parseSubQuery() ||
            this.parseEscape() ||
            this.parseParenthesizedExpression())
            {
                BaseSQLTreeNode almostAnythingNode = this.nodeSubParse;
                this.parseEscapeParameterComponents();
                almostAnythingNode.addNextSibling(this.nodeSubParse);
                this.nodeSubParse = almostAnythingNode;
            }
        }

        /// <summary>
        /// Reads an escape's content as opaque pieces, by recursion, up to and including the
        /// closing brace, or up to the end of the text. Each round gathers plain tokens until a
        /// parameter or a brace, then stops at the end of the text or at '}', or else parses a
        /// nested escape or parameter, or takes one token, and recurses. With parameter parsing on,
        /// '{fn LEFT(?, 2)}' yields 'LEFT(', the parameter, ', 2)' and the closing brace.
        /// </summary>
        private void parseRestOfEscape(int translationNeeded)
        {
            this.nodeSubParse = null;
            BaseSQLTreeNode almostAnythingNode = null;
            int[] exceptionTokenList = new int[5];
            exceptionTokenList[0] = SQLTokenTypes.CX_SUBTOKENTYPE_QUESTION_MARK_PARAMETER;
            exceptionTokenList[1] = SQLTokenTypes.CX_SUBTOKENTYPE_NAMED_PARAMETER;
            exceptionTokenList[2] = SQLTokenTypes.CX_SUBTOKENTYPE_COLON_PARAMETER;
            exceptionTokenList[3] = SQLTokenTypes.CX_SUBTOKENTYPE_LEFTBRACE;
            exceptionTokenList[4] = SQLTokenTypes.CX_SUBTOKENTYPE_RIGHTBRACE;

            if (this.matchAlmostAnyTokens(exceptionTokenList))
            {
                if (almostAnythingNode == null)
                    almostAnythingNode = this.nodeSubParse;
                else
                    almostAnythingNode.addNextSibling(this.nodeSubParse);

                this.nodeSubParse = null;
            }

            // The closing brace ends the recursion and, under BACKDOOR, becomes a single space. A
            // missing brace makes the escape run to the end of the text.
            if (this.matchEndOfStatementTerminal() || this.matchRightBraceTerminal(translationNeeded))
            {
                if (almostAnythingNode == null)
                    almostAnythingNode = this.nodeSubParse;
                else
                    almostAnythingNode.addNextSibling(this.nodeSubParse);

                this.nodeSubParse = almostAnythingNode;
                return;
            }
            // hit a parameter or a nested escape, we break out of the black box here.
            if (this.parseEscape() ||
            this.parseParameter())
            {

            }
            else
                this.matchAnyToken();

            if (almostAnythingNode == null)
                almostAnythingNode = this.nodeSubParse;
            else
                almostAnythingNode.addNextSibling(this.nodeSubParse);

            this.parseRestOfEscape(translationNeeded);
            almostAnythingNode.addNextSibling(this.nodeSubParse);
            this.nodeSubParse = almostAnythingNode;
        }

        /// <summary>
        /// Needs the PARAMETER flag. It accepts the question-mark, named and colon kinds, each with
        /// its own node type.
        /// </summary>
        private bool parseParameter()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            if ((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_PARAMETER) != 0)
            {
                if (this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_QUESTION_MARK_PARAMETER, SQLNodeTypes.CX_NODETYPE_QUESTION_MARK_PARAMETER, /*lookAheadOnly*/false) ||
                this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_NAMED_PARAMETER, SQLNodeTypes.CX_NODETYPE_NAMED_PARAMETER, /*lookAheadOnly*/false) ||
                this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_COLON_PARAMETER, SQLNodeTypes.CX_NODETYPE_COLON_PARAMETER, /*lookAheadOnly*/false))
                {
                    parsedOK = true;
                }
            }
            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }

            return parsedOK;
        }

        /// <summary>
        /// Two-word match: the BY node becomes a child of the GROUP node, which is returned. If BY
        /// is missing, GROUP is given back; GROUP is refused as a name, so a list ends there.
        /// </summary>
        private bool matchGroupBy()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            if (this.matchKeywordTerminal("group", /*lookAheadOnly*/false))
            {
                BaseSQLTreeNode newNode = this.nodeSubParse;
                if (this.matchKeywordTerminal("by", /*lookAheadOnly*/false))
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                    parsedOK = true;
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        private bool matchHavingTerminal()
        {
            return this.matchKeywordTerminal("having", /*lookAheadOnly*/false);
        }

        private bool matchForTerminal()
        {
            return this.matchKeywordTerminal("for", /*lookAheadOnly*/false);
        }

        private bool matchOfTerminal()
        {
            return this.matchKeywordTerminal("of", /*lookAheadOnly*/false);
        }
        private bool matchReadTerminal()
        {
            return this.matchKeywordTerminal("read", /*lookAheadOnly*/false);
        }
        private bool matchOnlyTerminal()
        {
            return this.matchKeywordTerminal("only", /*lookAheadOnly*/false);
        }

        /// <summary>
        /// Same two-word pattern as matchGroupBy, with ORDER as the returned head node.
        /// </summary>
        private bool matchOrderByTerminal()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            if (this.matchKeywordTerminal("order", /*lookAheadOnly*/false))
            {
                BaseSQLTreeNode newNode = this.nodeSubParse;
                if (this.matchKeywordTerminal("by", /*lookAheadOnly*/false))
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                    parsedOK = true;
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        private bool matchUnionTerminal()
        {
            return this.matchKeywordTerminal("union", /*lookAheadOnly*/false);
        }

        private bool matchIntersectTerminal()
        {
            return this.matchKeywordTerminal("intersect", /*lookAheadOnly*/false);
        }

        private bool matchExceptTerminal()
        {
            return this.matchKeywordTerminal("except", /*lookAheadOnly*/false);
        }

        private bool matchByTerminal()
        {
            return this.matchKeywordTerminal("by", /*lookAheadOnly*/false);
        }

        /// <summary>
        /// Same two-word pattern for CREATE TABLE. 'CREATE INDEX' fails here and falls through to
        /// the unknown-statement parse.
        /// </summary>
        private bool matchCreateTable()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            if (this.matchKeywordTerminal("create", /*lookAheadOnly*/false))
            {
                BaseSQLTreeNode newNode = this.nodeSubParse;
                if (this.matchKeywordTerminal("table", /*lookAheadOnly*/false))
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                    parsedOK = true;
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }
        private bool matchSelectTerminal()
        {
            return this.matchKeywordTerminal("select", /*lookAheadOnly*/false);
        }

        private bool matchFromTerminal()
        {
            return this.matchKeywordTerminal("from", /*lookAheadOnly*/false);
        }

        private bool matchWhereTerminal()
        {
            return this.matchKeywordTerminal("where", /*lookAheadOnly*/false);
        }

        private bool matchNotTerminal()
        {
            return this.matchKeywordTerminal("not", /*lookAheadOnly*/false);
        }

        private bool matchNullTerminal()
        {
            return this.matchKeywordTerminal("null", /*lookAheadOnly*/false);
        }

        private bool matchExistsTerminal()
        {
            return this.matchKeywordTerminal("exists", /*lookAheadOnly*/false);
        }

        private bool matchBetweenTerminal()
        {
            return this.matchKeywordTerminal("between", /*lookAheadOnly*/false);
        }

        private bool matchLikeTerminal()
        {
            return this.matchKeywordTerminal("like", /*lookAheadOnly*/false);
        }

        private bool matchInTerminal()
        {
            return this.matchKeywordTerminal("in", /*lookAheadOnly*/false);
        }


        private bool matchAllTerminal()
        {
            return this.matchKeywordTerminal("all", /*lookAheadOnly*/false);
        }

        private bool matchCorrespondingTerminal()
        {
            return this.matchKeywordTerminal("corresponding", /*lookAheadOnly*/false);
        }

        private bool matchAndTerminal()
        {
            return this.matchKeywordTerminal("and", /*lookAheadOnly*/false);
        }

        private bool matchOrTerminal()
        {
            return this.matchKeywordTerminal("or", /*lookAheadOnly*/false);
        }

        private bool matchIsTerminal()
        {
            return this.matchKeywordTerminal("is", /*lookAheadOnly*/false);
        }

        private bool matchTrueTerminal()
        {
            return this.matchKeywordTerminal("true", /*lookAheadOnly*/false);
        }

        private bool matchFalseTerminal()
        {
            return this.matchKeywordTerminal("false", /*lookAheadOnly*/false);
        }

        private bool matchUnknownTerminal()
        {
            return this.matchKeywordTerminal("unknown", /*lookAheadOnly*/false);
        }

        private bool matchInsertTerminal()
        {
            return this.matchKeywordTerminal("insert", /*lookAheadOnly*/false);
        }

        private bool matchDeleteTerminal()
        {
            return this.matchKeywordTerminal("delete", /*lookAheadOnly*/false);
        }

        private bool matchSetTerminal()
        {
            return this.matchKeywordTerminal("set", /*lookAheadOnly*/false);
        }

        private bool matchIntoTerminal()
        {
            return this.matchKeywordTerminal("into", /*lookAheadOnly*/false);
        }

        private bool matchUpdateTerminal()
        {
            return this.matchKeywordTerminal("update", /*lookAheadOnly*/false);
        }

        private bool matchValuesTerminal()
        {
            return this.matchKeywordTerminal("values", /*lookAheadOnly*/false);
        }

        private bool matchDefaultTerminal()
        {
            return this.matchKeywordTerminal("default", /*lookAheadOnly*/false);
        }

        private bool matchOnTerminal()
        {
            return this.matchKeywordTerminal("ON", /*lookAheadOnly*/false);
        }

        private bool matchCrossTerminal()
        {
            return this.matchKeywordTerminal("CROSS", /*lookAheadOnly*/false);
        }

        private bool matchInnerTerminal()
        {
            return this.matchKeywordTerminal("INNER", /*lookAheadOnly*/false);
        }

        private bool matchJoinTerminal()
        {
            return this.matchKeywordTerminal("JOIN", /*lookAheadOnly*/false);
        }

        private bool matchUsingTerminal()
        {
            return this.matchKeywordTerminal("USING", /*lookAheadOnly*/false);
        }

        private bool matchLeftTerminal()
        {
            return this.matchKeywordTerminal("left", /*lookAheadOnly*/false);
        }

        private bool matchRightTerminal()
        {
            return this.matchKeywordTerminal("right", /*lookAheadOnly*/false);
        }

        private bool matchFullTerminal()
        {
            return this.matchKeywordTerminal("full", /*lookAheadOnly*/false);
        }


        private bool matchOuterTerminal()
        {
            return this.matchKeywordTerminal("OUTER", /*lookAheadOnly*/false);
        }

        private bool matchOuterJoinTerminal()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            if (this.matchKeywordTerminal("outer", /*lookAheadOnly*/false))
            {
                BaseSQLTreeNode newNode = this.nodeSubParse;
                if (this.matchKeywordTerminal("join", /*lookAheadOnly*/false))
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                    parsedOK = true;
                }
            }
            if (!parsedOK)
            {
                this.scanner.scanPosition = beginPos;
                this.nodeSubParse = null;
            }
            return parsedOK;
        }

        /// <summary>
        /// Under BACKDOOR, the OJ keyword node is blanked to one space, like the braces. FN, D, T
        /// and TS below do the same.
        /// </summary>
        private bool matchOjTerminal(int translationNeeded)
        {
            bool parsedOK = this.matchKeywordTerminal("OJ", /*lookAheadOnly*/false);
            if (parsedOK && (translationNeeded == SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_BACKDOOR))
            {
                this.nodeSubParse.Value = " ";
                this.nodeSubParse.Type = SQLNodeTypes.CX_NODETYPE_WHITE_SPACE;
            }
            return parsedOK;
        }


        private bool matchCallTerminal()
        {
            return this.matchKeywordTerminal("CALL", /*lookAheadOnly*/false);
        }

        private bool matchExtTerminal()
        {
            return this.matchKeywordTerminal("EXT", /*lookAheadOnly*/false);
        }

        private bool matchFnTerminal(int translationNeeded)
        {
            bool parsedOK = this.matchKeywordTerminal("FN", /*lookAheadOnly*/false);
            if (parsedOK && (translationNeeded == SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_BACKDOOR))
            {
                this.nodeSubParse.Value = " ";
                this.nodeSubParse.Type = SQLNodeTypes.CX_NODETYPE_WHITE_SPACE;
            }
            return parsedOK;
        }

        private bool matchDTerminal(int translationNeeded)
        {
            bool parsedOK = this.matchKeywordTerminal("D", /*lookAheadOnly*/false);
            if (parsedOK && (translationNeeded == SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_BACKDOOR))
            {
                this.nodeSubParse.Value = " ";
                this.nodeSubParse.Type = SQLNodeTypes.CX_NODETYPE_WHITE_SPACE;
            }
            return parsedOK;
        }


        private bool matchTTerminal(int translationNeeded)
        {
            bool parsedOK = this.matchKeywordTerminal("T", /*lookAheadOnly*/false);
            if (parsedOK && (translationNeeded == SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_BACKDOOR))
            {
                this.nodeSubParse.Value = " ";
                this.nodeSubParse.Type = SQLNodeTypes.CX_NODETYPE_WHITE_SPACE;
            }
            return parsedOK;
        }

        private bool matchTsTerminal(int translationNeeded)
        {
            bool parsedOK = this.matchKeywordTerminal("TS", /*lookAheadOnly*/false);
            if (parsedOK && (translationNeeded == SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_BACKDOOR))
            {
                this.nodeSubParse.Value = " ";
                this.nodeSubParse.Type = SQLNodeTypes.CX_NODETYPE_WHITE_SPACE;
            }
            return parsedOK;
        }


        private bool matchEscapeTerminal()
        {
            return this.matchKeywordTerminal("ESCAPE", /*lookAheadOnly*/false);
        }

        /// <summary>
        /// Any identifier is accepted. Its node type comes from
        /// CommonFunctionEscape.validateScalarFunctionName rather than from a fixed type.
        /// </summary>
        private bool matchScalarFunctionNameTerminal()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            BaseSQLToken token = this.scanner.getNextToken();
            if (token.Type == SQLTokenTypes.CX_SUBTOKENTYPE_IDENTIFIER)
            {
                int nameType = CommonFunctionEscape.validateScalarFunctionName(token.Value);
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(nameType, token.Value);
                this.matchWhiteSpaceOrComment();
                if (this.nodeSubParse == null)
                    this.nodeSubParse = newNode;
                else
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                }
                parsedOK = true;
            }
            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;

        }

        /// <summary>
        /// Matches one string-literal token. Its trailing white space or comment becomes the node's
        /// child.
        /// </summary>
        private bool matchStringLiteralTerminal()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            BaseSQLToken token = this.scanner.getNextToken();
            if (token.Type == SQLTokenTypes.CX_SUBTOKENTYPE_STRINGLITERAL)
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE, token.Value);
                this.matchWhiteSpaceOrComment();
                if (this.nodeSubParse == null)
                    this.nodeSubParse = newNode;
                else
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                }
                parsedOK = true;
            }
            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;

        }

        /// <summary>
        /// Matches one identifier or keyword token unless it is a refused word. SELECT, FROM, WHERE
        /// and the other listed statement and clause words are always refused. AND, IS and OR are
        /// also refused with the PREDICATE flag, and CROSS, NATURAL, INNER and USING with the FROM
        /// flag. Refusal is what ends generic lists at clause boundaries; ignoreKeyWords turns all
        /// of it off, as inside parentheses.
        /// </summary>
        private bool matchIdentifierOrUnknownKeyword(bool ignoreKeyWords)
        {
            bool identifierFound = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            BaseSQLToken token = this.scanner.getNextToken();
            if (token.Type == SQLTokenTypes.CX_SUBTOKENTYPE_IDENTIFIER || token.Type == SQLTokenTypes.CX_SUBTOKENTYPE_KEYWORD)
            {
                // Both flags only widen the refused list; they never make it accept more.
                bool whiteNoise = !((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_PREDICATE) == 0);
                bool joinWhiteNoise = !((this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_FROM) == 0);

                if (ignoreKeyWords ||
                (!token.equalsIgnoreCase("SELECT")
                && !token.equalsIgnoreCase("FROM")
                && !token.equalsIgnoreCase("WHERE")
                && !token.equalsIgnoreCase("GROUP")
                && !token.equalsIgnoreCase("ORDER")
                && !token.equalsIgnoreCase("UNION")
                && !token.equalsIgnoreCase("EXCEPT")
                && !token.equalsIgnoreCase("HAVING")
                && !token.equalsIgnoreCase("INTERSECT")
                && !token.equalsIgnoreCase("VALUES")
                && !token.equalsIgnoreCase("LEFT")
                && !token.equalsIgnoreCase("RIGHT")
                && !token.equalsIgnoreCase("FULL")
                && !token.equalsIgnoreCase("FOR")
                && !token.equalsIgnoreCase("ON")
                && !token.equalsIgnoreCase("UPDATE")
                && !token.equalsIgnoreCase("INSERT")
                && !token.equalsIgnoreCase("DELETE")
                && !token.equalsIgnoreCase("CREATE")
                && !token.equalsIgnoreCase("ALTER") // for luck
                && !token.equalsIgnoreCase("DROP") // for luck too.
                && (!whiteNoise || !token.equalsIgnoreCase("AND"))
                && (!whiteNoise || !token.equalsIgnoreCase("IS"))
                && (!joinWhiteNoise || !token.equalsIgnoreCase("CROSS"))
                && (!joinWhiteNoise || !token.equalsIgnoreCase("NATURAL"))
                && (!joinWhiteNoise || !token.equalsIgnoreCase("INNER"))
                && (!joinWhiteNoise || !token.equalsIgnoreCase("USING"))
                && (!whiteNoise || !token.equalsIgnoreCase("OR"))))
                {
                    // Trailing white space and comments become the node's child, so the token
                    // keeps the text that follows it.
                    BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE, token.Value/*the toke.Value is never null for this type*/);
                    this.matchWhiteSpaceOrComment();
                    if (this.nodeSubParse == null)
                        this.nodeSubParse = newNode;
                    else
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = newNode;

                    }
                    identifierFound = true;
                }
            }

            if (!identifierFound)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return identifierFound;
        }


        /// <summary>
        /// Matches one token that the scanner typed as unknown. Generic lists use this to keep
        /// characters that no other rule takes.
        /// </summary>
        private bool matchUnknownTokenTerminal()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            BaseSQLToken token = this.scanner.getNextToken();
            if (token.Type == SQLTokenTypes.CX_SUBTOKENTYPE_UNKNOWNTOKEN)
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE, token.Value);
                this.matchWhiteSpaceOrComment();
                if (this.nodeSubParse == null)
                    this.nodeSubParse = newNode;
                else
                {
                    newNode.setNextChild(this.nodeSubParse);
                    this.nodeSubParse = newNode;
                }
                parsedOK = true;
            }
            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }

        /// <summary>
        /// General single-token match by type. With lookAheadOnly, the cursor is put back and
        /// nodeSubParse stays null. Otherwise a node of nodeType is built from the token, and its
        /// trailing white space and comments hang under it.
        /// </summary>
        private bool matchTerminal(int tokenType, int nodeType, bool lookAheadOnly)
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            BaseSQLToken token = this.scanner.getNextToken();
            if (token.Type == tokenType)
            {
                if (lookAheadOnly)
                {
                    this.scanner.scanPosition = beginPos;
                }
                else
                {
                    BaseSQLTreeNode newNode = new BaseSQLTreeNode(nodeType, token.Value);
                    this.matchWhiteSpaceOrComment();
                    if (this.nodeSubParse == null)
                        this.nodeSubParse = newNode;
                    else
                    {
                        newNode.setNextChild(this.nodeSubParse);
                        this.nodeSubParse = newNode;
                    }
                }
                parsedOK = true;
            }
            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }


        private bool matchSemicolonTerminal()
        {
            return this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_SEMICOLON, SQLNodeTypes.CX_NODETYPE_SQL_NODE, /*lookAheadOnly*/false);
        }

        private bool matchEqualOperatorTerminal()
        {
            return this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_EQUALS, SQLNodeTypes.CX_NODETYPE_SQL_NODE, /*lookAheadOnly*/false);
        }

        private bool matchCommaTerminal()
        {
            return this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_COMMA, SQLNodeTypes.CX_NODETYPE_COMMA_LITERAL, /*lookAheadOnly*/false);
        }

        /// <summary>
        /// OPERATOR tokens become nodes of type CX_NODETYPE_COMMA_LITERAL, the same type that
        /// commas get. '=' is tried second and gets the SQL_NODE type.
        /// </summary>
        private bool matchCompareOpTerminal()
        {
            if (this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_OPERATOR, SQLNodeTypes.CX_NODETYPE_COMMA_LITERAL, /*lookAheadOnly*/false))
                return true;

            return this.matchEqualOperatorTerminal();
        }

        private bool matchDotTerminal()
        {
            return this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_DOT, SQLNodeTypes.CX_NODETYPE_SQL_NODE, /*lookAheadOnly*/false);
        }

        private bool matchLeftParenTerminal()
        {
            return this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_LEFTPAREN, SQLNodeTypes.CX_NODETYPE_SQL_NODE, /*lookAheadOnly*/false);
        }

        private bool matchRightParenTerminal()
        {
            return this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_RIGHTPAREN, SQLNodeTypes.CX_NODETYPE_SQL_NODE, /*lookAheadOnly*/false);
        }

        /// <summary>
        /// Under CX_ESCAPETRANSLATIONTYPE_BACKDOOR, the brace node's text becomes one space and its
        /// type becomes white space, so the escape delimiter no longer appears as a brace. The
        /// trailing white space kept as the node's child is unchanged.
        /// </summary>
        private bool matchLeftBraceTerminal(int translationNeeded)
        {
            bool parsedOK = this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_LEFTBRACE, SQLNodeTypes.CX_NODETYPE_SQL_NODE, /*lookAheadOnly*/false);
            if (parsedOK && (translationNeeded == SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_BACKDOOR))
            {
                this.nodeSubParse.Value = " ";
                this.nodeSubParse.Type = SQLNodeTypes.CX_NODETYPE_WHITE_SPACE;
            }
            return parsedOK;
        }

        /// <summary>
        /// Same BACKDOOR blanking as the left brace, applied to the closing brace.
        /// </summary>
        private bool matchRightBraceTerminal(int translationNeeded)
        {
            bool parsedOK = this.matchTerminal(SQLTokenTypes.CX_SUBTOKENTYPE_RIGHTBRACE, SQLNodeTypes.CX_NODETYPE_SQL_NODE, /*lookAheadOnly*/false);
            if (parsedOK && (translationNeeded == SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_BACKDOOR))
            {
                this.nodeSubParse.Value = " ";
                this.nodeSubParse.Type = SQLNodeTypes.CX_NODETYPE_WHITE_SPACE;
            }
            return parsedOK;
        }

        /// <summary>
        /// White space and comments before the end of the text are consumed and replaced by one end
        /// node with a null value. If text remains, the cursor returns to before the white space,
        /// so the white space stays with the next token.
        /// </summary>
        private bool matchEndOfStatementTerminal()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            this.matchWhiteSpaceOrComment();
            BaseSQLToken token = this.scanner.getNextToken();
            if (token.Type == SQLTokenTypes.CX_SUBTOKENTYPE_EOF)
            {
                this.nodeSubParse = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE, null);   // not a great assumption, but close enough.  Often we need to look for the last thing in a string.
                parsedOK = true;
            }
            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }

        /// <summary>
        /// Whether the next token is a number (the scanner reads one as a name); nothing is taken.
        /// </summary>
        private bool isNumberAhead()
        {
            // For 'proc;1', the token after the semicolon starts with '1', so the answer is true;
            // for 't; SELECT', it is false. The cursor is restored in both cases.
            int beginPos = this.scanner.scanPosition;
            BaseSQLToken token = this.scanner.getNextToken();
            this.scanner.scanPosition = beginPos;
            return token.Type == BaseSQLToken.NAME && Char.IsDigit(token.Value[0]);
        }

        /// <summary>
        /// Consumes the next token, whatever its type, and builds a plain node from its text.
        /// Callers use it where progress must be made or where a known single token follows, such
        /// as the character after ESCAPE.
        /// </summary>
        private void matchAnyToken()
        {
            BaseSQLToken token = this.scanner.getNextToken();
            BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE, token.Value/*can't be null since we aren't checking for EOF*/);
            this.matchWhiteSpaceOrComment();
            if (this.nodeSubParse == null)
                this.nodeSubParse = newNode;
            else
            {
                newNode.setNextChild(this.nodeSubParse);
                this.nodeSubParse = newNode;
            }
        }

        /// <summary>
        /// Case-insensitive whole-token comparison, so 'T' does not match a 'TS' token. Only
        /// identifier-type tokens are compared.
        /// </summary>
        private bool matchKeywordTerminal(string keyword, bool lookAheadOnly)
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            BaseSQLToken token = this.scanner.getNextToken();
            if (token.Type == SQLTokenTypes.CX_SUBTOKENTYPE_IDENTIFIER) // for this case, we really want to match also IDENTIFIER because some keywords may be used as identifiers
            {
                if (token.equalsIgnoreCase(keyword))
                {
                    if (lookAheadOnly)
                    {
                        this.scanner.scanPosition = beginPos;
                    }
                    else
                    {
                        BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE, token.Value);
                        this.matchWhiteSpaceOrComment();
                        if (this.nodeSubParse == null)
                            this.nodeSubParse = newNode;
                        else
                        {
                            newNode.setNextChild(this.nodeSubParse);
                            this.nodeSubParse = newNode;
                        }
                    }
                    parsedOK = true;
                }
            }
            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
            return parsedOK;
        }

        /// <summary>
        /// Reads a chain of white-space and comment tokens by recursion, linking each one to the
        /// next as a right sibling. nodeSubParse ends up as the chain's first node, or null when
        /// the next token is neither, in which case the cursor is restored. Every terminal calls
        /// this after its token, so the text between tokens is kept.
        /// </summary>
        private void matchWhiteSpaceOrComment()
        {
            bool parsedOK = false;
            this.nodeSubParse = null;
            int beginPos = this.scanner.scanPosition;

            BaseSQLToken token = this.scanner.getNextToken();
            if (token.Type == SQLTokenTypes.CX_SUBTOKENTYPE_WHITESPACE)
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_WHITE_SPACE, token.Value);
                this.matchWhiteSpaceOrComment();
                if (this.nodeSubParse != null)
                    newNode.setRightSibling(this.nodeSubParse);

                this.nodeSubParse = newNode;
                parsedOK = true;
            }
            else if (token.Type == SQLTokenTypes.CX_SUBTOKENTYPE_COMMENT)
            {
                BaseSQLTreeNode newNode = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_COMMENT, token.Value);
                this.matchWhiteSpaceOrComment();
                if (this.nodeSubParse != null)
                    newNode.setRightSibling(this.nodeSubParse);

                this.nodeSubParse = newNode;
                parsedOK = true;
            }

            if (!parsedOK)
            {
                this.nodeSubParse = null;
                this.scanner.scanPosition = beginPos;
            }
        }

        // matches almost anything until it hits an item in an exceptList.  
        private bool matchAlmostAnyTokens(int[] exceptList)
        {
            // Concatenates the text of consecutive tokens, white space included, into one node. It
            // stops before the end of the text or before any token type in exceptList, and the
            // stopping token is not consumed. For 'SELECT x ? y' with the question-mark type
            // excepted, the node holds 'SELECT x '. It returns false when the run is empty.
            this.nodeSubParse = null;
            StringBuilder subString;

            subString = new StringBuilder(128);
            bool terminate = false;
            while (!terminate)
            {
                int beginScanPosition = this.scanner.scanPosition;

                BaseSQLToken nextToken = this.scanner.getNextToken();

                if (nextToken.Type == SQLTokenTypes.CX_SUBTOKENTYPE_EOF)
                {
                    this.scanner.scanPosition = beginScanPosition;
                    terminate = true;
                }
                else
                {
                    for (int i = 0; i < exceptList.Length; i++)
                    {
                        if (exceptList[i] == nextToken.Type)
                        {
                            this.scanner.scanPosition = beginScanPosition;
                            terminate = true;
                            break;
                        }
                    }
                }
                if (!terminate)
                {
                    subString.Append(nextToken.Value); // note this allows for empty strings in the form of "a''b"   
                }
            }
            if (subString.Length > 0)
            {
                this.nodeSubParse = new BaseSQLTreeNode(SQLNodeTypes.CX_NODETYPE_SQL_NODE, subString.ToString());  // to allow for some checking of the syntax in between non-EOF states.
                return true;
            }

            return false;
        }

        private int getEscapeTranslationNeeded(int escapeType)
        {
            // With FROM parsing on, outer join escapes are always parsed in detail, so their
            // tables reach tableInfo; the translator is not asked.
            if (escapeType == SQLNodeTypes.CX_NODETYPE_OUTER_JOIN_ESCAPE &&
            (this.processLevel & SQLProcessLevels.CX_PROCESSLEVEL_FROM) != 0)
            {
                // Outer join escape contains DML
                return SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE;
            }

            // Without a translator, every other escape type gets 0 and no translator call is made.
            if (escapeTranslator == null)
                return 0;

            return this.escapeTranslator.getTranslationNeeded(escapeType);
        }

    }
}
