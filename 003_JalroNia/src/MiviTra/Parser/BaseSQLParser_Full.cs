/*
 * Turns SQL text into a tree of BaseSQLTreeNode objects by recursive descent over tokens from a
 * BaseSQLScanner_Full. Parameter markers, brace escapes and, when enabled, SELECT, INSERT and
 * UPDATE clauses become typed nodes, while everything else is kept as unknown text. Most parse and
 * match methods return whether they matched and leave the subtree they built in the shared
 * nodeSubParse field, which most calls clear on entry, so a caller must take that node before
 * making the next call. Methods that may read ahead save the scanner position and restore it when
 * they fail. The bit flags in processLevel pick which grammar parts run, and escapeTranslator
 * decides how each escape kind is treated.
 */
using System;
using System.Text;

namespace MiviTra.Parser
{
    /// <summary>
    /// Supplies the parse override for BaseSQLParser and reads the inherited sqlProcessor both for
    /// separator characters and for reporting the parts of INSERT and UPDATE statements it
    /// recognises.
    /// </summary>
    sealed class BaseSQLParser_Full : BaseSQLParser
    {
        internal const string footprint = "$Revision:   1.15  $";
        
        //
        // variables
        //
        internal BaseSQLScanner_Full scanner;
        // the sub parse tree that's propagated up from routine to routine.   This could be
        // local in the routines as opposed to being an instance variable
        BaseSQLTreeNode        nodeSubParse;
        
        // added fields below to support escape translation
        int                    processLevel;
        /// <summary>
        /// Gives, for each escape node type, a translation setting such as TRANSLATION_NEEDED or
        /// ELIMINATE_CHAR. It is read only when bit 4 of processLevel is set, because every escape
        /// parser is reached through parseEscape or through the bit-4 test in parseQueryExpression.
        /// </summary>
        MiviTra.Common.CommonEscapeTranslator escapeTranslator;

        //
        // constructors
        //

        public BaseSQLParser_Full()
        {
            // No translator is required here, because the processLevel set below leaves bit 4
            // clear and only code behind that bit calls escapeTranslator.
            escapeTranslator = null;
            // Level 2 has only bit 2 set: '?' markers become parameter nodes, escapes (bit 4) and
            // SELECT/INSERT/UPDATE grammar (bit 8) stay off, and parseSQL treats the whole text as
            // one unknown statement.
            processLevel = 2;
        }
        
        /* constructor contains new parameters necessary
         * for supporting escape translation.
         */
        public BaseSQLParser_Full(MiviTra.Common.CommonEscapeTranslator escapeTranslator,
            int processLevel
            )
        {
            // Must be non-null whenever processLevel has bit 4 set, since parseEscape and
            // parseQueryExpression then call getTranslationNeeded on it.
            this.escapeTranslator = escapeTranslator;
            // A bit set: 2 enables '?' parameter nodes, 4 enables brace escapes and 8 enables
            // SELECT, INSERT and UPDATE grammar, while a value of exactly 2 selects the
            // unknown-statement path in parseSQL. For example 14 turns on all three; 6 goes
            // through parseStatementList, where INSERT and UPDATE stay off and SELECT is tried
            // only when outer-join escapes need translation.
            this.processLevel = processLevel;
        }
        
        //
        // methods
        //

        internal override BaseSQLTreeNode parse(String SQL, Char quotedIdentifierDelimitor)
        {
            // Both separators default to '.', and a configured sqlProcessor overrides them before
            // the scanner is set up.
            char catalog_sep = '.';
            char schema_sep = '.';

            if (this.sqlProcessor != null)
            {
                catalog_sep = this.sqlProcessor.catalogSeparator;
                schema_sep = this.sqlProcessor.schemaSeparator;
            }

            // When parseSQL does not match, the caller gets a single NODE_TYPE_UNKNOWN node
            // carrying the whole SQL text instead of a tree.
            BaseSQLTreeNode nodeParsedSQL = null;
            
            // set up the scanner being used for parsing
            scanner = new BaseSQLScanner_Full();
            // The single quote delimits string literals and the caller's character delimits quoted
            // identifiers. A fresh scanner per call means no position carries over from an earlier
            // parse on this instance.
            scanner.setup(SQL, '\'', quotedIdentifierDelimitor, catalog_sep, schema_sep);
            
            // get rid of leading whitespace & comments
            tossLeadingWhiteSpace();
            
            // attempt to process the whole SQL
            if (parseSQL())
                nodeParsedSQL = nodeSubParse;
            else
                nodeParsedSQL = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN, SQL);
            
            return nodeParsedSQL;
        }
        
        /// <summary>
        /// Consumes the comment tokens at the very start and drops the nodes built for them, so
        /// parseSQL begins with nodeSubParse empty and those leading comments do not appear in the
        /// tree.
        /// </summary>
        void tossLeadingWhiteSpace()
        {
            matchWhiteSpaceOrComment();
            nodeSubParse = null;
        }
        
        /// <summary>
        /// Wraps the result in a NODE_TYPE_STATEMENT_LIST node. The test is for processLevel equal
        /// to 2, not for bit 2, so 2 alone sends the whole text through parseUnknownStatement,
        /// while any other value, such as 10, goes through parseStatementList and may match SELECT,
        /// INSERT or UPDATE.
        /// </summary>
        bool parseSQL()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_STATEMENT_LIST);
            
            if (processLevel == 2)
            {
                // parseUnknownStatement always returns true, so at level 2 this branch always
                // succeeds.
                if (parseUnknownStatement())
                {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            else
            {
                if (parseStatementList())
                {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }

            // As in most methods here, a false result leaves nodeSubParse null, so a caller never
            // attaches a stale subtree from a failed attempt.
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Tries SELECT, INSERT and UPDATE in that order and falls back to parseUnknownStatement,
        /// which never fails, so this method returns true; the chosen subtree becomes the only
        /// child of a NODE_TYPE_STATEMENT node. The three structured parsers rewind the scanner
        /// when they fail, so the fallback starts at the same token.
        /// </summary>
        bool parseStatement()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_STATEMENT);
            
            //
            // attempt to parse each type of statement
            //
            if (parseSelectStatement() || parseInsertStatement() || parseUpdateStatement()
                || parseUnknownStatement()) {
                node.setNextChild(nodeSubParse);
                nodeSubParse = node;
                found = true;
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Reads one statement, an optional ';' separator and then either the end of the text or
        /// one more statement parsed with parseStatement, not a further list. For tokens SELECT, a,
        /// FROM, t, ';' and end of statement with processLevel 10, the chain is the SELECT
        /// statement, the separator node and the end node, in source order.
        /// </summary>
        bool parseStatementList()
        {
            bool found = false;
            nodeSubParse = null;
            
            if (parseStatement()) {
                // The first statement node is kept aside because nodeSubParse is overwritten by
                // every following call, and the separator and later parts are chained after this
                // node.
                BaseSQLTreeNode nodeStmt = nodeSubParse;
                // this is a little odd...reverse orienting the parse tree so that
                // the statements are in order.
                // a separator can be a "," or "\n", but for  the Mammoth driver,
                // it should always return a ;
                if (parseStatementSeparator()) {
                    // When no ';' is present, parseStatementSeparator has left nodeSubParse null,
                    // so null is what is passed here.
                    nodeStmt.addNextSibling(nodeSubParse);
                    
                    if (matchEndOfStatementTerminal()) {
                        nodeStmt.addNextSibling(nodeSubParse);
                        nodeSubParse = nodeStmt;
                        found = true;
                    }
                    else if (parseStatement()) {
                        nodeStmt.addNextSibling(nodeSubParse);
                        nodeSubParse = nodeStmt;
                        found = true;
                    }
                }
            }
            else if (matchEndOfStatementTerminal())
                found = true;
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Always succeeds, which makes the separator optional: a ';' yields a
        /// NODE_TYPE_STATEMENT_SEPARATOR node holding the semicolon node as its child, and no ';'
        /// leaves nodeSubParse null.
        /// </summary>
        bool parseStatementSeparator()
        {
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_STATEMENT_SEPARATOR);
            
            if (matchSemicolonTerminal()) {
                node.setNextChild(nodeSubParse);
                nodeSubParse = node;
            }
            
            return true;
        }
        
        /// <summary>
        /// A query expression followed by an optional ORDER BY, both attached as children of a
        /// NODE_TYPE_SELECT_STATEMENT node. The start position is saved because
        /// parseQueryExpression does not rewind on its own failure, and parseStatement needs the
        /// next statement kind to start from the same token.
        /// </summary>
        bool parseSelectStatement()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_SELECT_STATEMENT);
            
            int startPosition = scanner.getPosition();
            
            if (parseQueryExpression()) {
                node.setNextChild(nodeSubParse);

                if (parseOrderByClause()) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            
            if (!found) {
                nodeSubParse = null;
                scanner.setPosition(startPosition);
            }
            
            return found;
        }
        
        /// <summary>
        /// Reads SELECT, a non-empty list, then optional FROM, WHERE, GROUP BY, HAVING and a set
        /// operation, attaching each in order as a child of a NODE_TYPE_QUERY_EXPRESSION node. It
        /// does not rewind the scanner when it fails; parseSelectStatement and parseSubQuery record
        /// and restore their own start positions around it.
        /// </summary>
        bool parseQueryExpression()
        {
/*  Begin BugID:451013 */
            
            if( ( this.processLevel & 8 ) == 0 ) {
                // Without bit 8 the grammar runs only when bit 4 is set and outer-join escapes
                // need translation, and the || short-circuits so escapeTranslator is not called
                // while bit 4 is clear. With processLevel 6 the SELECT grammar runs only if
                // getTranslationNeeded for NODE_TYPE_ESCAPE_OJ returns TRANSLATION_NEEDED; with 2
                // this returns false at once.
                if( ( ( this.processLevel & 4 ) == 0 ) || ( this.escapeTranslator.getTranslationNeeded(BaseSQLTreeNode.NODE_TYPE_ESCAPE_OJ) != MiviTra.Common.CommonEscapeTranslator.TRANSLATION_NEEDED ) ) {
                    return false;
                }
            }
            
/*  End BugID:451013 */

            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_QUERY_EXPRESSION);
            if (matchSelectTerminal()) {
                node.setNextChild(nodeSubParse);
                
                // The select list is required: parseList fails on an empty run, so SELECT directly
                // followed by FROM does not match here, since FROM is refused as an item.
                if (parseList()) {
                    node.setNextChild(nodeSubParse);
                    
                    // FROM, WHERE, GROUP BY, HAVING and the set operation each return true when
                    // their keyword is absent, so only a clause that starts but cannot finish
                    // stops this chain.
                    if (parseFromClause()) {
                        node.setNextChild(nodeSubParse);
                        
                        if (parseWhereClause()) {
                            node.setNextChild(nodeSubParse);
                            
                            if (parseGroupByClause()) {
                                node.setNextChild(nodeSubParse);
                                
                                if (parseHavingClause()) {
                                    node.setNextChild(nodeSubParse);
                                    
                                    if (parseSetOperation()) {
                                        node.setNextChild(nodeSubParse);
                                        nodeSubParse = node;
                                        found = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Needs bit 8. Accepts INSERT INTO name, an optional parenthesized column list, then
        /// either VALUES with a parenthesized group or a parenthesized subquery, all as children of
        /// a NODE_TYPE_INSERT_STATEMENT node. On failure the scanner goes back to the INSERT
        /// keyword so the next statement kind can try.
        /// </summary>
        bool parseInsertStatement()
        {
/*  Begin BugID:451013 */
            if( ( this.processLevel & 8 ) == 0 ) {
                return false;
            }
/*  End BugID:451013 */
            bool found = false;
            nodeSubParse = null;

            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_INSERT_STATEMENT);
            int startPosition = scanner.getPosition();
            
            if (matchInsertTerminal()) {
                node.setNextChild(nodeSubParse);
                
                if (matchIntoTerminal()) {
                    node.setNextChild(nodeSubParse);
                    
                    if (parseQualifiedName()) {
                        // The table node is handed to sqlProcessor as soon as it is matched, ahead
                        // of the column list and the values.
                        if( this.sqlProcessor != null ) {
                            // If sqlProcessor of this object is setted, SQL Node should be setted.
                            this.sqlProcessor.setUpdateTableNode( nodeSubParse );
                        }
                        node.setNextChild(nodeSubParse);
                        
                        // parseColumnList never fails; without parentheses it leaves nodeSubParse
                        // null, so setUpdateNamesNode then receives null.
                        if (parseColumnList()){
                            if( this.sqlProcessor != null ) {
                                // If sqlProcessor of this object is setted, SQL Node should be setted.
                                this.sqlProcessor.setUpdateNamesNode( nodeSubParse );
                            }
                            node.setNextChild(nodeSubParse);
                            
                            if (matchValuesTerminal()) {
                                node.setNextChild(nodeSubParse);

                                // For INSERT INTO t (a, b) VALUES (?, ?) with bit 2 set, the
                                // values node is the parenthesized group whose '(' node carries
                                // the chain '?', ',', '?'.
                                if (parseParenthesizedExpression()) {
                                    if( this.sqlProcessor != null ) {
                                        // If sqlProcessor of this object is setted, SQL Node should be setted.
                                        this.sqlProcessor.setUpdateValuesNode( nodeSubParse );
                                    }
                                    node.setNextChild(nodeSubParse);
                                    nodeSubParse = node;
                                    found = true;
                                }
                            }
                            else if (parseSubQuery()) {
                                // Without VALUES the source must be a parenthesized query; its
                                // node is attached to the statement but not reported to
                                // sqlProcessor.
                                node.setNextChild(nodeSubParse);
                                nodeSubParse = node;
                                found = true;
                            }
                        }
                    }
                }
            }
            
            if (!found) {
                nodeSubParse = null;
                scanner.setPosition(startPosition);
            }
            
            return found;
        }
        
        /// <summary>
        /// Needs bit 8. Accepts UPDATE name SET list with an optional WHERE under a
        /// NODE_TYPE_UPDATE_STATEMENT node, and hands the table and the SET list to sqlProcessor.
        /// The list stops at WHERE because that word is refused as an item, so with bit 2 set,
        /// UPDATE t SET a = ?, b = ? WHERE id = ? gives the list a, '=', '?', ',', b, '=', '?' and
        /// a WHERE clause holding id, '=', '?'.
        /// </summary>
        bool parseUpdateStatement()
        {
/*  Begin BugID:451013 */
            if( ( this.processLevel & 8 ) == 0 ) {
                return false;
            }
/*  End BugID:451013 */
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UPDATE_STATEMENT);
            int startPosition = scanner.getPosition();
            
            if (matchUpdateTerminal()) {
                node.setNextChild(nodeSubParse);
                
                if (parseQualifiedName()) {
                    if( this.sqlProcessor != null ) {
                        // If sqlProcessor of this object is setted, SQL Node should be setted.
                        this.sqlProcessor.setUpdateTableNode( nodeSubParse );
                    }
                    node.setNextChild(nodeSubParse);
                    
                    if (matchSetTerminal()) {
                        node.setNextChild(nodeSubParse);
                        
                        if (parseList()) {
                            if( this.sqlProcessor != null ) {
                                // If sqlProcessor of this object is setted, SQL Node should be setted.
                                this.sqlProcessor.setUpdateNameValuesNode( nodeSubParse );
                            }
                            node.setNextChild(nodeSubParse);

                            // parseWhereClause succeeds with an empty clause node when WHERE is
                            // absent, so an UPDATE without WHERE is accepted.
                            if (parseWhereClause()) {
                                node.setNextChild(nodeSubParse);
                                nodeSubParse = node;
                                found = true;
                            }
                        }
                    }
                }
            }
            
            
            if (!found) {
                nodeSubParse = null;
                scanner.setPosition(startPosition);
            }
            
            return found;
        }
        
        /// <summary>
        /// Reads an identifier followed by any number of groups made of one or more '.' tokens and
        /// another identifier, so tokens a or a . b or db . . tbl all match, each token becoming a
        /// child of one NODE_TYPE_UNKNOWN node. Dots with no identifier after them fail. It does
        /// not rewind a partly read name itself; the INSERT, UPDATE, table-reference and
        /// call-escape callers restore their start positions. The dot is always the literal '.',
        /// not the catalog or schema separator handed to the scanner.
        /// </summary>
        bool parseQualifiedName()
        {
            bool found = false;
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
            
            if (matchIdentifierOrUnknownKeyword(false)) {
                node.setNextChild(nodeSubParse);
                
                for(;;) {
                    if (matchSpecialCharTerminal('.', BaseSQLTreeNode.NODE_TYPE_UNKNOWN)) {
                        node.setNextChild(nodeSubParse);
                        
                        // reportedly, SQLServer supports multiple
                        // dot operators in a row
                        while (matchSpecialCharTerminal('.', BaseSQLTreeNode.NODE_TYPE_UNKNOWN))
                            node.setNextChild(nodeSubParse);

                        if (matchIdentifierOrUnknownKeyword(false))
                            node.setNextChild(nodeSubParse);
                        else {
                            found = false;
                            break;
                        }
                    }
                    else {
                        nodeSubParse = node;
                        found = true;
                        break;
                    }
                }
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Always succeeds: whatever parseUnknownStatementComponents collects up to the end of the
        /// text becomes the child of a NODE_TYPE_UNKNOWN_STATEMENT node, which is why
        /// parseStatement can use it as the last resort.
        /// </summary>
        bool parseUnknownStatement()
        {
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN_STATEMENT);
            
            parseUnknownStatementComponents();
            
            node.setNextChild(nodeSubParse);
            nodeSubParse = node;
            
            return true;
        }
        
        /// <summary>
        /// Builds a flat sibling chain by recursion: each level takes one run of plain tokens as a
        /// single merged node, then either the end node or one parameter, escape or single token,
        /// and recurses for the rest. At processLevel 2, INSERT INTO t VALUES (?, ?) gives the
        /// merged text up to '(', a '?' parameter node, the text of ',', another '?', the text of
        /// ')' and the end node. Recursion depth grows with the number of '?' and '{' stops.
        /// </summary>
        void parseUnknownStatementComponents()
        {
            nodeSubParse = null;
            
            BaseSQLTreeNode node_preceding_unknown_tokens = null;
            
            // '?' and '{' end a run so that parameters and escapes get their own nodes; every
            // other token, comments included, is folded into the run's text.
            char[] exception_list = new char[] { '?', '{' };
            
            if (matchAlmostAnyTokens(exception_list)) {
                // merge the found tokens into this node since they are part of a statement that likely
                // never gets seen by the BaseSQLTranslator or even the ParsedRS
                if (node_preceding_unknown_tokens == null)
                    node_preceding_unknown_tokens = nodeSubParse;
                else
                    node_preceding_unknown_tokens.addNextSibling(nodeSubParse);
                // Cleared so the end check starts fresh; the run is already held in
                // node_preceding_unknown_tokens.
                nodeSubParse = null;
            }
            
            // BASE CASE ****************************************************
            if (matchEndOfStatementTerminal()) {
                // cap the list of nodes 
                if (node_preceding_unknown_tokens == null)
                    node_preceding_unknown_tokens = nodeSubParse;
                else
                    node_preceding_unknown_tokens.addNextSibling(nodeSubParse);
                // For an empty remainder the result is just the end node, whose value is null.
                nodeSubParse = node_preceding_unknown_tokens;
                return;
            }
            
            // attempt to consume anything other token
            if (!matchParameterTerminal()
                && !parseEscape())
                matchAnyToken();
            
            // make the token we just consumed or found into a sibling of any previous tokens
            // found by matchAlmostAnyTokens
            if (node_preceding_unknown_tokens == null)
                node_preceding_unknown_tokens = nodeSubParse;
            else
                node_preceding_unknown_tokens.addNextSibling(nodeSubParse);
            
            // The returned chain, which always finishes with the end node, is linked after the
            // tokens gathered at this level, so the whole list comes out in source order.
            parseUnknownStatementComponents();
            
            // take the last token found and make it and its siblings back into the
            // previously found tokens...this rebuilds the list of siblings in the proper
            // order that we discovered them
            //
            // e.g. node.setNextChild(node2) ... this turns the scan
            // tokens(t1, t2, t3) into a list of token nodes [t1 -> t2 -> t3]
            // to support recursion, dont add to t1 but to the previous token
            node_preceding_unknown_tokens.addNextSibling(nodeSubParse);
            nodeSubParse = node_preceding_unknown_tokens;
        }
        
        /// <summary>
        /// Wraps a required, non-empty run from parseAlmostAnything under a NODE_TYPE_LIST node;
        /// clause words such as FROM or WHERE end the run, which is how SELECT and SET lists stop
        /// before the next clause.
        /// </summary>
        bool parseList()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_LIST);
            if (parseAlmostAnything(true, false)) {
                node.setNextChild(nodeSubParse);
                nodeSubParse = node;
                found = true;
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Optional: without FROM it succeeds with a null node; with FROM the list after it must be
        /// non-empty.
        /// </summary>
        bool parseFromClause()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_FROM_CLAUSE);
            if (matchFromTerminal()) {
                node.setNextChild(nodeSubParse);
                
                if (parseList()) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            else {
                nodeSubParse = null;
                found = true;
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Optional like FROM, but when WHERE is absent it returns the empty NODE_TYPE_WHERE_CLAUSE
        /// node instead of null, so callers always attach a WHERE node.
        /// </summary>
        bool parseWhereClause()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_WHERE_CLAUSE);
            if (matchWhereTerminal()) {
                node.setNextChild(nodeSubParse);
                
                if (parseWherePredicate()) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            else {
                // The node built above is returned without children when the keyword is missing.
                nodeSubParse = node;
                found = true;
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Adds no wrapper node; the predicate's token chain is attached straight under the WHERE
        /// clause node. Words such as AND or OR are not among the refused clause words, so a = ?
        /// AND b = ? is read in full.
        /// </summary>
        bool parseWherePredicate()
        {
            bool found = false;
            nodeSubParse = null;
            
            if (parseAlmostAnything(true, false))
                found = true;
            
            return found;
        }
        
        /// <summary>
        /// Optional; once GROUP BY is read, at least one item must follow. The BY node is the child
        /// of the GROUP node built by matchGroupBy.
        /// </summary>
        bool parseGroupByClause()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_GROUP_BY_CLAUSE);
            if (matchGroupBy()) {
                node.setNextChild(nodeSubParse);
                
                if (parseAlmostAnything(true, false)) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            else {
                nodeSubParse = null;
                found = true;
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Optional; HAVING must be followed by a non-empty run, which ends at a refused clause
        /// word such as UNION or ORDER.
        /// </summary>
        bool parseHavingClause()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_HAVING_CLAUSE);
            if (matchHavingTerminal()) {
                node.setNextChild(nodeSubParse);
                
                if (parseAlmostAnything(true, false)) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            else {
                nodeSubParse = null;
                found = true;
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Optional; after UNION, INTERSECT or EXCEPT come an optional ALL, an optional
        /// CORRESPONDING [BY (...)] and a required last part. Because the last part is itself a
        /// query expression with its own set operation, SELECT a UNION SELECT b UNION SELECT c
        /// nests to the right: the second UNION belongs to the expression for SELECT b.
        /// </summary>
        bool parseSetOperation()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_SET_OPERATION);
            if (parseSetOperator()) {
                node.setNextChild(nodeSubParse);
                
                if (parseAllPart()) {
                    node.setNextChild(nodeSubParse);
                    
                    if (parseCorrespondingClause()) {
                        node.setNextChild(nodeSubParse);
                        
                        if (parseSetOperationLastPart()) {
                            node.setNextChild(nodeSubParse);
                            nodeSubParse = node;
                            found = true;
                        }
                    }
                }
            }
            else {
                nodeSubParse = null;
                found = true;
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Optional; CORRESPONDING may stand alone or be followed by BY and a parenthesized column
        /// list.
        /// </summary>
        bool parseCorrespondingClause()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
            if (matchCorrespondingTerminal()) {
                node.setNextChild(nodeSubParse);
                
                if (parseByPart()) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            else {
                nodeSubParse = null;
                found = true;
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Optional BY part; when BY is present the parenthesized group after it is required.
        /// </summary>
        bool parseByPart()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
            if (matchByTerminal()) {
                node.setNextChild(nodeSubParse);
                
                if (parseParenthesizedExpression()) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            else {
                nodeSubParse = null;
                found = true;
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Tries a full query expression first and otherwise accepts any non-empty run, so a right
        /// operand that is not a bare SELECT, such as a parenthesized query, is still taken.
        /// </summary>
        bool parseSetOperationLastPart()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
            if (parseQueryExpression()) {
                node.setNextChild(nodeSubParse);
                nodeSubParse = node;
                found = true;
            }
            else if (parseAlmostAnything(true, false)) {
                node.setNextChild(nodeSubParse);
                nodeSubParse = node;
                found = true;
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Optional; ORDER without BY is not taken as a clause because matchOrderByTerminal
        /// rewinds, but ORDER BY followed by nothing readable makes the SELECT fail.
        /// </summary>
        bool parseOrderByClause()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_ORDER_BY_CLAUSE);
            if (matchOrderByTerminal()) {
                node.setNextChild(nodeSubParse);
                
                if (parseAlmostAnything(true, false)) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            else
                found = true;
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Never fails; the ALL keyword, when present, is wrapped in an unknown node, otherwise
        /// nodeSubParse stays null.
        /// </summary>
        bool parseAllPart()
        {
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
            if (matchAllTerminal()) {
                node.setNextChild(nodeSubParse);
                nodeSubParse = node;
            }
            
            return true;
        }
        
        /// <summary>
        /// Never fails; a parenthesized group, if present, is wrapped in an unknown node. Any
        /// contents are accepted, since parseParenthesizedExpression lets clause words through
        /// inside.
        /// </summary>
        bool parseColumnList()
        {
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
            if (parseParenthesizedExpression()) {
                node.setNextChild(nodeSubParse);
                nodeSubParse = node;
            }
            
            return true;
        }
        
        /// <summary>
        /// Leaves the matched keyword node itself in nodeSubParse, with no wrapper.
        /// </summary>
        bool parseSetOperator()
        {
            bool found = false;
            nodeSubParse = null;
            
            if (matchUnionTerminal())
                found = true;
            else if (matchIntersectTerminal())
                found = true;
            else if (matchExceptTerminal())
                found = true;
            else
                nodeSubParse = null;
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Reads a chain of loosely typed items, one per recursion level, and links each later item
        /// as a sibling after the first. mustBeNonNull applies only to the first item: inner calls
        /// pass false, so they succeed with null at the first token that fits nothing, such as ';',
        /// '}' or a refused clause word. ignoreKeyWords true lets clause words through as
        /// identifiers. For a, b the chain is a, ',', b.
        /// </summary>
        bool parseAlmostAnything(bool mustBeNonNull, bool ignoreKeyWords)
        {
            bool found = false;
            nodeSubParse = null;
            
            // A subquery is tried before a plain parenthesized group, so (SELECT ...) becomes a
            // query node whenever parseQueryExpression is allowed by processLevel, and a plain
            // group otherwise.
            if (    matchIdentifierOrUnknownKeyword(ignoreKeyWords)
                || matchDotTerminal()
                || matchUnknownTokenTerminal()
                || matchStringLiteralTerminal()
                || parseEscape()
                || matchParameterTerminal()
                || matchCommaTerminal()
                || matchEqualOperatorTerminal()
                || parseSubQuery()
                || parseParenthesizedExpression()
                ) {
                BaseSQLTreeNode node = nodeSubParse;
                // This call cannot fail because it passes false for mustBeNonNull, so once a first
                // item is found the chain always completes.
                if (parseAlmostAnything(false, ignoreKeyWords)) {
                    node.addNextSibling(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            else if (!mustBeNonNull) {
                nodeSubParse = null;
                found = true;
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Matches '(' contents ')' with possibly empty contents read with clause words allowed, so
        /// a SELECT directly inside is taken as plain items. The contents hang under the '(' node,
        /// and the ')' node follows as a second child of the NODE_TYPE_PARENTHESIZED_EXPRESSION
        /// node. A missing ')' rewinds to the '(' and fails.
        /// </summary>
        bool parseParenthesizedExpression()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_PARENTHESIZED_EXPRESSION);
            int startPosition = scanner.getPosition();
            
            if (matchLeftParenTerminal()) {
                node.setNextChild(nodeSubParse);
                
                BaseSQLTreeNode node_paren = nodeSubParse;
                if (parseAlmostAnything(false, true)) {
                    node_paren.setNextChild(nodeSubParse);

                    if (matchRightParenTerminal()) {
                        node.setNextChild(nodeSubParse);
                        nodeSubParse = node;
                        found = true;
                    }
                }
            }
            
            if (!found) {
                nodeSubParse = null;
                scanner.setPosition(startPosition);
            }
            
            return found;
        }
        
        /// <summary>
        /// Same shape and node type as parseParenthesizedExpression, but the contents must be a
        /// full query expression, so its success depends on the processLevel gate in
        /// parseQueryExpression; on any failure the scanner goes back to the '('.
        /// </summary>
        bool parseSubQuery()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_PARENTHESIZED_EXPRESSION);
            
            if (matchLeftParenTerminal()) {
                node.setNextChild(nodeSubParse);
                
                BaseSQLTreeNode node_paren = nodeSubParse;
                if (parseQueryExpression()) {
                    node_paren.setNextChild(nodeSubParse);

                    if (matchRightParenTerminal()) {
                        node.setNextChild(nodeSubParse);
                        nodeSubParse = node;
                        found = true;
                    }
                }
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        /// <summary>
        /// With bit 4 clear it fails without reading; otherwise it peeks for '{', rewinds, and
        /// tries each escape form in the order call, fn, oj, t, d, ts, escape. Each form re-reads
        /// the brace with its own translation setting and rewinds on failure, so the next form
        /// starts at the same '{'.
        /// </summary>
        bool parseEscape()
        {
            bool found = false;
            nodeSubParse = null;
            
            if( ( this.processLevel & 4 ) == 0 ) {
                return false;
            }
            int startPosition = scanner.getPosition();
            
            // TRANSLATION_NONE keeps this peek from blanking the brace; the node it builds is
            // dropped by the rewind either way.
            if (matchLeftBraceTerminal(MiviTra.Common.CommonEscapeTranslator.TRANSLATION_NONE ))
                scanner.setPosition(startPosition);
            else {
                scanner.setPosition(startPosition);
                return false;
            }
            
            if (parseCallEscape()
                || parseFunctionEscape()
                || parseOuterJoinEscape()
                || parseTimeEscape()
                || parseDateEscape()
                || parseTimestampEscape()
                || parseEscapeEscape())
                found = true;
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        /// <summary>
        /// Matches {t ...}: the brace, the T keyword and the rest become children of a
        /// NODE_TYPE_ESCAPE_T node. The setting for this node type is fetched before matching, so
        /// under ELIMINATE_CHAR the brace and keyword values are blanked as they are read.
        /// </summary>
        bool parseTimeEscape()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            BaseSQLTreeNode nodeEscape = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_ESCAPE_T);
            int translationNeeded = escapeTranslator.getTranslationNeeded(BaseSQLTreeNode.NODE_TYPE_ESCAPE_T);
            
            if (matchLeftBraceTerminal(translationNeeded)) {
                nodeEscape.setNextChild(nodeSubParse);
                
                if (matchTTerminal(translationNeeded)) {
                    nodeEscape.setNextChild(nodeSubParse);
                    
                    if (parseRemainingStringLiteralEscape(nodeEscape, translationNeeded)) {
                        nodeSubParse = nodeEscape;
                        found = true;
                    }
                }
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        /// <summary>
        /// Same shape as parseTimeEscape, for {d ...} under NODE_TYPE_ESCAPE_D.
        /// </summary>
        bool parseDateEscape()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            BaseSQLTreeNode nodeEscape = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_ESCAPE_D);
            int translationNeeded = escapeTranslator.getTranslationNeeded(BaseSQLTreeNode.NODE_TYPE_ESCAPE_D);
            
            if (matchLeftBraceTerminal(translationNeeded)) {
                nodeEscape.setNextChild(nodeSubParse);
                
                if (matchDTerminal(translationNeeded)) {
                    nodeEscape.setNextChild(nodeSubParse);
                    
                    if (parseRemainingStringLiteralEscape(nodeEscape, translationNeeded)) {
                        nodeSubParse = nodeEscape;
                        found = true;
                    }
                }
            }

            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }

            return found;
        }
        
        /// <summary>
        /// Same shape as parseTimeEscape, for {ts ...} under NODE_TYPE_ESCAPE_TS.
        /// </summary>
        bool parseTimestampEscape()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            BaseSQLTreeNode nodeEscape = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_ESCAPE_TS);
            int translationNeeded = escapeTranslator.getTranslationNeeded(BaseSQLTreeNode.NODE_TYPE_ESCAPE_TS);
            
            if (matchLeftBraceTerminal(translationNeeded)) {
                nodeEscape.setNextChild(nodeSubParse);
                
                if (matchTsTerminal(translationNeeded)) {
                    nodeEscape.setNextChild(nodeSubParse);
                    
                    if (parseRemainingStringLiteralEscape(nodeEscape, translationNeeded)) {
                        nodeSubParse = nodeEscape;
                        found = true;
                    }
                }
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            return found;
        }
        
        /// <summary>
        /// Matches {escape ...}. matchEscapeTerminal takes no translation setting, so under
        /// ELIMINATE_CHAR the braces are blanked but the ESCAPE keyword keeps its text.
        /// </summary>
        bool parseEscapeEscape()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            BaseSQLTreeNode nodeEscape = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_ESCAPE_ESCAPE);
            int translationNeeded = escapeTranslator.getTranslationNeeded(BaseSQLTreeNode.NODE_TYPE_ESCAPE_ESCAPE);
            
            if (matchLeftBraceTerminal(translationNeeded)) {
                nodeEscape.setNextChild(nodeSubParse);
                
                if (matchEscapeTerminal()) {
                    nodeEscape.setNextChild(nodeSubParse);
                    
                    if (parseRemainingStringLiteralEscape(nodeEscape, translationNeeded)) {
                        nodeSubParse = nodeEscape;
                        found = true;
                    }
                }
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        /// <summary>
        /// Finishes the t, d, ts and escape forms after their keyword. When translation is needed
        /// it demands exactly one string literal and '}', so {d 'x'} matches but {d 'x' 'y'} does
        /// not. Otherwise it takes every token up to '}' or the end, retypes nodeEscape as
        /// NODE_TYPE_UNKNOWN and never fails.
        /// </summary>
        bool parseRemainingStringLiteralEscape(BaseSQLTreeNode nodeEscape, int translationNeeded)
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            
            /* BugID:485660 */
            if (translationNeeded == MiviTra.Common.CommonEscapeTranslator.TRANSLATION_NEEDED ) {
                // The literal is attached to nodeEscape directly, because the caller returns
                // nodeEscape itself rather than nodeSubParse.
                if (matchStringLiteralTerminal()) {
                    nodeEscape.setNextChild(nodeSubParse);
                    
                    if (matchRightBraceTerminal(translationNeeded)) {
                        nodeEscape.setNextChild(nodeSubParse);
                        found = true;
                    }
                }
            }
            else {
                // consume any token until you find a Right Brace or end of statement
                parseRestOfEscape(translationNeeded);
                // connect nodeEscape with what next matched
                nodeEscape.setNextChild(nodeSubParse);
                // Only the escape node is retyped; its children keep their own types, such as
                // parameter nodes or nested escapes found inside.
                nodeEscape.Type = BaseSQLTreeNode.NODE_TYPE_UNKNOWN;
                found = true;
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }

        /**
         * Bug 480356 fix: getTranslationNeeded now also takes in a type
         * that is calculated from the function name.
         */
        bool parseFunctionEscape()
        {
            // Matches {fn name(args)} under a NODE_TYPE_ESCAPE_FN node; the structured path runs
            // only when translation is needed, otherwise the body is taken token by token up to
            // '}'.
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            BaseSQLTreeNode nodeEscape = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_ESCAPE_FN);
            // One lookup decides both whether the brace and FN keyword are blanked and whether the
            // function name and parameters are parsed.
            int translationNeeded = escapeTranslator.getTranslationNeeded(BaseSQLTreeNode.NODE_TYPE_ESCAPE_FN);

            if (matchLeftBraceTerminal(translationNeeded)) {
                nodeEscape.setNextChild(nodeSubParse);
                
                if (matchFnTerminal(translationNeeded)) {
                    nodeEscape.setNextChild(nodeSubParse);

                    if (translationNeeded == MiviTra.Common.CommonEscapeTranslator.TRANSLATION_NEEDED )
                    {/* BugID:485660 */
                        // The name must be a keyword token that
                        // CommonFunctionEscape.validateScalarFunctionName accepts; its return
                        // value, not NODE_TYPE_ESCAPE_FN, becomes the name node's type. An
                        // identifier-typed name or a return of -1 makes the fn form fail here.
                        if (matchScalarFunctionNameTerminal()) {
                            nodeEscape.setNextChild(nodeSubParse);
                            
                            // Parentheses are optional: {fn name} passes with an empty
                            // parameter-list node.
                            if (parseEscapeParameterList()) {
                                nodeEscape.setNextChild(nodeSubParse);
                                
                                if (matchRightBraceTerminal(translationNeeded)) {
                                    nodeEscape.setNextChild(nodeSubParse);
                                    nodeSubParse = nodeEscape;
                                    found = true;
                                }
                            }
                        }
                    }
                    else {
                        // consume any token until you find a Right Brace or end of statement
                        parseRestOfEscape(translationNeeded);
                        nodeEscape.setNextChild(nodeSubParse);
                        nodeSubParse = nodeEscape;
                        /**
                         * Start Bug 485660 fix: When translation is not done, the
                         * type should be BaseSQLTreeNode.NODE_TYPE_UNKNOWN so that
                         * anything and everything within are unchanged from the
                         * original SQL statement.
                         */
                        nodeEscape.Type = BaseSQLTreeNode.NODE_TYPE_UNKNOWN;
                        /** End Bug 485660 */
                        found = true;
                    }
                    
                }
            }

            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        bool parseCallEscape()
        {
            // Tries {? = call name(args)} first under NODE_TYPE_ESCAPE_CALL, then, after
            // rewinding, {call name(args)} under NODE_TYPE_ESCAPE_CALL_NO_RETURN; each form looks
            // up its own translation setting.
            bool found = false;
            nodeSubParse = null;
            
            /* BugID:493456 */

            int startPosition = scanner.getPosition();
            BaseSQLTreeNode nodeEscape = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_ESCAPE_CALL);
            int translationNeeded = escapeTranslator.getTranslationNeeded(BaseSQLTreeNode.NODE_TYPE_ESCAPE_CALL);
            
            if (matchLeftBraceTerminal(translationNeeded)) {
                nodeEscape.setNextChild(nodeSubParse);
                
                // '?' matches only when bit 2 of processLevel is set; without it only the
                // no-return form can succeed.
                if (matchParameterTerminal()) {
                    nodeEscape.setNextChild(nodeSubParse);
                    
                    if (matchEqualOperatorTerminal()) {
                        nodeEscape.setNextChild(nodeSubParse);
                        
                        // CALL is matched without a translation setting, so unlike the braces it
                        // is never blanked.
                        if (matchCallTerminal()) {
                            nodeEscape.setNextChild(nodeSubParse);
                            
                            if (parseRemainingCallEscape(nodeEscape, translationNeeded)) {
                                nodeSubParse = nodeEscape;
                                found = true;
                            }
                        }
                    }
                }
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
                
                // A fresh node and setting are used because the first attempt's node may already
                // hold children from its partial match.
                nodeEscape = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_ESCAPE_CALL_NO_RETURN);
                translationNeeded = escapeTranslator.getTranslationNeeded(BaseSQLTreeNode.NODE_TYPE_ESCAPE_CALL_NO_RETURN);
                
                if (matchLeftBraceTerminal(translationNeeded)) {
                    nodeEscape.setNextChild(nodeSubParse);
                    
                    if (matchCallTerminal()) {
                        nodeEscape.setNextChild(nodeSubParse);
                        
                        if (parseRemainingCallEscape(nodeEscape, translationNeeded)) {
                            nodeSubParse = nodeEscape;
                            found = true;
                        }
                    }
                }
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        /// <summary>
        /// When translation is needed, a qualified procedure name, an optional parameter list and
        /// '}' must follow; otherwise everything up to '}' or the end is taken, the node is retyped
        /// NODE_TYPE_UNKNOWN and the method never fails. For {call p.q(?, ?)} the structured path
        /// yields the name node for p . q, a parenthesized list of two escape parameters, and the
        /// brace.
        /// </summary>
        bool parseRemainingCallEscape(BaseSQLTreeNode nodeEscape, int translationNeeded)
        {
            bool found = false;
            nodeSubParse = null;
            int startPosition = scanner.getPosition();
            
            if (translationNeeded == MiviTra.Common.CommonEscapeTranslator.TRANSLATION_NEEDED ) {
                if (parseQualifiedName()) {
                    nodeEscape.setNextChild(nodeSubParse);
                    
                    if (parseEscapeParameterList()) {
                        nodeEscape.setNextChild(nodeSubParse);
                        
                        if (matchRightBraceTerminal(translationNeeded)) {
                            nodeEscape.setNextChild(nodeSubParse);
                            found = true;
                        }
                    }
                }
            }
            else {
                // consume any token until you find a Right Brace or end of statement
                parseRestOfEscape(translationNeeded);
                // connect nodeEscape with what next matched
                nodeEscape.setNextChild(nodeSubParse);
                nodeEscape.Type = BaseSQLTreeNode.NODE_TYPE_UNKNOWN;
                found = true;
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        bool parseOuterJoinEscape()
        {
            // Matches {oj ...} under NODE_TYPE_ESCAPE_OJ; the structured path parses a join such
            // as t1 LEFT OUTER JOIN t2 ON c and then requires '}'.
            bool found = false;
            nodeSubParse = null;
            
            /* BugID:451013 */

            int startPosition = scanner.getPosition();
            int translationNeeded = escapeTranslator.getTranslationNeeded(BaseSQLTreeNode.NODE_TYPE_ESCAPE_OJ);
            BaseSQLTreeNode nodeEscape = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_ESCAPE_OJ);
            
            if (matchLeftBraceTerminal(translationNeeded)) {
                nodeEscape.setNextChild(nodeSubParse);
                
                if (matchOjTerminal(translationNeeded)) {
                    nodeEscape.setNextChild(nodeSubParse);
                    
                    // When translation is needed the join must parse fully and be closed by '}',
                    // or the oj form fails and parseEscape moves on to the next form.
                    if (translationNeeded == MiviTra.Common.CommonEscapeTranslator.TRANSLATION_NEEDED ) {
                        if (parseOuterJoin()) {
                            nodeEscape.setNextChild(nodeSubParse);
                            
                            if (matchRightBraceTerminal(translationNeeded) ) {
                                nodeEscape.setNextChild(nodeSubParse);
                                nodeSubParse = nodeEscape;
                                found = true;
                            }
                        }
                    }
                    else {
                        
                        // consume any token until you find a Right Brace or end of statement
                        parseRestOfEscape(translationNeeded);
                        // connect nodeEscape with what next matched
                        nodeEscape.setNextChild(nodeSubParse);
                        nodeSubParse = nodeEscape;
                        nodeEscape.Type = BaseSQLTreeNode.NODE_TYPE_UNKNOWN;
                        found = true;
                    }
                }
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        bool parseOuterJoin()
        {
            // A table reference, a join type, a right side, ON and a search condition, all
            // children of one node whose type parseJoinType sets to the left, right or full outer
            // join type.
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            BaseSQLTreeNode nodeOuterJoin = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
            
            if (parseTableReference()) {
                nodeOuterJoin.setNextChild(nodeSubParse);
                
                if (parseJoinType(nodeOuterJoin)) {
                    nodeOuterJoin.setNextChild(nodeSubParse);
                    
                    // The right side tries a nested join first, so t1 LEFT OUTER JOIN t2 LEFT
                    // OUTER JOIN t3 ON c2 ON c1 nests to the right: the inner search condition
                    // stops at ON because that word is refused, leaving the second ON for the
                    // outer join.
                    if (parseOuterJoinOrTableReference()) {
                        nodeOuterJoin.setNextChild(nodeSubParse);
                        
                        if (matchOnTerminal()) {
                            nodeOuterJoin.setNextChild(nodeSubParse);
                            
                            if (parseSearchCondition()) {
                                nodeOuterJoin.setNextChild(nodeSubParse);
                                nodeSubParse = nodeOuterJoin;
                                found = true;
                            }
                        }
                    }
                }
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        /// <summary>
        /// Nested join first, plain table second; a failed nested attempt rewinds, so the table
        /// reference starts at the same token.
        /// </summary>
        bool parseOuterJoinOrTableReference()
        {
            nodeSubParse = null;
            
            if (parseOuterJoin() || parseTableReference())
                return true;
            return false;
        }
        
        /// <summary>
        /// Sets the type of the caller's join node as soon as LEFT, RIGHT or FULL is read, then
        /// requires OUTER JOIN; LEFT JOIN without OUTER fails and rewinds. The LEFT, OUTER and JOIN
        /// keyword nodes become children of the returned node.
        /// </summary>
        bool parseJoinType(BaseSQLTreeNode nodeOuterJoin)
        {
            bool found = false;
            nodeSubParse = null;
            int startPosition = scanner.getPosition();
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
            
            if (matchLeftTerminal()) {
                nodeOuterJoin.Type = BaseSQLTreeNode.NODE_TYPE_S_LEFT_OUTER_JOIN;
                node.setNextChild(nodeSubParse);
                found = true;
            }
            else if (matchRightTerminal()) {
                nodeOuterJoin.Type = BaseSQLTreeNode.NODE_TYPE_S_RIGHT_OUTER_JOIN;
                node.setNextChild(nodeSubParse);
                found = true;
            }
            else if (matchFullTerminal()) {
                nodeOuterJoin.Type = BaseSQLTreeNode.NODE_TYPE_S_FULL_OUTER_JOIN;
                node.setNextChild(nodeSubParse);
                found = true;
            }
            
            if (found) {
                found = false;
                
                if (matchKeywordTerminal("outer")) {
                    node.setNextChild(nodeSubParse);
                    
                    if (matchKeywordTerminal("join")) {
                        node.setNextChild(nodeSubParse);
                        nodeSubParse = node;
                        found = true;
                    }
                }
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        /// <summary>
        /// A qualified name plus an optional correlation name under a NODE_TYPE_TABLE_REFERENCE
        /// node; since the correlation name never fails, this fails only when no name can be read.
        /// </summary>
        bool parseTableReference()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_TABLE_REFERENCE);
            
            if (parseQualifiedName()) {
                node.setNextChild(nodeSubParse);

                if (parseCorrelationName()) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }

            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }

            return found;
        }

        /// <summary>
        /// Always succeeds: one non-clause identifier is taken as the alias if present, otherwise
        /// nodeSubParse is null. In t1 LEFT OUTER JOIN no alias is taken, because LEFT is refused.
        /// </summary>
        bool parseCorrelationName()
        {
            bool found = false;
            nodeSubParse = null;
            
            if (matchIdentifierOrUnknownKeyword(false))
                found = true;
            else {
                nodeSubParse = null;
                found = true;
            }
            
            if (!found)
                nodeSubParse = null;
            
            return found;
        }
        
        /// <summary>
        /// Wraps a required, non-empty run under a NODE_TYPE_SEARCH_CONDITION node; the run ends at
        /// refused words such as ON, LEFT or RIGHT.
        /// </summary>
        bool parseSearchCondition()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_SEARCH_CONDITION);
            int startPosition = scanner.getPosition();
            
            if (parseAlmostAnything(true, false)) {
                node.setNextChild(nodeSubParse);
                nodeSubParse = node;
                found = true;
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = node;
            }
            
            return found;
        }
        
        /// <summary>
        /// No '(' succeeds with an empty NODE_TYPE_PARENTHESIZED_EXPRESSION node, () gives that
        /// node with both paren nodes, and otherwise the parameters must be closed by ')' or the
        /// scanner rewinds to the '(' and the method fails.
        /// </summary>
        bool parseEscapeParameterList()
        {
            bool found = false;
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_PARENTHESIZED_EXPRESSION);
            int startPosition = scanner.getPosition();
            
            if (matchLeftParenTerminal()) {
                node.setNextChild(nodeSubParse);
                
                if (matchRightParenTerminal()) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
                else {
                    parseEscapeParameters();
                    node.setNextChild(nodeSubParse);
                    
                    if (matchRightParenTerminal()) {
                        node.setNextChild(nodeSubParse);
                        nodeSubParse = node;
                        found = true;
                    }
                }
            }
            else {
                nodeSubParse = node;
                found = true;
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        /// <summary>
        /// Reads comma-separated parameters with one recursion per comma, giving the chain
        /// parameter, ',', parameter and so on; (?, 'x') yields an escape parameter holding '?', a
        /// comma node and one holding the literal. An empty slot, as in (a,,b), still produces an
        /// empty escape parameter, because parseEscapeParameter never fails.
        /// </summary>
        void parseEscapeParameters()
        {
            nodeSubParse = null;
            
            parseEscapeParameter();
            BaseSQLTreeNode node = nodeSubParse;
            
            if (matchCommaTerminal()) {
                node.addNextSibling(nodeSubParse);
                parseEscapeParameters();
                node.addNextSibling(nodeSubParse);
                nodeSubParse = node;
            }
            else
                nodeSubParse = node;
        }
        
        /// <summary>
        /// Always yields a NODE_TYPE_ESCAPE_PARAMETER node, whose child is the component chain, or
        /// null when the slot is empty.
        /// </summary>
        void parseEscapeParameter()
        {
            nodeSubParse = null;
            
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_ESCAPE_PARAMETER);
            parseEscapeParameterComponents();
            node.setNextChild(nodeSubParse);
            nodeSubParse = node;
        }
        
        /// <summary>
        /// Collects a parameter's pieces until a token fits none of the listed kinds; a comma, ')'
        /// and '}' fit none, which is what ends a parameter. Clause words are allowed, a ';' is
        /// kept, and nested escapes and subqueries become their own nodes, so an escape nested
        /// inside a parameter is parsed as one component.
        /// </summary>
        void parseEscapeParameterComponents()
        {
            nodeSubParse = null;
            
            if (matchIdentifierOrUnknownKeyword(true)
                || matchUnknownTokenTerminal()
                || matchStringLiteralTerminal()
                || matchDotTerminal()
                || matchParameterTerminal()
                || matchSemicolonTerminal()
                || matchEqualOperatorTerminal()
                || parseSubQuery()
                || parseEscape()
                || parseParenthesizedExpression()) {
                BaseSQLTreeNode node = nodeSubParse;
                parseEscapeParameterComponents();
                node.addNextSibling(nodeSubParse);
                nodeSubParse = node;
            }
            else
                nodeSubParse = null;
        }
        
        /* In this function, nodes can be merged only if the parsing was 
         * successful (i.e at the end of the function since there was
         * an "if" check on the result of parseEscape())
         */
        void parseRestOfEscape(int translationNeeded)
        {
            // Works like parseUnknownStatementComponents, but a run also ends at '}', and the
            // recursion stops at the first '}' at this level or at the end of the text; that '}'
            // is consumed, blanked under ELIMINATE_CHAR and kept as the last node. A nested escape
            // consumes its own closing brace, so the untranslated body of {fn f({d 'x'})} ends at
            // the outer brace.
            nodeSubParse = null;
            
            BaseSQLTreeNode node_preceding_unknown_tokens = null;
            
            // '}' is added to the stoppers so the run halts right before it and the base case
            // below can match the closing brace.
            char[] exception_list = new char[] { '}', '{', '?' };
            
            if (matchAlmostAnyTokens(exception_list)) {
                // merge the tokens found into this node, since the BaseSQLTranslator & ParsedBaseSQL
                // probably never see this big block of tokens
                if (node_preceding_unknown_tokens == null)
                    node_preceding_unknown_tokens = nodeSubParse;
                else
                    node_preceding_unknown_tokens.addNextSibling(nodeSubParse);
                nodeSubParse = null;
            }
            
            // BASE CASE ****************************************************
            // if you get to eith a } or a statement boundary, then end this parse function
            if (matchEndOfStatementTerminal() 
                || matchRightBraceTerminal(translationNeeded) ) {
                // cap the list with the last token processed before jumping out
                if (node_preceding_unknown_tokens == null)
                    node_preceding_unknown_tokens = nodeSubParse;
                else
                    node_preceding_unknown_tokens.addNextSibling(nodeSubParse);
                
                // EXIT POINT
                nodeSubParse = node_preceding_unknown_tokens;
                return;
            }
            
            // consume any kind of token you find although you want to come up
            // for air at every new ? or other escape, in which case you need to
            // process the interior of the thing in question
            if (!parseEscape() && !matchParameterTerminal()) 
                matchAnyToken();
            
            // make the token we just consumed or found into a sibling of any previous tokens
            if (node_preceding_unknown_tokens == null)
                node_preceding_unknown_tokens = nodeSubParse;
            else
                node_preceding_unknown_tokens.addNextSibling(nodeSubParse);
            
            parseRestOfEscape(translationNeeded);
            
            // glue nodes found to previously found tokens..see note at "node.setNextChild(node2")";
            node_preceding_unknown_tokens.addNextSibling(nodeSubParse);
            nodeSubParse = node_preceding_unknown_tokens;
        }
        
        
        /// <summary>
        /// BY becomes the child of the GROUP node, and a GROUP not followed by BY rewinds to before
        /// GROUP.
        /// </summary>
        bool matchGroupBy()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            
            if (matchKeywordTerminal("group")) {
                BaseSQLTreeNode node = nodeSubParse;
                
                if (matchKeywordTerminal("by")) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        bool matchHavingTerminal()
        {
            return matchKeywordTerminal("having");
        }
        
        /// <summary>
        /// Same two-keyword pattern as matchGroupBy, for ORDER BY.
        /// </summary>
        bool matchOrderByTerminal()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            
            if (matchKeywordTerminal("order")) {
                BaseSQLTreeNode node = nodeSubParse;
                
                if (matchKeywordTerminal("by")) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        bool matchUnionTerminal()
        {
            return matchKeywordTerminal("union");
        }
        
        bool matchIntersectTerminal()
        {
            return matchKeywordTerminal("intersect");
        }
        
        bool matchExceptTerminal()
        {
            return matchKeywordTerminal("except");
        }

        bool matchByTerminal()
        {
            return matchKeywordTerminal("by");
        }

        bool matchSelectTerminal()
        {
            return matchKeywordTerminal("select");
        }
        
        bool matchFromTerminal()
        {
            return matchKeywordTerminal("from");
        }

        bool matchWhereTerminal()
        {
            return matchKeywordTerminal("where");
        }
        
        bool matchAllTerminal()
        {
            return matchKeywordTerminal("all");
        }
        
        bool matchCorrespondingTerminal()
        {
            return matchKeywordTerminal("corresponding");
        }
        
        bool matchInsertTerminal()
        {
            return matchKeywordTerminal("insert");
        }
        
        bool matchSetTerminal()
        {
            return matchKeywordTerminal("set");
        }
        
        bool matchIntoTerminal()
        {
            return matchKeywordTerminal("into");
        }
        
        bool matchUpdateTerminal()
        {
            return matchKeywordTerminal("update");
        }
        
        bool matchValuesTerminal()
        {
            return matchKeywordTerminal("values");
        }
        
        /// <summary>
        /// Written in capitals but matched through equalsIgnoreCase, like the lowercase keywords.
        /// </summary>
        bool matchOnTerminal()
        {
            return matchKeywordTerminal("ON");
        }

        bool matchLeftTerminal()
        {
            return matchKeywordTerminal("left");
        }
        
        bool matchRightTerminal()
        {
            return matchKeywordTerminal("right");
        }
        
        bool matchFullTerminal()
        {
            return matchKeywordTerminal("full");
        }
        
        /// <summary>
        /// Same two-keyword pattern as matchGroupBy, for OUTER JOIN, with JOIN as the child of
        /// OUTER.
        /// </summary>
        bool matchOuterJoinTerminal()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            
            if (matchKeywordTerminal("outer")) {
                BaseSQLTreeNode node = nodeSubParse;
                
                if (matchKeywordTerminal("join")) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                    found = true;
                }
            }
            
            if (!found) {
                scanner.setPosition(startPosition);
                nodeSubParse = null;
            }
            
            return found;
        }
        
        /// <summary>
        /// Under ELIMINATE_CHAR the matched OJ node keeps its place but its value becomes a single
        /// space; the FN, D, T and TS matchers below do the same.
        /// </summary>
        bool matchOjTerminal(int translationNeeded)
        {
            bool found = matchKeywordTerminal("OJ");
            if (found && translationNeeded == MiviTra.Common.CommonEscapeTranslator.ELIMINATE_CHAR)
                nodeSubParse.Value = " ";
            return found;
        }

        bool matchCallTerminal()
        {
            return matchKeywordTerminal("CALL");
        }
        
        bool matchFnTerminal(int translationNeeded)
        {
            bool found = matchKeywordTerminal("FN");
            if (found && translationNeeded == MiviTra.Common.CommonEscapeTranslator.ELIMINATE_CHAR)
                nodeSubParse.Value = " ";
            return found;
        }
        
        bool matchDTerminal(int translationNeeded)
        {
            bool found = matchKeywordTerminal("D");
            if (found && translationNeeded == MiviTra.Common.CommonEscapeTranslator.ELIMINATE_CHAR)
                nodeSubParse.Value = " ";
            return found;
        }
        
        bool matchTTerminal(int translationNeeded)
        {
            bool found = matchKeywordTerminal("T");
            if (found && translationNeeded == MiviTra.Common.CommonEscapeTranslator.ELIMINATE_CHAR)
                nodeSubParse.Value = " ";
            return found;
        }
        
        bool matchTsTerminal(int translationNeeded)
        {
            bool found = matchKeywordTerminal("TS");
            if (found && translationNeeded == MiviTra.Common.CommonEscapeTranslator.ELIMINATE_CHAR)
                nodeSubParse.Value = " ";
            return found;
        }
        
        bool matchEscapeTerminal()
        {
            return matchKeywordTerminal("ESCAPE");
        }
        
        /// <summary>
        /// Reads the token straight from the scanner rather than through matchKeywordTerminal
        /// because the node type comes from validateScalarFunctionName; trailing comments are
        /// attached as the node's child, as in the other token matchers.
        /// </summary>
        bool matchScalarFunctionNameTerminal()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            
            BaseSQLToken token = scanner.getNextToken();
            if (token.Type == BaseSQLToken.TOKEN_TYPE_KEYWORD) {
                int tti_type = MiviTra.Common.CommonFunctionEscape.validateScalarFunctionName(token.Value);
                if (tti_type != -1) {
                BaseSQLTreeNode node = new BaseSQLTreeNode(tti_type, token.Value);
                matchWhiteSpaceOrComment();

                if (nodeSubParse == null)
                    nodeSubParse = node;
                else {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                }
                
                found = true;
                }
            }
            
            if (!found) {
                nodeSubParse = null;
                scanner.setPosition(startPosition);
            }
            
            return found;
        }
        
        /// <summary>
        /// Takes one string-literal token as an unknown node holding the token text, with trailing
        /// comments as its child; any other token rewinds.
        /// </summary>
        bool matchStringLiteralTerminal()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            
            BaseSQLToken token = scanner.getNextToken();

            if (token.Type == BaseSQLToken.TOKEN_TYPE_STRING_LITERAL) {
                BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN, token.Value);
                
                matchWhiteSpaceOrComment();
                
                if (nodeSubParse == null)
                    nodeSubParse = node;
                else {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                }
                
                found = true;
            }
            if (!found) {
                nodeSubParse = null;
                scanner.setPosition(startPosition);
            }
            
            return found;
        }
        
        /// <summary>
        /// Accepts identifier or keyword tokens; unless ignoreKeyWords is true it refuses the
        /// fourteen clause words listed, which is what ends lists, predicates and aliases before
        /// the next clause. Unlisted words such as BY, SET or AND are always accepted, so GROUP
        /// stops a select list but a bare BY would not.
        /// </summary>
        bool matchIdentifierOrUnknownKeyword(bool ignoreKeyWords)
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            
            BaseSQLToken token = scanner.getNextToken();
            if ((token.Type == BaseSQLToken.TOKEN_TYPE_IDENTIFIER || token.Type == BaseSQLToken.TOKEN_TYPE_KEYWORD)
                && (ignoreKeyWords 
                || !(token.equalsIgnoreCase("SELECT")
                || token.equalsIgnoreCase("FROM")
                || token.equalsIgnoreCase("WHERE")
                || token.equalsIgnoreCase("GROUP")
                || token.equalsIgnoreCase("ORDER")
                || token.equalsIgnoreCase("UNION")
                || token.equalsIgnoreCase("EXCEPT")
                || token.equalsIgnoreCase("HAVING")
                || token.equalsIgnoreCase("INTERSECT")
                || token.equalsIgnoreCase("VALUES")
                || token.equalsIgnoreCase("LEFT")
                || token.equalsIgnoreCase("RIGHT")
                || token.equalsIgnoreCase("FULL")
                || token.equalsIgnoreCase("ON")))) {
                BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN, token.Value);
                matchWhiteSpaceOrComment();
                
                if (nodeSubParse == null)
                    nodeSubParse = node;
                else {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                }
                
                found = true;
            }
            
            if (!found) {
                nodeSubParse = null;
                scanner.setPosition(startPosition);
            }
            
            return found;
        }
        
        /// <summary>
        /// Takes a token the scanner typed as unknown, keeping its text; in parseAlmostAnything
        /// this admits tokens that are not identifiers, keywords, string literals or special
        /// characters.
        /// </summary>
        bool matchUnknownTokenTerminal()
        {
            bool found = false;
            nodeSubParse = null;
            int startPosition = scanner.getPosition();
            
            BaseSQLToken token = scanner.getNextToken();
            if (token.Type == BaseSQLToken.TOKEN_TYPE_UNKNOWN) {
                BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN, token.Value);
                matchWhiteSpaceOrComment();

                if (nodeSubParse == null)
                    nodeSubParse = node;
                else {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                }
                
                found = true;
            }
            
            if (!found) {
                nodeSubParse = null;
                scanner.setPosition(startPosition);
            }
            
            return found;
        }
        
        /// <summary>
        /// Compares only the first character of a special-character token. The new node gets the
        /// caller's type, which is how '?' becomes a parameter node and ',' a comma node.
        /// </summary>
        bool matchSpecialCharTerminal(char specialChar, int nodeType)
        {
            bool found = false;
            nodeSubParse = null;
            int startPosition = scanner.getPosition();
            
            
            BaseSQLToken token = scanner.getNextToken();
            if (token.Type == BaseSQLToken.TOKEN_TYPE_SPECIAL_CHAR && token.Value[0] == specialChar) {
                BaseSQLTreeNode node = new BaseSQLTreeNode(nodeType, token.Value);
                matchWhiteSpaceOrComment();
                
                if (nodeSubParse == null)
                    nodeSubParse = node;
                else {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                }
                
                found = true;
            }
            
            if (!found) {
                nodeSubParse = null;
                scanner.setPosition(startPosition);
            }
            
            return found;
        }
        
        bool matchSemicolonTerminal()
        {
            return matchSpecialCharTerminal(';', BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
        }
        
        bool matchEqualOperatorTerminal()
        {
            return matchSpecialCharTerminal('=', BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
        }
        
        /// <summary>
        /// With bit 2 clear a '?' is never a parameter node; the unknown-statement and escape-body
        /// parsers then take it as an ordinary token.
        /// </summary>
        bool matchParameterTerminal()
        {
            if( ( this.processLevel & 2 ) != 0 ) {
                return matchSpecialCharTerminal('?', BaseSQLTreeNode.NODE_TYPE_PARAMETER);
            }
            else {
                return false;
            }
        }
        
        bool matchCommaTerminal()
        {
            return matchSpecialCharTerminal(',', BaseSQLTreeNode.NODE_TYPE_COMMA);
        }
        
        bool matchDotTerminal()
        {
            return matchSpecialCharTerminal('.', BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
        }

        bool matchLeftParenTerminal()
        {
            return matchSpecialCharTerminal('(', BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
        }
        
        bool matchRightParenTerminal()
        {
            return matchSpecialCharTerminal(')', BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
        }
        
        /// <summary>
        /// Under ELIMINATE_CHAR the brace node's value becomes one space; any other setting leaves
        /// its text unchanged.
        /// </summary>
        bool matchLeftBraceTerminal(int translationNeeded)
        {
            bool found = matchSpecialCharTerminal('{', BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
            if(found && translationNeeded == MiviTra.Common.CommonEscapeTranslator.ELIMINATE_CHAR)
                nodeSubParse.Value = " ";
            return found;
        }
        
        bool matchRightBraceTerminal(int translationNeeded)
        {
            bool found = matchSpecialCharTerminal('}', BaseSQLTreeNode.NODE_TYPE_UNKNOWN);
            if(found && translationNeeded == MiviTra.Common.CommonEscapeTranslator.ELIMINATE_CHAR)
                nodeSubParse.Value = " ";
            return found;
        }
        
        /// <summary>
        /// Skips comments and discards their nodes, then succeeds only on the scanner's
        /// end-of-statement token, yielding an unknown node with a null value. On failure the
        /// rewind also restores the skipped comments, so the next matcher sees them.
        /// </summary>
        bool matchEndOfStatementTerminal()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            
            matchWhiteSpaceOrComment();
            BaseSQLToken token = scanner.getNextToken();
            if (token.Type == BaseSQLToken.TOKEN_TYPE_EOS) {
                nodeSubParse = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN, (string)null);
                found = true;
            }
            
            if (!found) {
                nodeSubParse = null;
                scanner.setPosition(startPosition);
            }
            
            return found;
        }
        
        /// <summary>
        /// Consumes whatever token comes next and never rewinds; both callers check for the end of
        /// the text before reaching it.
        /// </summary>
        void matchAnyToken()
        {
            BaseSQLToken token = scanner.getNextToken();
            BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN, token.Value);
            matchWhiteSpaceOrComment();

            if (nodeSubParse == null)
                nodeSubParse = node;
            else {
                node.setNextChild(nodeSubParse);
                nodeSubParse = node;
            }
        }
        
        /// <summary>
        /// Only keyword-typed tokens qualify, so an identifier with the same spelling does not
        /// match. The token's own text, not the keyword argument, goes into the node, so the source
        /// casing is kept.
        /// </summary>
        bool matchKeywordTerminal(string keyword)
        {
            bool found = false;
            nodeSubParse = null;
            int startPosition = scanner.getPosition();
            
            BaseSQLToken token = scanner.getNextToken();
            if (token.Type == BaseSQLToken.TOKEN_TYPE_KEYWORD && token.equalsIgnoreCase(keyword)) {
                BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN, token.Value);
                matchWhiteSpaceOrComment();
                
                if (nodeSubParse == null)
                    nodeSubParse = node;
                else {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse = node;
                }
                
                found = true;
            }
            
            if (!found) {
                nodeSubParse = null;
                scanner.setPosition(startPosition);
            }
            
            return found;
        }
        
        /// <summary>
        /// Consumes a run of block and line comments, one per recursion level, linking each later
        /// comment with setRightSibling and leaving the first in nodeSubParse; any other token is
        /// put back and nodeSubParse ends null. The token matchers call it right after their own
        /// token, which is why trailing comments hang under the token node.
        /// </summary>
        void matchWhiteSpaceOrComment()
        {
            bool found = false;
            nodeSubParse = null;
            
            int startPosition = scanner.getPosition();
            
            BaseSQLToken token = scanner.getNextToken();
            
            if (token.Type == BaseSQLToken.TOKEN_TYPE_BLOCK_COMMENT) {
                BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_BLOCK_COMMENT, token.Value);
                
                matchWhiteSpaceOrComment();
                if (nodeSubParse != null)
                    node.setRightSibling(nodeSubParse);
                
                nodeSubParse = node;
                found = true;
            }
            else if (token.Type == BaseSQLToken.TOKEN_TYPE_LINE_COMMENT) {
                BaseSQLTreeNode node = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_LINE_COMMENT, token.Value);
                
                matchWhiteSpaceOrComment();
                if (nodeSubParse != null)
                    node.setRightSibling(nodeSubParse);
                
                nodeSubParse = node;
                found = true;
            }
            
            if (!found) {
                nodeSubParse = null;
                scanner.setPosition(startPosition);
            }
        }
        
        /// <summary>
        /// Concatenates the text of tokens until it meets a special-character token whose first
        /// character is in exceptList, or the end of the text, then rewinds to just before that
        /// stopping token. With exceptList '?', '{' and tokens a, '=', '?', the node holds the text
        /// of a and '=' and the scanner is left at '?'.
        /// </summary>
        bool matchAlmostAnyTokens(char[] exceptList)
        {
            nodeSubParse = null;
            StringBuilder sb = new StringBuilder();
            bool found = false;
            
            while (!found) {
                int pos = scanner.getPosition();
                BaseSQLToken token = scanner.getNextToken();
                if(token.Type == BaseSQLToken.TOKEN_TYPE_SPECIAL_CHAR) {
                    for(int i = 0; i < exceptList.Length; i++) {
                        if(exceptList[i] == token.Value[0]) {
                            // Rewinding leaves the stopper for the caller to match as a parameter,
                            // an escape, a closing brace or the end node.
                            scanner.setPosition(pos);
                            found = true;
                            break;
                        }
                    }
                }
                else if(token.Type == BaseSQLToken.TOKEN_TYPE_EOS) {
                    scanner.setPosition(pos);
                    found = true;
                }
                if(!found)
                    sb.Append(token.Value);
            }

            // An empty run leaves nodeSubParse null and returns false, which the callers take as
            // nothing to merge.
            if( sb.Length > 0 ) {
                nodeSubParse = new BaseSQLTreeNode(BaseSQLTreeNode.NODE_TYPE_UNKNOWN, sb.ToString());
                return true;
            }
            else {
                return false;
            }

        }
    
    }

}
