/*
 * Recursive-descent parser that turns SQL text into a tree of BaseSQLTreeNode objects, ranging
 * from one raw-text node to structured SELECT, INSERT, UPDATE, predicate and brace-escape
 * subtrees, depending on the bits of processLevel. parse creates a fresh BaseSQLScanner and
 * descends from parseSQL; the rules report success through their bool result (a few void rules
 * always succeed) and hand their subtree back through the shared nodeSubParse field, which a
 * caller must read before its next call. Rules that backtrack save scanner.scanPosition on entry
 * and assign it back on failure, so alternatives can be tried in order from the same token. Token
 * matchers attach the whitespace and comments that follow a token under that token's node. Along
 * the way the parser passes table, column-name, value and FOR-clause nodes to the BaseSQL given to
 * setUp, collects FROM table references in tableInfo when bit 16 is set, and asks the escape
 * translator how far to parse each brace escape.
 */
using System;
using System.Collections;
using System.Text;

namespace MiviTra.Parser {
    /// <summary>
    /// A parser instance keeps its working state in fields, so it handles one parse at a time; each
    /// call to parse makes a new scanner and clears tableInfo, while sqlProcessor, processLevel and
    /// escapeTranslator carry over from one call to the next.
    /// </summary>
    internal sealed class BaseSQLParser {
        internal const string footprint="$Revision:   1.10  $";
        /// <summary>
        /// Receives table, column-name, value and FOR-clause nodes from the INSERT, UPDATE and
        /// SELECT rules as each part is recognised; the insert and update rules skip these calls
        /// when it is null, the FOR-clause rule does not.
        /// </summary>
        internal BaseSQL sqlProcessor;
        /// <summary>
        /// Token source for the current parse. Rules copy scanPosition into a local mark before
        /// trying something and assign it back on failure; that assignment is the only backtracking
        /// mechanism in the parser.
        /// </summary>
        internal BaseSQLScanner scanner;
        /// <summary>
        /// Result channel between rules: a rule leaves its subtree, or null, here when it returns,
        /// and almost every call overwrites it, so a caller must attach the value with setNextChild
        /// or addNextSibling before making its next call.
        /// </summary>
        private BaseSQLTreeNode nodeSubParse; // Temporarily holds sub-parse node
        /// <summary>
        /// Null unless bit 16 of processLevel is set and a query has begun; then it holds one
        /// object[2] per FROM table reference, the qualified-name node and the alias node, with the
        /// alias slot null when no alias follows. Rules that try an extended FROM parse record
        /// Count first and cut the list back to it with RemoveRange when they fail.
        /// </summary>
        internal ArrayList tableInfo;
        /// <summary>
        /// Bit flags read throughout the rules: exactly 0 keeps the whole text as one unknown node,
        /// exactly 1 parses one unknown statement, any other value parses a statement list; bit 1
        /// enables parameter tokens, bit 2 brace escapes, bit 4 SELECT, INSERT and UPDATE, bit 8
        /// structured predicates (and makes AND, OR and IS end identifier runs), bit 16 the
        /// extended FROM parse that fills tableInfo.
        /// </summary>
        private int processLevel;
        /// <summary>
        /// Consulted through getEscapeTranslationNeeded for each brace escape: level 2 selects the
        /// structured parse, any other level a flat parse, and level 1 also sets the values of the
        /// brace and escape-keyword nodes to a single space. Null makes every level 0 except the
        /// outer-join case that bit 16 forces to 2.
        /// </summary>
        private MiviTra.Common.CommonEscapeTranslator escapeTranslator;

        /// <summary>
        /// Without a translator and with processLevel 1, parse builds a 1001 root over one 1006
        /// unknown-statement node; parameters are still matched because bit 1 is set, while brace
        /// escapes are not because bit 2 is clear.
        /// </summary>
        internal BaseSQLParser() {
            escapeTranslator=null;
            processLevel=1;
        }

        internal BaseSQLParser(MiviTra.Common.CommonEscapeTranslator escapeTranslator, int processLevel) {
            this.escapeTranslator=escapeTranslator;
            this.processLevel=processLevel;
        }

        /// <summary>
        /// Must run before a SELECT with a FOR UPDATE or FOR READ ONLY clause is parsed, since
        /// parseForClause calls sqlProcessor without checking it for null.
        /// </summary>
        internal void setUp(BaseSQL sqlProcessor) {
            this.sqlProcessor=sqlProcessor;
        }
        /// <summary>
        /// Each call starts over: tableInfo is cleared and a fresh scanner is given the text, ' as
        /// the string quote and the caller's quoted-identifier delimiter. The returned root is the
        /// tree parseSQL builds; after a query parsed with bit 16, tableInfo keeps its list of
        /// table references once this method returns.
        /// </summary>
        internal BaseSQLTreeNode parse(string SQL, char quotedIdentifierDelimitor) {
            BaseSQLTreeNode root=null;
      
            tableInfo=null;
            scanner=new BaseSQLScanner();
            scanner.setup(SQL, '\'', quotedIdentifierDelimitor);
            tossLeadingWhiteSpace();
            if (parseSQL())
                root=nodeSubParse;
            else
                root=new BaseSQLTreeNode(1016, SQL);
            return root;
        }

        private void tossLeadingWhiteSpace() {
            matchWhiteSpaceOrComment();
            // The trivia chain matchWhiteSpaceOrComment just built is discarded here, so
            // whitespace and comments before the first token never reach the tree.
            nodeSubParse=null;
        }

// BEGIN PARSING RULES
// Note: parse rules after this use a BNF-like notation. In BNF, nonterminals
// are in implied angled brackets. Any item with all uppercase characters is
// a terminal symbol. : means "derives", | means "or", and * means either
// optional or "zero or more" (modifies the previous item).

        private bool parseSQL() {
            // SQL: raw text | UNKNOWN-STATEMENT | STATEMENT-LIST  (depending on the process level)

            bool parsed=false;

            nodeSubParse=null;
            BaseSQLTreeNode nodeSQL=new BaseSQLTreeNode(1001);  // create SQL root node

            // The mode depends on the exact value of processLevel, not on its bits: 0 wraps the
            // text in an unknown node without parsing, 1 runs parseUnknownStatement once, and any
            // other value parses a statement list. Each result hangs under one root node typed
            // 1001.
            if (processLevel==0) {
                BaseSQLTreeNode nodeUnknown=new BaseSQLTreeNode(1006);  // create unknown SQL node
                // No tokens past the leading trivia are read in this mode; the node's text is
                // whatever scanner.getSQL() returns, so nothing is split or structured.
                nodeUnknown.setNextChild(new BaseSQLTreeNode(1016, scanner.getSQL()));
                nodeSQL.setNextChild(nodeUnknown);
                nodeSubParse=nodeSQL;		// return this tree!!!
                parsed=true;
            }
            else if (processLevel==1) {
                // parseUnknownStatement always reports success, so at level 1 this branch always
                // runs and reads on to the end of input.
                if (parseUnknownStatement()) {
                    nodeSQL.setNextChild(nodeSubParse);
                    nodeSubParse=nodeSQL;
                    parsed=true;
                }
            }
            else {
                // parseStatementList returns nothing; its sibling chain of statements, or null, is
                // picked up from nodeSubParse.
                parseStatementList();
                nodeSQL.setNextChild(nodeSubParse);
                nodeSubParse=nodeSQL;       // return this tree!!!
                parsed=true;
            }
            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        private bool parseStatement() {
            // STATEMENT: SELECT-ST | INSERT-ST | UPDATE-ST | CREATE-TABLE-ST | UNKNOWN-STATEMENT
            
            bool parsed=false;

            nodeSubParse=null;
            
            // Alternatives are tried in this order, and each of the first four puts the scan
            // position back on failure, so the next starts at the same token.
            // parseUnknownStatement always succeeds, which makes this method always return true.
            // INSERT and UPDATE return false at once when bit 4 is clear.
            if (parseSelectStatement() ||
                parseInsertStatement() ||
                parseUpdateStatement() ||
                parseCreateStatement() ||
                parseUnknownStatement()) {

                // Whichever rule matched, its subtree becomes the only child of a statement node
                // typed 1002.
                BaseSQLTreeNode nodeStatement=new BaseSQLTreeNode(1002);  // create statement node
                nodeStatement.setNextChild(nodeSubParse);
                nodeSubParse=nodeStatement;
                parsed=true;
            }

            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        private void parseStatementList() {
            // STATEMENT-LIST: STATEMENT STATEMENT-SEPARATOR ... STATEMENT | END-OF-STATEMENT
            
            bool parsed=false;

            nodeSubParse=null;

            BaseSQLTreeNode nodeSQLStatementList=null;
            bool parsing=true;

            // Statements, separators and the final end node are chained as siblings of the first
            // statement node, which is what the method hands back. Trace for 'select a from t;
            // select b' with bit 4 set: the first pass parses the SELECT, takes ';' as separator,
            // finds no end and loops; the second pass parses 'select b', finds no ';' and then the
            // end of input, which stops the loop.
            while (parsing) {
                if (parseStatement()) {

                    if (nodeSQLStatementList==null)
                        nodeSQLStatementList=nodeSubParse;
                    else
                        nodeSQLStatementList.addNextSibling(nodeSubParse);
                    
                    // parseStatementSeparator always succeeds; when no ';' follows, nodeSubParse
                    // is null here and that null is what gets passed to addNextSibling.
                    if (parseStatementSeparator()) {
                        nodeSQLStatementList.addNextSibling(nodeSubParse);
                        if (matchEndOfStatementTerminal()) {	// Trailing semicolon(s)
                            nodeSQLStatementList.addNextSibling(nodeSubParse);
                            parsed=true;
                            parsing=false;
                        }
                    }
                }
                else if (matchEndOfStatementTerminal()) {
                    parsed=true;
                    parsing=false;
                }
            }

            if (parsed)
                nodeSubParse=nodeSQLStatementList;
            else
                nodeSubParse=null;
        }

        private bool parseStatementSeparator() {
            // STATEMENT-SEPARATOR: ; | nothing at all

            nodeSubParse=null;

            // A ';' token node is wrapped in a node typed 1015; without one the method still
            // succeeds with nodeSubParse null, which is how one statement may follow another with
            // no separator.
            if (matchSemicolonTerminal()) {
                BaseSQLTreeNode nodeSemicolon=new BaseSQLTreeNode(1015); // create semicolon node
                nodeSemicolon.setNextChild(nodeSubParse);
                nodeSubParse=nodeSemicolon;
            }

            return true;
        }

        private bool parseCreateStatement() {
            // CREATE-TABLE-ST: create table ALMOST-ANYTHING
            bool parsed=false;

            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            // Only the two-word sequence CREATE TABLE counts; matchCreateTable rewinds when TABLE
            // does not follow CREATE, so a plain CREATE falls through to the other statement
            // rules.
            if (matchCreateTable()) {
                BaseSQLTreeNode nodeCreateStatement=new BaseSQLTreeNode(1039);
                nodeCreateStatement.setNextChild(nodeSubParse);
                // catch all remaining SQL from CREATE TABLE through the end of the statement
                if (parseAlmostAnything(true, true, null)) {
                    // The body is read with ignoreKeyWords true, so words such as SELECT or FROM
                    // inside the definition count as identifiers; the run still stops at ';', at
                    // the end of input or at a token no almost-anything alternative takes, and it
                    // must hold at least one item.
                    nodeCreateStatement.setNextChild(nodeSubParse);
                    nodeSubParse=nodeCreateStatement;
                    parsed=true;
                }
            }
            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }

            return parsed;
        }

        private bool parseSelectStatement() {
            // SELECT-ST: QUERY ORDER-BY? FOR-CLAUSE?

            bool parsed=false;

            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            // A SELECT statement is a query followed by optional ORDER BY and FOR clauses. Both
            // optional rules return true when their keyword is absent, so a failure here only
            // comes from a keyword that is present but not followed by what it needs. ORDER BY is
            // read after the whole query, including any UNION chain, and lands in this 1003 node.
            if (parseQueryExpression()) {
                BaseSQLTreeNode nodeSelectStatement=new BaseSQLTreeNode(1003);
                nodeSelectStatement.setNextChild(nodeSubParse);

                if (parseOrderByClause()) {
                    nodeSelectStatement.setNextChild(nodeSubParse);
                    if (parseForClause()) {
                        nodeSelectStatement.setNextChild(nodeSubParse);
                        nodeSubParse=nodeSelectStatement;
                        parsed=true;
                    }
                }
            }

            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }

            return parsed;
        }

        /// <summary>
        /// Queries are parsed when bit 4 is set, or when bit 2 is set and
        /// getEscapeTranslationNeeded(8208) returns 2, which bit 16 guarantees; otherwise the
        /// method fails at once without reading, and callers fall back to flat rules. Example:
        /// processLevel 2 with a translator returning 2 for 8208 parses queries but not INSERT or
        /// UPDATE.
        /// </summary>
        private bool parseQueryExpression() {
            // QUERY: select LIST FROM-CLAUSE? WHERE-CLAUSE? GROUP-BY-CLAUSE? HAVING-CLAUSE? SET-OP?
            if (((processLevel&4)==0) &&
                ((processLevel&2)==0 ||
                getEscapeTranslationNeeded(8208)!=2))
                return false;

            bool parsed=false;

            nodeSubParse=null;

            // tableInfoTop records which list tableInfo must hold after a successful parse: the
            // list created here for the first query, or the enclosing query's list for a nested
            // one. Nulling the field for a nested body keeps its FROM tables out of the outer
            // list; the query after UNION, INTERSECT or EXCEPT is parsed through this method while
            // the field is set, so its tables are left out too.
            ArrayList tableInfoTop=null;
            if (matchSelectTerminal()) {
                // Only with bit 16 does this method touch tableInfo; without it the field stays
                // null and parseTableReference records nothing.
                if ((processLevel&16)!=0) {
                    if (tableInfo==null) {	// outermost query collects the table references
                        tableInfo=new ArrayList();
                        tableInfoTop=tableInfo;
                    }
                    else {
                        tableInfoTop=tableInfo;
                        tableInfo=null;		// nested query: don't collect
                    }
                }

                // The 1022 node collects, in order, the SELECT keyword, the select list, then the
                // FROM, WHERE, GROUP BY, HAVING and set-operation results. FROM, GROUP BY, HAVING
                // and set operation hand back null when absent, while WHERE hands back an empty
                // node, so the child sequence depends on which clauses appear.
                BaseSQLTreeNode nodeQuery=new BaseSQLTreeNode(1022);
                nodeQuery.setNextChild(nodeSubParse);
                // The select list is required and ends at the first excluded keyword; for 'select
                // a, b from t' it holds a, the comma and b, and stops before FROM. 'select from t'
                // fails here because nothing precedes FROM.
                if (parseList()) {
                    nodeQuery.setNextChild(nodeSubParse);
                    if (parseFromClause()) {	    // optional
                        nodeQuery.setNextChild(nodeSubParse);
                        if (parseWhereClause()) {	// optional
                            nodeQuery.setNextChild(nodeSubParse);
                            if (parseGroupByClause()) { // optional
                                nodeQuery.setNextChild(nodeSubParse);
                                if (parseHavingClause()) { // optional
                                    nodeQuery.setNextChild(nodeSubParse);
                                    if (parseSetOperation()) {	// optional
                                        nodeQuery.setNextChild(nodeSubParse);
                                        nodeSubParse=nodeQuery;
                                        parsed=true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // On success the field is set back to the list this query created, or to the enclosing
            // query's list for a nested query. A failed query leaves the field as the failure left it.
            if (parsed)
                tableInfo=tableInfoTop;
            else
                nodeSubParse=null;
            return parsed;
        }

        private bool parseInsertStatement() {
            // INSERT-ST: insert into QUALIFIED-NAME COLUMN-LIST ( values PARENTHESIZED-EXPRESSION | SUBQUERY | default values )
            if ((processLevel & 4)==0)
                return false;

            bool parsed = false;

            nodeSubParse = null;

            int currentMark = scanner.scanPosition;
            // Accepted shapes: INSERT INTO name, an optional parenthesized column list, then
            // VALUES (...), a parenthesized subquery, or DEFAULT VALUES. The sqlProcessor calls
            // run as soon as each part parses, before the whole statement is known to match; a
            // later failure rewinds the scanner but does not undo those calls.
            if (matchInsertTerminal()) {
                BaseSQLTreeNode nodeInsert = new BaseSQLTreeNode(1004);  // create insert node
                nodeInsert.setNextChild(nodeSubParse);
                if (matchIntoTerminal()) {
                    nodeInsert.setNextChild(nodeSubParse);
                    if (parseQualifiedName()) {
                        if (sqlProcessor != null)
                            sqlProcessor.setUpdateTableNode(nodeSubParse);
                        
                        nodeInsert.setNextChild(nodeSubParse);
                        // parseColumnList always succeeds; with no '(' after the table name
                        // nodeSubParse is null here, and that null is what setUpdateNamesNode
                        // receives.
                        if (parseColumnList()) {
                            if (sqlProcessor != null)
                                sqlProcessor.setUpdateNamesNode(nodeSubParse);
                            
                            nodeInsert.setNextChild(nodeSubParse);
						    // VALUES is tried first, and parseSubQuery demands a parenthesized
						    // SELECT, so 'insert into t select a from u' matches none of the three
						    // forms and the statement falls through to the later alternatives of
						    // parseStatement.
						    if (matchValuesTerminal()) {
							    nodeInsert.setNextChild(nodeSubParse);
                                if (parseParenthesizedExpression()) {
                                    if (sqlProcessor != null)
                                        sqlProcessor.setUpdateValuesNode(nodeSubParse);
                                    
                                    nodeInsert.setNextChild(nodeSubParse);
                                    nodeSubParse = nodeInsert;
                                    parsed = true;
                                }
                            }
                            else if (parseSubQuery()) {
                                nodeInsert.setNextChild(nodeSubParse);
                                nodeSubParse=nodeInsert;
                                parsed=true;
                            }
                            else if (matchDefaultTerminal()) {
                                nodeInsert.setNextChild(nodeSubParse);
                                if (matchValuesTerminal()) {
                                    nodeInsert.setNextChild(nodeSubParse);
                                    nodeSubParse=nodeInsert;
                                    parsed=true;
                                }
                            }
                        }
                    }
                }
            }

            if (!parsed) {
                nodeSubParse = null;
                scanner.scanPosition = currentMark;
            }
            
            return parsed;
        }

        private bool parseUpdateStatement() {
            // UPDATE-ST: update QUALIFIED-NAME set LIST WHERE-CLAUSE
            
            if ((processLevel & 4)==0)
                return false;

            bool parsed=false;

            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            // Shape: UPDATE name SET list, then an optional WHERE predicate. parseWhereClause
            // returns an empty node when WHERE is missing, so only a WHERE without a parsable
            // predicate makes this fail. The SET list is one almost-anything run, such as 'a = 1,
            // b = 2', that ends at WHERE or another excluded keyword.
            if (matchUpdateTerminal()) {
                BaseSQLTreeNode nodeUpdate=new BaseSQLTreeNode(1005);  // create update node
                nodeUpdate.setNextChild(nodeSubParse);
                if (parseQualifiedName()) {
                    if (sqlProcessor != null)
                        sqlProcessor.setUpdateTableNode(nodeSubParse);
                    
                    nodeUpdate.setNextChild(nodeSubParse);
                    if (matchSetTerminal()) {
                        nodeUpdate.setNextChild(nodeSubParse);
                        // The node passed to setUpdateNameValuesNode is the 1014 list node whose
                        // child is that whole run of assignments.
                        if (parseList()) {
                            if (sqlProcessor != null)
                                sqlProcessor.setUpdateNameValuesNode(nodeSubParse);
                            
                            nodeUpdate.setNextChild(nodeSubParse);	
                            if (parseWhereClause()) {
                                nodeUpdate.setNextChild(nodeSubParse);
                                nodeSubParse=nodeUpdate;
                                
                                parsed=true;
                            }
                        }
                    }
                }
            }

            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
            
            return parsed;
        }

        /// <summary>
        /// A dot or colon must be followed by a name, or the whole name fails. A semicolon followed
        /// by a number (a numbered procedure, name;1) is taken into the name with the number, and
        /// the name then ends; any other semicolon is left to end the statement.
        /// </summary>
        private bool parseQualifiedName() {
            // QUALIFIED-NAME: IDENTIFIER ( ( . | : ) IDENTIFIER )* ( ; number )?

            bool parsed=false;

            // ignoreKeyWords is false, so an excluded word such as FROM can neither start nor
            // continue a name. Example: 'dbo.emp' gives one 1016 node with dbo, the dot and emp
            // under it. On failure this method does not rewind the scanner itself; each caller
            // here restores its own mark.
            if (matchIdentifierOrUnknownKeyword(false)) {
                BaseSQLTreeNode nodeQualifiedName=new BaseSQLTreeNode(1016);
                nodeQualifiedName.setNextChild(nodeSubParse);
                for (;;) {
                    // 'dbo.' followed by WHERE fails the whole name, because the word after a
                    // separator must be accepted as an identifier.
                    if (matchDotTerminal() || matchColonTerminal()) {
                        nodeQualifiedName.setNextChild(nodeSubParse);
                        while (matchDotTerminal() || matchColonTerminal()) // Catches doubled periods or colons. Should never occur w/ valid SQL
                            nodeQualifiedName.setNextChild(nodeSubParse);
                        if (matchIdentifierOrUnknownKeyword(false))
                            nodeQualifiedName.setNextChild(nodeSubParse);
                        else { // Certain the input SQL is messed up
                            parsed=false;
                            break;
                        }
                    }
                    else if (isSemicolonAndNumberAhead() && matchSemicolonTerminal()) {
                        // isSemicolonAndNumberAhead only peeks, so a ';' that ends a statement is
                        // never consumed here. Example: 'p;1' takes p, ';' and 1 into the name,
                        // while 'p; select' stops after p. matchAnyToken then takes the number
                        // without a type check, since the peek has just made it.
                        nodeQualifiedName.setNextChild(nodeSubParse);
                        matchAnyToken();
                        nodeQualifiedName.setNextChild(nodeSubParse);
                        nodeSubParse=nodeQualifiedName;
                        parsed=true;
                        break;
                    }
                    else {
                        // Any other token ends the name and is left unread.
                        nodeSubParse=nodeQualifiedName;
                        parsed=true;
                        break;
                    }
                }
            }

            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        private bool parseUnknownStatement() {
            // UNKNOWN-STATEMENT: ALL-TOKENS

            nodeSubParse=null;

            // Always succeeds, even on empty input, where the 1006 node gets only the end-of-input
            // node. The components rule reads to the end of input and does not stop at ';', so at
            // a statement-list level an unknown statement takes in every statement after it.
            BaseSQLTreeNode tree=new BaseSQLTreeNode(1006);

            parseUnknownStatementComponents();
            tree.setNextChild(nodeSubParse);
            nodeSubParse=tree;
            return true;
        }

        private void parseUnknownStatementComponents() {
            // ALL-TOKENS: (END-OF-STATEMENT | PARAMETER | ESCAPE | PARENTHESIZED-EXPRESSION | any-token)*

            nodeSubParse=null;

            BaseSQLTreeNode tree=null;

            // Types 8, 10, 11 and 1 are the tokens matchParameterTerminal, matchLeftBraceTerminal,
            // matchLeftParenTerminal and matchCommaTerminal consume; every other token, whitespace
            // and ';' included, is glued into one raw text node until one of these types or the
            // end appears.
            int[] except= { 8, 10, 11, 1 };
            if (matchAlmostAnyTokens(except)) {
                if (tree==null)
                    tree=nodeSubParse;
                else
                    tree.addNextSibling(nodeSubParse);
                nodeSubParse=null;	// force reset nodeSubParse
            }

            // At the end the run and the end node finish the chain. Otherwise one structured piece
            // is taken and the method recurses for the rest, so the recursion depth grows with the
            // number of such pieces in the statement.
            if (matchEndOfStatementTerminal()) {
                if (tree==null)
                    tree=nodeSubParse;
                else
                    tree.addNextSibling(nodeSubParse);
                nodeSubParse=tree;
            }
            else {
                // Pieces are tried as parameter, escape, parenthesized expression, then any single
                // token, which keeps a ',' or an unclosed '(' or '{'. Example: 'exec p ?, (1)'
                // gives the run 'exec p ', the parameter ?, the comma by matchAnyToken, then the
                // 1007 node for (1), then the end node.
                if (!matchParameterTerminal() &&
                    !parseEscape() &&
                    !parseParenthesizedExpression())
                    matchAnyToken();

                if (tree==null)
                    tree=nodeSubParse;
                else
                    tree.addNextSibling(nodeSubParse);

                // The recursive call's chain is added as siblings of this level's first node, so
                // the statement's pieces hang together as one sibling chain.
                parseUnknownStatementComponents();
                tree.addNextSibling(nodeSubParse);
                nodeSubParse=tree;
            }
        }

        private bool parseList() {
            // LIST: ALMOST-ANYTHING

            bool parsed=false;
            nodeSubParse=null;

            // mustBeNonNull is true, so a list with no items fails the rule instead of yielding an
            // empty list node.
            if (parseAlmostAnything(true, false, null)) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1014);
                node.setNextChild(nodeSubParse);
                nodeSubParse=node;
                parsed=true;
            }

            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        private bool parseFromClause() {
            // FROM-CLAUSE: from ( OJ-ESCAPE | TABLE-REFERENCE | LIST ) | nothing at all

            bool parsed=false;

            nodeSubParse=null;

            // No FROM: success with nodeSubParse null. With FROM and bit 16, the outer-join escape
            // and then a table-reference chain are tried; if both fail, or without bit 16, the
            // tableInfo entries they added are dropped and the clause is read again as a flat
            // list.
            if (matchFromTerminal()) {
                BaseSQLTreeNode nodeFrom=new BaseSQLTreeNode(1008);
                // Remember how many table references were collected before the FROM clause
                int numRemoved=0;
                if (tableInfo!=null)
                    numRemoved=tableInfo.Count;
                nodeFrom.setNextChild(nodeSubParse);
                if ((processLevel & 16)!=0) {
                    // Do an extended parse of the FROM clause and collect the table references.
                    // Try the outer join first because it contains the other.
                    // Warn: changing the order to try the table reference first breaks this.
                    if (parseOuterJoinEscape() || parseTableReference()) {
                        nodeFrom.setNextChild(nodeSubParse);
                        nodeSubParse=nodeFrom;
                        parsed=true;
                    }
                }
                    
                if (!parsed) {
                    // Could not parse, try the old way
                    if (tableInfo!=null)
                        tableInfo.RemoveRange(numRemoved, tableInfo.Count-numRemoved);	// remove extended parse further down in the tree
                    // Flat fallback, e.g. 'from (select a from u) x' fails the table-reference
                    // rule at '(' and is taken here, the subquery through parseSubQuery; that
                    // nested query runs with tableInfo nulled, so its tables are not recorded.
                    if (parseList()) {
                        nodeFrom.setNextChild(nodeSubParse);
                        nodeSubParse=nodeFrom;
                        parsed=true;
                    }
                }
            }
            else
                parsed=true;

            if (!parsed)
                nodeSubParse=null;

            return parsed;
        }

        private bool parseWhereClause() {
            // WHERE-CLAUSE: where PREDICATE | nothing at all

            bool parsed=false;

            nodeSubParse=null;

            // The WHERE node is built before looking for the keyword, so a missing WHERE still
            // returns an empty 1009 node and succeeds; callers always get a node, unlike FROM,
            // GROUP BY and HAVING, which hand back null when absent.
            BaseSQLTreeNode nodeWhere=new BaseSQLTreeNode(1009);
            if (matchWhereTerminal()) {
                nodeWhere.setNextChild(nodeSubParse);
                if (parsePredicate()) {
                    nodeWhere.setNextChild(nodeSubParse);
                    nodeSubParse=nodeWhere;
                    parsed=true;
                }
            }
            else {
                nodeSubParse=nodeWhere;
                parsed=true;
            }
            
            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        private bool parsePredicate() {
            // PREDICATE: NOT? PREDICATE-TYPE RSOP? |
            //            ( PREDICATE ) RSOP? |
            //            ALMOST-ANYTHING

            // Note the peculiar case with the second parse statement:
            // (col1=col2) and col3=col4
            // Basically, inside the outer parens, it is a valid predicate, but
            // then there appears to be another predicate after it, which is not
            // a valid statement because the AND rule is not applied. In this
            // case we need to back up a bit and parse the predicate outside of the parens

            bool parsed=false;

            nodeSubParse=null;

            // currentMark is the single rewind point shared by all three routes below; the two
            // structured routes run only with bit 8.
            int currentMark=scanner.scanPosition;

            BaseSQLTreeNode nodePredicate=new BaseSQLTreeNode(1041);
            // Route one: optional NOT, one predicate type, then an optional IS-truth part and
            // AND/OR continuation. Example with bit 8: 'a = 1 and b like c' parses a = 1 as a
            // comparison, then parseRestOfPredicate takes AND and recurses here, where 'b like c'
            // fails as comparison, BETWEEN and IN and is taken as LIKE.
            if ((processLevel & 8)!=0) {
                if (matchNotTerminal())
                    nodePredicate.setNextChild(nodeSubParse);
                if (parsePredicateType()) {
                    nodePredicate.setNextChild(nodeSubParse);
                    parsed=true;
                    // A false result from parseRestOfPredicate leaves the predicate parsed;
                    // nothing after the predicate type is required.
                    if (parseRestOfPredicate())
                        nodePredicate.setNextChild(nodeSubParse);
                }
                else {
                    // Route two starts over from currentMark and needs '(' first, so a predicate
                    // that begins with NOT cannot take this route.
                    scanner.scanPosition=currentMark;
                    if (matchLeftParenTerminal()) {
                        nodePredicate.setNextChild(nodeSubParse);
                        // Recursion handles nested parentheses; the inner predicate's last value
                        // expression stops before ')' through its look-ahead tokens, which leaves
                        // the ')' for the match below.
                        if (parsePredicate()) {
                            nodePredicate.setNextChild(nodeSubParse);
                            if (matchRightParenTerminal()) {
                                parsed=true;
                                nodePredicate.setNextChild(nodeSubParse);
                                if (parseRestOfPredicate())
                                    nodePredicate.setNextChild(nodeSubParse);
                            }
                        }
                    }
                }
            }

            // Fallback when bit 8 is clear or no structured route worked: one non-empty
            // almost-anything run from currentMark, returned bare without the 1041 wrapper.
            // Without bit 8, AND, OR and IS are plain identifiers, so 'a = 1 and b = 2' becomes a
            // single run.
            if (!parsed) {
                scanner.scanPosition=currentMark;
                if (parseAlmostAnything(true, false,null))
                    parsed=true;
                else
                    scanner.scanPosition=currentMark;
            }
            else
                nodeSubParse=nodePredicate;
            return parsed;
        }

        private bool parseRestOfPredicate() {
            // RSOP: TRUTH? ( ( and | or ) PREDICATE )?
            
            bool parsed=false;

            // Both parts are optional, but AND or OR must be followed by a predicate; false is
            // returned both when nothing optional follows and when AND or OR lacks a predicate,
            // and parsePredicate ignores the result either way.
            BaseSQLTreeNode node=new BaseSQLTreeNode(1016);
            if (parseTruthPart()) {
                node.setNextChild(nodeSubParse);
                parsed=true;
            }
            if (matchAndTerminal() || matchOrTerminal()) {
                node.setNextChild(nodeSubParse);
            
                if (parsePredicate()) {
                    node.setNextChild(nodeSubParse);
                    parsed=true;
                }
                else
                    parsed=false;
            }
            if (parsed)
                nodeSubParse=node;
            else
                nodeSubParse=null;
            return parsed;
        }

        private bool parseTruthPart() {
            // TRUTH: is NOT? ( true | false | unknown )

            bool parsed=false;
            int currentMark=scanner.scanPosition;

            BaseSQLTreeNode node=new BaseSQLTreeNode(1016);
            // IS must be followed by an optional NOT and one of TRUE, FALSE or UNKNOWN; 'is null'
            // fails here and rewinds to before IS.
            if (matchIsTerminal()) {
                node.setNextChild(nodeSubParse);
                if (matchNotTerminal())
                    node.setNextChild(nodeSubParse);
                if (matchTrueTerminal()) {
                    node.setNextChild(nodeSubParse);
                    parsed=true;
                }
                else if (matchFalseTerminal()) {
                    node.setNextChild(nodeSubParse);
                    parsed=true;
                }
                else if (matchUnknownTerminal()) {
                    node.setNextChild(nodeSubParse);
                    parsed=true;
                }
            }
            if (parsed)
                nodeSubParse=node;
            else {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
            return parsed;
        }

        private bool parsePredicateType() {
            // PREDICATE-TYPE: COMPARISON-PRED | BETWEEN-PRED | IN-PRED | LIKE-PRED

            bool parsed=false;

            nodeSubParse=null;

            int currentMark=scanner.scanPosition;

            // The four forms are tried in this order from the same mark. For 'a between 1 and 2'
            // the comparison's left run becomes a, between, 1 and stops at AND (bit 8 is set on
            // this path), finds no comparison operator and fails, after which BETWEEN succeeds; IN
            // and LIKE fail the first three forms the same way.
            BaseSQLTreeNode node=new BaseSQLTreeNode(1042);
            if (parseComparisonPredicate()) {
                node.setNextChild(nodeSubParse);
                parsed=true;
            }
            else {
                scanner.scanPosition=currentMark;
                if (parseBetweenPredicate()) {
                    node.setNextChild(nodeSubParse);
                    parsed=true;
                }
                else {
                    scanner.scanPosition=currentMark;
                    if (parseInPredicate()) {
                        node.setNextChild(nodeSubParse);
                        parsed=true;
                    }
                    else {
                        scanner.scanPosition=currentMark;
                        if (parseLikePredicate()) {
                            node.setNextChild(nodeSubParse);
                            parsed=true;
                        }
                    }
                }
            }
        
            if (!parsed)
                scanner.scanPosition=currentMark;
            else
                nodeSubParse=node;
            return parsed;
        }

        private bool parseComparisonPredicate() {
            // COMPARISON-PRED: VALUE-EXPRESSION COMPARE-OP VALUE-EXPRESSION

            bool parsed=false;
            int currentMark=scanner.scanPosition;

            // The left side stops before a type-3 or type-7 token, the two types
            // matchCompareOpTerminal accepts; the right side stops before type 13, the type
            // matchRightParenTerminal takes, so a comparison inside parentheses leaves the ')' to
            // its caller.
            object[] lookAheadTerminatingToken0= { 3, 7 };
            object[] lookAheadTerminatingToken1= { 13 };

            if (parseValueExpression(lookAheadTerminatingToken0)) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1043);
                node.setNextChild(nodeSubParse);
                if (matchCompareOpTerminal()) {
                    node.setNextChild(nodeSubParse);
                    if (parseValueExpression(lookAheadTerminatingToken1)) {
                        node.setNextChild(nodeSubParse);
                        parsed=true;
                    }
                }
                nodeSubParse=node;
            }
            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseBetweenPredicate() {
            // BETWEEN-PRED: VALUE-EXPRESSION NOT? between VALUE-EXPRESSION and VALUE-EXPRESSION

            bool parsed=false;
            int currentMark=scanner.scanPosition;
            // Keyword look-aheads are compared case-insensitively and are checked before any
            // identifier is tried, so the low bound ends at AND even though AND is also a valid
            // identifier when bit 8 is clear; the high bound ends at ')' or wherever the run stops
            // by itself.
            object[]lookAheadTerminatingToken0= { "not", "between", };
            object[]lookAheadTerminatingToken1= { "and" };
            object[]lookAheadTerminatingToken2= { 13 };
                
            if (parseValueExpression(lookAheadTerminatingToken0)) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1044);
                node.setNextChild(nodeSubParse);
                // This NOT is the one between the tested value and BETWEEN, as in 'a not between 1
                // and 2'; the left run stops before it through its look-ahead list.
                if (matchNotTerminal())
                    node.setNextChild(nodeSubParse);
                if (matchBetweenTerminal()) {
                    node.setNextChild(nodeSubParse);
                    if (parseValueExpression(lookAheadTerminatingToken1)) {
                        node.setNextChild(nodeSubParse);
                        if (matchAndTerminal()) {
                            node.setNextChild(nodeSubParse);
                            if (parseValueExpression(lookAheadTerminatingToken2)) {
                                node.setNextChild(nodeSubParse);
                                nodeSubParse=node;
                                parsed=true;
                            }
                        }
                    }
                }
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseInPredicate() {
            // IN-PRED: VALUE-EXPRESSION NOT? in (SUBQUERY | ( VALUE-EXPRESSION , ... VALUE-EXPRESSION ) )

            bool parsed=false;
            BaseSQLTreeNode topNode=null;
            int currentMark=scanner.scanPosition;

            // The tested value stops at IN or at the NOT of 'not in'.
            object[] lookAheadTerminatingToken0 = { "in", "not" };

            if (parseValueExpression(lookAheadTerminatingToken0)) {
                topNode=new BaseSQLTreeNode(1045);
                topNode.setNextChild(nodeSubParse);
                if (matchNotTerminal())
                    topNode.setNextChild(nodeSubParse);
                if (matchInTerminal()) {
                    topNode.setNextChild(nodeSubParse);
                    if (parseSubQuery())
                        topNode.setNextChild(nodeSubParse);
                    else if (matchLeftParenTerminal()) {
                        // Value list: each item is a value expression stopping at ',' or ')',
                        // types 1 and 13; a ',' continues the loop, a ')' ends it, anything else
                        // fails the predicate. Example: 'c in (1, 2)' gives a 1007 node with '(',
                        // a value node for 1, ',', a value node for 2 and ')'. An empty item as in
                        // '(1,,2)' passes, since a look-ahead hit at the start of a run counts as
                        // success.
                        BaseSQLTreeNode nodeValueList=new BaseSQLTreeNode(1007);
                        topNode.setNextChild(nodeValueList);
                        nodeValueList.setNextChild(nodeSubParse);
                        object[] lookAheadTerminatingToken 
                                      ={ 1, 13 };
                        parsed=true;
                        bool scanning=true;
                        do {
                            if (parseValueExpression(lookAheadTerminatingToken)) {
                                nodeValueList.setNextChild(nodeSubParse);
                                if (matchCommaTerminal())
                                    nodeValueList.setNextChild(nodeSubParse);
                                else if (matchRightParenTerminal()) {
                                    nodeValueList.setNextChild(nodeSubParse);
                                    scanning=false;
                                }
                                else
                                    parsed=false;
                            }
                            else
                                parsed=false;
                        } while (parsed && scanning!=false);
                    }
                }
            }
            if (parsed)
                nodeSubParse=topNode;
            else
                scanner.scanPosition=currentMark;
            return parsed;
        }

        private bool parseLikePredicate() {
            // LIKE-PRED: VALUE-EXPRESSION NOT? like VALUE-EXPRESSION [ escape any-token ]

            bool parsed=false;
            BaseSQLTreeNode topNode=null;
            int currentMark=scanner.scanPosition;
            // The pattern stops at ESCAPE or ')'.
            object[] lookAheadTerminatingToken0={ "like", "not" };
            object[] lookAheadTerminatingToken1={ "escape", 13 };

            if (parseValueExpression(lookAheadTerminatingToken0)) {
                topNode=new BaseSQLTreeNode(1046);
                topNode.setNextChild(nodeSubParse);
                if (matchNotTerminal())
                    topNode.setNextChild(nodeSubParse);
                if (matchLikeTerminal()) {
                    topNode.setNextChild(nodeSubParse);
                    if (parseValueExpression(lookAheadTerminatingToken1)) {
                        topNode.setNextChild(nodeSubParse);
                        // After ESCAPE exactly one token of any type is taken as the escape
                        // character, as in "a like 'x!%' escape '!'".
                        if (matchEscapeTerminal()) {
                            topNode.setNextChild(nodeSubParse);
                            matchAnyToken();		// any 1 token
                            topNode.setNextChild(nodeSubParse);
                        }
                        parsed=true;
                    }
                }
            }
            if (parsed)
                nodeSubParse=topNode;
            else
                scanner.scanPosition=currentMark;
            return parsed;
        }

        private bool parseValueExpression(object[] lookAheadTerminatingTokens) {
            // VALUE-EXPRESSION: ALMOST-ANYTHING up to one of the look-ahead tokens
            // Note that OR and AND are included in the almost-anything

            bool parsed=false;

            BaseSQLTreeNode node=null;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            // Wraps an almost-anything run in a 1047 node. The run must be non-empty, with one
            // exception: a look-ahead token right at the start ends it with success and nothing
            // collected. Keywords are not ignored, so an excluded word also ends the run.
            node=new BaseSQLTreeNode(1047);

            if (parseAlmostAnything(true,false, lookAheadTerminatingTokens)) {
                node.setNextChild(nodeSubParse);
                parsed=true;
            }

            if (!parsed)
                scanner.scanPosition=currentMark;
            else
                nodeSubParse=node;
            return parsed;
        }

        private bool parseGroupByClause() {
            // GROUP-BY-CLAUSE: group by ALMOST-ANYTHING | nothing at all

            bool parsed=false;
            nodeSubParse=null;
            // GROUP must be followed by BY; the grouping list is required and ends at HAVING,
            // ORDER, UNION, FOR or another excluded word.
            if (matchGroupBy()) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1010);
                node.setNextChild(nodeSubParse);
                if (parseAlmostAnything(true,false,null)) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                    parsed=true;
                }
            }
            else		// Make group by optional with nothing at all
                parsed=true;

            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        private bool parseHavingClause() {
            // HAVING-CLAUSE: having PREDICATE | nothing at all

            bool parsed=false;
            nodeSubParse=null;
            if (matchHavingTerminal()) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1013);
                node.setNextChild(nodeSubParse);
                // HAVING reuses parsePredicate, so its structure depends on bit 8 just as WHERE's
                // does; an absent HAVING is success with null.
                if (parsePredicate()) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                    parsed=true;
                }
            }
            else		// Make having optional with nothing at all
                parsed=true;

            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        private bool parseForClause() {
            // FOR-CLAUSE: for update of LIST
            //             for update
            //             for read only
            //             nothing at all 

            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            if (matchForTerminal()) {            // FOR CLAUSE : FOR UPDATE OF ADA103, ADA102
                BaseSQLTreeNode node=new BaseSQLTreeNode(1040);
                node.setNextChild(nodeSubParse);
                // FOR UPDATE OF needs a non-empty column list; FOR UPDATE alone also counts, and
                // both forms call hasForUpdate. FOR followed by anything else, such as READ
                // without ONLY, fails and rewinds.
                if (matchUpdateTerminal()) {
                    node.setNextChild(nodeSubParse);
                    if (matchOfTerminal()) {
                        node.setNextChild(nodeSubParse);
                        if (parseList()) {
                            node.setNextChild(nodeSubParse);
                            nodeSubParse=node;
                            // sqlProcessor is used here without a null check, so setUp must
                            // already have been called.
                            sqlProcessor.hasForUpdate(true);
                            parsed=true;
                        }
                    }
                    else {			   // FOR CLAUSE : FOR UPDATE
                        nodeSubParse=node;
                        sqlProcessor.hasForUpdate(true);
                        parsed=true;
                    }
                }
                else if (matchReadTerminal()) {    // FOR CLAUSE : FOR READ ONLY
                    node.setNextChild(nodeSubParse);
                    if (matchOnlyTerminal()) {
                        node.setNextChild(nodeSubParse);
                        nodeSubParse=node;
                        sqlProcessor.hasForReadOnly(true);
                        parsed=true;
                    }
                }
            }
            else				//   FOR CLAUSE : <nothing at all>
                parsed=true;

            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
            return parsed;
        }

        private bool parseSetOperation() {
            // SET-OP: SET-OPERATOR all? CORRESPONDING? ( QUERY | ALMOST-ANYTHING ) | nothing at all

            bool parsed=false;
            
            nodeSubParse=null;

            // Shape: UNION, INTERSECT or EXCEPT, optional ALL, optional CORRESPONDING with an
            // optional BY list, then the right operand. Example: 'select a from t union all select
            // a from u' gives a 1011 node with UNION, a node holding ALL, null for the missing
            // CORRESPONDING, and a 1016 node holding the second query.
            if (parseSetOperator()) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1011);
                node.setNextChild(nodeSubParse);
                if (parseAllPart()) {
                    node.setNextChild(nodeSubParse);
                    if (parseCorrespondingClause()) {
                        node.setNextChild(nodeSubParse);
                        if (parseSetOperationLastPart()) {
                            node.setNextChild(nodeSubParse);
                            nodeSubParse=node;
                            parsed=true;
                        }
                    }
                }
            }
            else		// Make the set op entirely optional
                parsed=true;

            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        private bool parseCorrespondingClause() {
            // CORRESPONDING: corresponding [ by PARENTHESIZED-EXPRESSION ] | nothing at all

            bool parsed=false;
            nodeSubParse=null;

            // CORRESPONDING succeeds with or without BY; it fails only when BY is present without
            // a parenthesized list after it.
            if (matchCorrespondingTerminal()) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1016);
                node.setNextChild(nodeSubParse);
                if (parseByPart()) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                    parsed=true;
                }
            }
            else // Make the corresponding by entirely optional
                parsed=true;

            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        private bool parseByPart() {
            // by PARENTHESIZED-EXPRESSION | nothing at all

            bool parsed=false;
            nodeSubParse=null;

            if (matchByTerminal()) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1016);
                node.setNextChild(nodeSubParse);
                if (parseParenthesizedExpression()) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                    parsed=true;
                }
            }
            else {
                nodeSubParse=null;
                parsed=true;
            }

            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        private bool parseSetOperationLastPart() {
            // Set operation part: QUERY | ALMOST-ANYTHING
            // Note: recursion is allowed through parseQueryExpression()!

            bool parsed=false;
            nodeSubParse=null;

            // Trying parseQueryExpression first lets a chain A UNION B UNION C nest to the right,
            // since B's own set-operation rule takes UNION C. When queries are gated off by
            // processLevel, or the operand is not a SELECT, the operand is one required
            // almost-anything run.
            if (parseQueryExpression()) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1016);
                node.setNextChild(nodeSubParse);
                nodeSubParse=node;
                parsed=true;
            }
            else if (parseAlmostAnything(true,false,null)) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1016);
                node.setNextChild(nodeSubParse);
                nodeSubParse=node;
                parsed=true;
            }

            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        private bool parseOrderByClause() {
            // ORDER-BY-CLAUSE: order by ALMOST-ANYTHING | nothing at all

            bool parsed=false;
            nodeSubParse=null;

            // ORDER must be followed by BY, and the sort list is required; the list ends at FOR,
            // which is excluded, so parseForClause still sees it.
            if (matchOrderByTerminal()) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1012);
                node.setNextChild(nodeSubParse);
                if (parseAlmostAnything(true, false, null)) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                    parsed=true;
                }
            }
            else		// Make order by optional with nothing at all
                parsed=true;

            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        private bool parseAllPart() {
            // all | nothing at all

            nodeSubParse=null;

            if (matchAllTerminal()) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1016);
                node.setNextChild(nodeSubParse);
                nodeSubParse=node;
            }
            return true;
        }

        private bool parseColumnList() {
            // COLUMN-LIST: PARENTHESIZED-EXPRESSION | nothing at all

            nodeSubParse=null;

            // The column list is any parenthesized run read with keywords ignored, so its contents
            // are not checked to be names; with no '(' the method still succeeds with null.
            if (parseParenthesizedExpression()) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1016);
                node.setNextChild(nodeSubParse);
                nodeSubParse=node;
            }
            return true;
        }

        private bool parseSetOperator() {
            // SET-OPERATOR: union | intersect | except

            bool parsed=false;
            nodeSubParse=null;

            if (matchUnionTerminal())
                parsed=true;
            else if (matchIntersectTerminal())
                parsed=true;
            else if (matchExceptTerminal())
                parsed=true;
            else
                nodeSubParse=null;

            if (!parsed)
                nodeSubParse=null;
            return parsed;
        }

        /// <summary>
        /// Collects items into a sibling chain headed by the first item and returns that head in
        /// nodeSubParse. mustBeNonNull decides whether zero items is a failure; ignoreKeyWords lets
        /// excluded words such as FROM count as identifiers; untilTokens lists token types (int) or
        /// keywords (string) that end the run without being consumed.
        /// </summary>
        private bool parseAlmostAnything(bool mustBeNonNull, bool ignoreKeyWords, object[] untilTokens) {
            // ALMOST-ANYTHING: ( ( IDENTIFIER | . | : | unknown-token | STRING-LITERAL |
            //                      ESCAPE | PARAMETER | , | compare_op | = | SUBQUERY | ( ALMOST-ANYTHING ) ) !UNTIL-TOKENS )* |
            //                  nothing at all(if mustBeNonNull==false)
            // (Almost-Anything is recursive)

            bool parsed=false;
            bool matching=true;
            bool stopping=false;
            BaseSQLTreeNode node=null;
            while (matching) {
                nodeSubParse=null;
                // The look-ahead runs before each item, so a stop token at the very start ends the
                // run with success and a null head, even when mustBeNonNull is true. Int entries
                // are tested with matchTerminal in look-ahead mode, string entries as
                // case-insensitive keywords; the loop does not break on a hit, which only repeats
                // the same flag settings.
                if (untilTokens!=null) {
                    for (int i=0; i<untilTokens.Length; i++) {
                        if (untilTokens[i].GetType()==typeof(int)) {
                            if (matchTerminal((int) untilTokens[i], 1016, true)) {
                                stopping=true;
                                matching=false;
                                parsed=true;
                            }
                        }
                        else {
                            if (matchKeywordTerminal((string) untilTokens[i], true)) {
                                stopping=true;
                                matching=false;
                                parsed=true;
                            }
                        }
                    }
                }
                if (!stopping) {
                    // Alternatives are tried in this order, each rewinding on failure.
                    // parseSubQuery comes before parseParenthesizedExpression so '(select ...)'
                    // becomes a query subtree. A token none of them takes, such as ';', ')', '}'
                    // or an excluded keyword, ends the run. Example: 'a, b from t' with
                    // ignoreKeyWords false yields a, ',', b and stops at FROM.
                    if ( matchIdentifierOrUnknownKeyword(ignoreKeyWords) ||
                         matchDotTerminal() || matchColonTerminal() ||
                         matchUnknownTokenTerminal() ||
                         matchStringLiteralTerminal() ||
                         parseEscape() || matchParameterTerminal() ||
                         matchCommaTerminal() || matchCompareOpTerminal() ||
                         matchEqualOperatorTerminal() ||
                         parseSubQuery() ||
                         parseParenthesizedExpression()) {

                        if (node==null)
                            node=nodeSubParse;
                        else
                            node.addNextSibling(nodeSubParse);
                        parsed=true;
                    }
                    else {		// parse stopped at a token not handled here
                        // With mustBeNonNull false, stopping is success whether or not items were
                        // found; with it true, success depends on an earlier item having set
                        // parsed.
                        if (!mustBeNonNull) {
                             // If mustBeNonNull==false, this action is legal.
                            nodeSubParse=null;
                            parsed=true;
                        }
                        matching=false;
                    }
                }
            }

            // The head handed back is the first item; each later item was added to it with
            // addNextSibling.
            if (!parsed)
                nodeSubParse=null;
            else
                nodeSubParse=node;
            return parsed;
        }

        private bool parseParenthesizedExpression() {
            // PARENTHESIZED-EXPRESSION: ( ALMOST-ANYTHING )

            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            if (matchLeftParenTerminal()) {
                BaseSQLTreeNode nodeParenthesizedExpression=new BaseSQLTreeNode(1007);
                nodeParenthesizedExpression.setNextChild(nodeSubParse);
                // firstNode is the '(' token node; the inner run is attached under it, after any
                // trailing whitespace already there, while the ')' node is attached to the 1007
                // node. Inside, keywords are ignored and an empty run is allowed, so '()' and '(a,
                // b)' both parse; an unclosed '(' fails and rewinds.
                BaseSQLTreeNode firstNode=nodeSubParse;
                if (parseAlmostAnything(false, true, null)) {
                    firstNode.setNextChild(nodeSubParse);
                    if (matchRightParenTerminal()) {
                        nodeParenthesizedExpression.setNextChild(nodeSubParse);
                        nodeSubParse=nodeParenthesizedExpression;
                        parsed=true;
                    }
                }
            }

            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
            return parsed;
        }

        private bool parseSubQuery() {
            // SUBQUERY: ( QUERY )
        
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            if (matchLeftParenTerminal()) {
                BaseSQLTreeNode nodeParenthesizedExpression=new BaseSQLTreeNode(1007);
                nodeParenthesizedExpression.setNextChild(nodeSubParse);
                // Same layout as parseParenthesizedExpression with a query under the '(' node. It
                // fails and rewinds to before '(' whenever parseQueryExpression is gated off or
                // the contents are not a complete query followed by ')'.
                BaseSQLTreeNode firstNode=nodeSubParse;
                if (parseQueryExpression()) {
                    firstNode.setNextChild(nodeSubParse);
                    if (matchRightParenTerminal()) {
                        nodeParenthesizedExpression.setNextChild(nodeSubParse);
                        nodeSubParse=nodeParenthesizedExpression;
                        parsed=true;
                    }
                }
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseEscape() {
            // ESCAPE: CALL-ESCAPE | FUNC-ESCAPE | OJ-ESCAPE | TIME-ESCAPE | DATE-ESCAPE |
            //         TIMESTAMP-ESCAPE | ESCAPE-ESCAPE | EXT-ESCAPE

            bool parsed=false;
            nodeSubParse=null;

            if ((processLevel & 2)==0)
                return false;

            // The '{' is first checked at level 0 only as a peek, and the scan is put back at
            // once; each alternative below then matches the brace itself at its own level.
            int currentMark=scanner.scanPosition;
            if (matchLeftBraceTerminal(0))
                scanner.scanPosition=currentMark;
            else {
                scanner.scanPosition=currentMark;
                return false;
            }

            // Each alternative needs its own keyword (or '?' for the call form) right after '{',
            // and these differ, so only one can get past that token. A '{' followed by anything
            // else fails the method and rewinds, leaving the brace to the caller.
            if (parseCallEscape() ||
                parseFunctionEscape() ||
                parseOuterJoinEscape() ||
                parseTimeEscape() ||
                parseDateEscape() ||
                parseTimestampEscape() ||
                parseEscapeEscape() ||
                parseExtensionEscape()) {

                parsed=true;
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseExtensionEscape() {
            // EXT-ESCAPE: '{' ext EXTENSION-NAME unknown-token '}'

            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            // Only level 1 changes anything here, by blanking the braces. The name must pass
            // CommonExtensionEscape.validateExtensionName and the body must be a single token of
            // the type matchUnknownTokenTerminal takes; there is no flat fallback, so any other
            // body fails the escape.
            int tr=getEscapeTranslationNeeded(8214);
            if (matchLeftBraceTerminal(tr)) {
                BaseSQLTreeNode nodeExtensionEscape=new BaseSQLTreeNode(8214);
                nodeExtensionEscape.setNextChild(nodeSubParse);
                if (matchExtTerminal()) {
                    nodeExtensionEscape.setNextChild(nodeSubParse);
                    if (matchExtensionNameTerminal()) {
                        nodeExtensionEscape.setNextChild(nodeSubParse);
                        if (matchUnknownTokenTerminal()) {
                            nodeExtensionEscape.setNextChild(nodeSubParse);
                            if (matchRightBraceTerminal(tr)) {
                                nodeExtensionEscape.setNextChild(nodeSubParse);
                                nodeSubParse=nodeExtensionEscape;
                                parsed=true;
                            }
                        }
                    }
                }
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool matchExtensionNameTerminal() {
            // EXTENSION-NAME: IDENTIFIER

            bool parsed=false;
            nodeSubParse=null;
            
            int currentMark=scanner.scanPosition;
            BaseSQLToken token=scanner.getNextToken();
            // The name is a type-9 token the validator accepts; it becomes a 1016 node with its
            // trailing whitespace under it.
            if (token.Type==9 &&
                MiviTra.Common.CommonExtensionEscape.validateExtensionName(token.Value)) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1016, token.Value);
                matchWhiteSpaceOrComment();
                if (nodeSubParse==null)
                    nodeSubParse=node;
                else {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                }
                parsed=true;
            }
            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
            return parsed;
        }

        private bool parseTimeEscape() {
            // TIME-ESCAPE: '{' t STRING-LITERAL '}'

            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            // 8193 is both the node type and the key whose level is asked for; the date (8194),
            // timestamp (8196) and escape (8212) rules below follow the same pattern with a
            // different keyword. For {t 'x'} at level 1 the parse is flat: the '{', 't' and '}'
            // nodes take the value " " and the literal stays as raw text.
            int tr=getEscapeTranslationNeeded(8193);
            if (matchLeftBraceTerminal(tr)) {
                BaseSQLTreeNode nodeTimeEscape=new BaseSQLTreeNode(8193);
                nodeTimeEscape.setNextChild(nodeSubParse);
                if (matchTTerminal(tr)) {
                    nodeTimeEscape.setNextChild(nodeSubParse);
                    if (parseRemainingStringLiteralEscape(nodeTimeEscape, tr)) {
                        nodeSubParse=nodeTimeEscape;
                        parsed=true;
                    }
                }
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseDateEscape() {
            // DATE-ESCAPE: '{' d STRING-LITERAL '}'

            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            int tr=getEscapeTranslationNeeded(8194);
            if (matchLeftBraceTerminal(tr)) {
                BaseSQLTreeNode nodeDateEscape=new BaseSQLTreeNode(8194);
                nodeDateEscape.setNextChild(nodeSubParse);
                if (matchDTerminal(tr)) {
                    nodeDateEscape.setNextChild(nodeSubParse);
                    if (parseRemainingStringLiteralEscape(nodeDateEscape, tr)) {
                        nodeSubParse=nodeDateEscape;
                        parsed=true;
                    }
                }
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseTimestampEscape() {
            // TIMESTAMP-ESCAPE: '{' ts STRING-LITERAL '}'

            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            int tr=getEscapeTranslationNeeded(8196);
            if (matchLeftBraceTerminal(tr)) {
                BaseSQLTreeNode nodeTimestampEscape=new BaseSQLTreeNode(8196);
                nodeTimestampEscape.setNextChild(nodeSubParse);
                if (matchTsTerminal(tr)) {
                    nodeTimestampEscape.setNextChild(nodeSubParse);
                    if (parseRemainingStringLiteralEscape(nodeTimestampEscape, tr)) {
                        nodeSubParse=nodeTimestampEscape;
                        parsed=true;
                    }
                }
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseEscapeEscape() {
            // ESCAPE-ESCAPE: '{' escape STRING-LITERAL '}'
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            int tr=getEscapeTranslationNeeded(8212);
            if (matchLeftBraceTerminal(tr)) {
                BaseSQLTreeNode nodeEscapeEscape=new BaseSQLTreeNode(8212);
                nodeEscapeEscape.setNextChild(nodeSubParse);
                if (matchEscapeTerminal()) {
                    nodeEscapeEscape.setNextChild(nodeSubParse);
                    if (parseRemainingStringLiteralEscape(nodeEscapeEscape,tr)) {
                        nodeSubParse=nodeEscapeEscape;
                        parsed=true;
                    }
                }
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseRemainingStringLiteralEscape(BaseSQLTreeNode nodeEscape, int translationNeeded) {
            // Remaining string literal part of timestamp, date, time and escape escapes:
            // STRING-LITERAL '}'

            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            // Level 2 requires exactly one string literal and then '}'. Any other level reads flat
            // through parseRestOfEscape up to the closing '}' or the end of input, and retypes the
            // escape node to the generic 1016, dropping its escape code.
            if (translationNeeded==2) {
                if (matchStringLiteralTerminal()) {
                    nodeEscape.setNextChild(nodeSubParse);
                    if (matchRightBraceTerminal(translationNeeded)) {
                        nodeEscape.setNextChild(nodeSubParse);
                        parsed=true;
                    }
                }
            }
            else {
                parseRestOfEscape(translationNeeded);
                nodeEscape.setNextChild(nodeSubParse);
                nodeEscape.Type=1016;
                parsed=true;
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseFunctionEscape() {
            // FUNC-ESCAPE: '{' fn FUNCTION-NAME ESCAPE-PARAMETER-LIST '}'

            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            int tr=getEscapeTranslationNeeded(8200);
            if (matchLeftBraceTerminal(tr)) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(8200);
                node.setNextChild(nodeSubParse);
                if (matchFnTerminal(tr)) {
                    node.setNextChild(nodeSubParse);

                    if (tr==2) {	// parse well
                        // At level 2 the function name's node type comes from
                        // CommonFunctionEscape.validateScalarFunctionName; an optional parameter
                        // list and the closing '}' must follow.
                        if (matchScalarFunctionNameTerminal()) {
                            node.setNextChild(nodeSubParse);
                            if (parseEscapeParameterList()) {
                                node.setNextChild(nodeSubParse);
                                if (matchRightBraceTerminal(tr)) {
                                    node.setNextChild(nodeSubParse);
                                    nodeSubParse=node;
                                    parsed=true;
                                }
                            }
                        }
                    }
                    else {
                        // Just a flat parse if no translation is needed, so nested escapes
                        // and arbitrary text inside the escape are handled gracefully.
                        parseRestOfEscape(tr);
                        node.setNextChild(nodeSubParse);
                        nodeSubParse=node;
                        // As in the other flat paths, the escape code on the node is replaced by
                        // the generic 1016.
                        node.Type=1016;
                        parsed=true;
                    }
                }
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseCallEscape() {
            // CALL-ESCAPE: '{' '?' = call QUALIFIED-NAME PARAMETER-LIST '}' | '{' call QUALIFIED-NAME PARAMETER-LIST '}'

            bool parsed=false;
            nodeSubParse=null;
            BaseSQLTreeNode nodeCallEscape;
            int tr;

            int currentMark=scanner.scanPosition;
            // First form '{? = call ...}' under 8210; it needs a parameter token, so it can match
            // only when bit 1 is set.
            tr=getEscapeTranslationNeeded(8210);
            if (matchLeftBraceTerminal(tr)) {
                nodeCallEscape=new BaseSQLTreeNode(8210);
                nodeCallEscape.setNextChild(nodeSubParse);
                if (matchParameterTerminal()) {
                    nodeCallEscape.setNextChild(nodeSubParse);
                    if (matchEqualOperatorTerminal()) {
                        nodeCallEscape.setNextChild(nodeSubParse);
                        if (matchCallTerminal()) {
                            nodeCallEscape.setNextChild(nodeSubParse);
                            if (parseRemainingCallEscape(nodeCallEscape, tr)) {
                                nodeSubParse=nodeCallEscape;
                                parsed=true;
                            }
                        }
                    }
                }
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
                // The plain '{call ...}' form is tried from the same mark under 8209, with its own
                // translation level.
                tr=getEscapeTranslationNeeded(8209);
                if (matchLeftBraceTerminal(tr)) {
                    nodeCallEscape=new BaseSQLTreeNode(8209);
                    nodeCallEscape.setNextChild(nodeSubParse);
                    if (matchCallTerminal()) {
                        nodeCallEscape.setNextChild(nodeSubParse);
                        if (parseRemainingCallEscape(nodeCallEscape, tr)) {
                            nodeSubParse=nodeCallEscape;
                            parsed=true;
                        }
                    }
                }
            }
            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseRemainingCallEscape(BaseSQLTreeNode nodeEscape, int translationNeeded) {
            // Remaining call escape part: <name> <paramlist> }

            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            // Level 2: a qualified name (so a numbered name such as p;1 works), an optional
            // parameter list, then '}'. Example with bit 1: {call p(?, x)} yields p, a 1007 list
            // holding two 1024 parameter nodes with ',' between them, and '}'. Other levels read
            // flat and retype the node to 1016.
            if (translationNeeded==2) {	// parse it
                if (parseQualifiedName()) {
                    nodeEscape.setNextChild(nodeSubParse);
                    if (parseEscapeParameterList()) {
                        nodeEscape.setNextChild(nodeSubParse);
                        if (matchRightBraceTerminal(translationNeeded)) {
                            nodeEscape.setNextChild(nodeSubParse);
                            parsed=true;
                        }
                    }
                }
            }
            else {	// flat parse
                parseRestOfEscape(translationNeeded);
                nodeEscape.setNextChild(nodeSubParse);
                nodeEscape.Type=1016;
                parsed=true;
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseOuterJoinEscape() {
            // OJ-ESCAPE: '{' oj OUTER-JOIN '}'
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            int tr=getEscapeTranslationNeeded(8208);
            if (matchLeftBraceTerminal(tr)) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(8208);
                node.setNextChild(nodeSubParse);

                if (matchOjTerminal(tr)) {
                    node.setNextChild(nodeSubParse);
                    if (tr==2) {	// parse well
                        // Structured only at level 2, which bit 16 forces; the join's tables then
                        // reach tableInfo through parseTableReference.
                        if (parseOuterJoin()) {
                            node.setNextChild(nodeSubParse);
                            if (matchRightBraceTerminal(tr)) {
                                node.setNextChild(nodeSubParse);
                                nodeSubParse=node;
                                parsed=true;
                            }
                        }
                    }
                    else {
                        // Flat parse
                        parseRestOfEscape(tr);
                        node.setNextChild(nodeSubParse);
                        nodeSubParse=node;
                        node.Type=1016;
                        parsed=true;
                    }
                }
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseOuterJoin() {
            // OUTER-JOIN: TABLE-REFERENCE JOIN-TYPE OUTER-JOIN-OR-TABLE-REFERENCE on SEARCH-CONDITION
            nodeSubParse=null;

            bool parsed=false;
            int currentMark=scanner.scanPosition;
            // Trace for {oj emp e left outer join dept d on e.k = d.k} with bit 16: emp with alias
            // e is taken, stopping before LEFT because LEFT is excluded; parseJoinType sets node's
            // type to 1035; the right side first tries a nested outer join, which fails at ON and
            // removes the dept entry it added, then takes dept d as a plain reference; the search
            // condition e.k = d.k ends at '}'. tableInfo gains two entries.
            int numTableInfo=0;
            if (tableInfo!=null)
                numTableInfo=tableInfo.Count;
            if (parseTableReference()) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1016);
                node.setNextChild(nodeSubParse);
                if (parseJoinType(node)) {
                    node.setNextChild(nodeSubParse);
                    if (parseOuterJoinOrTableReference()) {
                        node.setNextChild(nodeSubParse);
                        if (matchOnTerminal()) {
                            node.setNextChild(nodeSubParse);
                            if (parseSearchCondition()) {
                                node.setNextChild(nodeSubParse);
                                nodeSubParse=node;
                                parsed=true;
                            }
                        }
                    }
                }
            }

            // Every tableInfo entry added since this method began is cut off, including those from
            // nested attempts, and the scan is rewound, so the caller can retry from the same
            // point with the list as it was.
            if (!parsed) {
                if (tableInfo!=null)
                    tableInfo.RemoveRange(numTableInfo, tableInfo.Count-numTableInfo);	// remove extended parse further down in the tree
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseOuterJoinOrTableReference() {
            nodeSubParse=null;

            int numTableInfo=0;
            if (tableInfo!=null)
                numTableInfo=tableInfo.Count;
            // A nested outer join is tried first so the right side can itself be 'b left outer
            // join c on ...'; otherwise a single table reference is taken.
            if (parseOuterJoin())
                return true;
            else {	// try table ref if outer-join fails
                if (tableInfo!=null)
                    tableInfo.RemoveRange(numTableInfo, tableInfo.Count-numTableInfo);	// remove extended parse further down in the tree
                if (parseTableReference())
                    return true;
                else
                    return false;
            }
        }

        private bool parseJoinType(BaseSQLTreeNode nodeOuterJoin) {
            // JOIN-TYPE: left outer join | right outer join | full outer join

            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            BaseSQLTreeNode node=new BaseSQLTreeNode(1016);
            // LEFT, RIGHT or FULL sets the caller's node type to 1035, 1036 or 1037 before OUTER
            // JOIN is checked; if OUTER JOIN does not follow, this method fails and parseOuterJoin
            // then drops that node.
            if (matchLeftTerminal()) {
                nodeOuterJoin.Type=1035;
                node.setNextChild(nodeSubParse);
                parsed=true;
            }
            else if (matchRightTerminal()) {
                nodeOuterJoin.Type=1036;
                node.setNextChild(nodeSubParse);
                parsed=true;
            }
            else if (matchFullTerminal()) {
                nodeOuterJoin.Type=1037;
                node.setNextChild(nodeSubParse);
                parsed=true;
            }

            if (parsed) {
                parsed=false;
                // OUTER is required, so INNER JOIN or a bare JOIN fails the outer-join rule.
                if (matchKeywordTerminal("outer", false)) {
                    node.setNextChild(nodeSubParse);
                    if (matchKeywordTerminal("join", false)) {
                        node.setNextChild(nodeSubParse);
                        nodeSubParse=node;
                        parsed=true;
                    }
                }
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool parseTableReference() {
            // TABLE-REFERENCE: QUALIFIED-NAME CORRELATION-NAME ( , TABLE-REFERENCE )?
            // tableInfo entry: { qualified-name node, correlation-name node }

            bool parsed=false;

            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            if (parseQualifiedName()) {
                BaseSQLTreeNode nodeQName=new BaseSQLTreeNode(1023);
                nodeQName.setNextChild(nodeSubParse);

                // The tableInfo entry is added as soon as the name parses, before the alias is
                // looked at; slot 1 gets the alias node, or null when the next token is not an
                // accepted identifier, such as WHERE or LEFT.
                object[] tableInfoDef=null;
                if (tableInfo!=null) {
                    tableInfoDef= new object[2];
                    tableInfoDef[0]=nodeSubParse;
                    tableInfo.Add(tableInfoDef);
                }
                if (parseCorrelationName()) {
                    nodeQName.setNextChild(nodeSubParse);
                    parsed=true;
                    if (tableInfo!=null && tableInfoDef!=null) {
                        tableInfoDef[1]=nodeSubParse;	            // get the correlation name start node
                    }
                }

                // With bit 16 a following ',' continues with another reference, recursively, each
                // adding its own entry; 'from a x, b' gives entries {a, x} and {b, null}. If no
                // reference follows the comma, the comma stays consumed and this reference still
                // succeeds.
                if ((processLevel & 16)!=0 &&
                    matchCommaTerminal()) {
                    nodeQName.setNextChild(nodeSubParse);
                    if (parseTableReference())
                        nodeQName.setNextChild(nodeSubParse);
                }

                if (parsed)
                    nodeSubParse=nodeQName;
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        /// <summary>
        /// Always succeeds; the alias node, or null when none follows, is left in nodeSubParse.
        /// </summary>
        private bool parseCorrelationName() {
            // CORRELATION-NAME: identifier | nothing at all
           
            nodeSubParse=null;

            matchIdentifierOrUnknownKeyword(false);	// correlation name is optional
            return true;
        }

        private bool parseSearchCondition() {
            // SEARCH-CONDITION: ALMOST-ANYTHING

            bool parsed=false;
            BaseSQLTreeNode searchConditionNode=new BaseSQLTreeNode(1038);

            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            if (parseAlmostAnything(true, false, null)) {
                searchConditionNode.setNextChild(nodeSubParse);
                nodeSubParse=searchConditionNode;
                parsed=true;
            }

            // On failure the empty 1038 node is still handed back while false is returned;
            // parseOuterJoin attaches it only on success, so it is dropped there.
            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=searchConditionNode;	// Still need an empty search condition node
            }
            return parsed;
        }

        private bool parseEscapeParameterList() {
            // ESCAPE-PARAMETER-LIST: '(' ESCAPE-PARAMETER , ... ESCAPE-PARAMETER ')' | '(' ')' | nothing at all

            bool parsed=false;
            nodeSubParse=null;

            BaseSQLTreeNode root=new BaseSQLTreeNode(1007);
            int currentMark=scanner.scanPosition;
            // No '(' gives an empty 1007 node and success, so a name without parentheses is
            // accepted; '()' gives the node with both parens; otherwise parameters and then a
            // required ')'. An unclosed list fails and rewinds to before '('.
            if (matchLeftParenTerminal()) {
                root.setNextChild(nodeSubParse);
                if (matchRightParenTerminal()) {	// empty list
                    root.setNextChild(nodeSubParse);
                    nodeSubParse=root;
                    parsed=true;
                }
                else {
                    parseEscapeParameters();
                    root.setNextChild(nodeSubParse);
                    if (matchRightParenTerminal()) {
                        root.setNextChild(nodeSubParse);
                        nodeSubParse=root;
                        parsed=true;
                    }
                }
            }
            else { // no parameter list, return an empty list node
                nodeSubParse=root;
                parsed=true;
            }

            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private void parseEscapeParameters() {
            // ESCAPE-PARAMETER , ... ESCAPE-PARAMETER
            nodeSubParse=null;

            // Each parameter is a 1024 node, built even when it has no components, as between two
            // commas; commas and the rest of the list are added as siblings of the first parameter
            // node, recursively.
            parseEscapeParameter();
            BaseSQLTreeNode currentNode=nodeSubParse;

            if (matchCommaTerminal()) {
                currentNode.addNextSibling(nodeSubParse);
                parseEscapeParameters();
                currentNode.addNextSibling(nodeSubParse);
                nodeSubParse=currentNode;
            }
            else
                nodeSubParse=currentNode;
        }

        private void parseEscapeParameter() {
            nodeSubParse=null;

            BaseSQLTreeNode node=new BaseSQLTreeNode(1024);
            parseEscapeParameterComponents();
            node.setNextChild(nodeSubParse);
            nodeSubParse=node;
        }

        private void parseEscapeParameterComponents() {
            // Almost the same as parseUnknownStatementComponents, only the comma
            // ends the parameter.

        // ESCAPE-PARAMETER: ( identifier | unknown-token | string-literal | . | : |
        //                     parameter | ; | = | sub-query | escape | parenthesized-expression)*

            nodeSubParse=null;
            // ignoreKeyWords is true, so any word can be part of a parameter; ',' and ')' are not
            // taken here, so either ends the parameter. One item is taken per recursion level and
            // the rest chained as its siblings; when nothing matches, nodeSubParse is null.
            if (matchIdentifierOrUnknownKeyword(true) ||
                matchUnknownTokenTerminal() ||
                matchStringLiteralTerminal() ||
                matchDotTerminal() ||
                matchColonTerminal() ||
                matchParameterTerminal() ||
                matchSemicolonTerminal() ||
                matchEqualOperatorTerminal() ||
                parseSubQuery() ||
                parseEscape() ||
                parseParenthesizedExpression()) {

                BaseSQLTreeNode currentNode=nodeSubParse;
                parseEscapeParameterComponents();
                currentNode.addNextSibling(nodeSubParse);
                nodeSubParse=currentNode;
            }
        }

        private void parseRestOfEscape(int translationNeeded) {
            // REST-OF-ESCAPE: (PARAMETER | ESCAPE | any-token)* ( END-OF-STATEMENT | '}' )

            nodeSubParse=null;

            BaseSQLTreeNode tree=null;

            // Types 8, 10 and 12 are the tokens matchParameterTerminal, matchLeftBraceTerminal and
            // matchRightBraceTerminal take; every other token, whitespace included, is glued into
            // raw text. A nested '{' is parsed as an escape when possible, so in {fn f({fn g()})}
            // the inner escape gets its own subtree and the last '}' ends the outer one.
            int[] except={ 8, 10, 12 };
            if (matchAlmostAnyTokens(except)) {
                if (tree==null)
                    tree=nodeSubParse;
                else
                    tree.addNextSibling(nodeSubParse);
                nodeSubParse=null;	// force reset nodeSubParse
            }

            // The closing '}' is matched at this escape's level, so at level 1 it is blanked like
            // the opening one. Reaching the end of input also ends the escape, with no '}'
            // required.
            if (matchEndOfStatementTerminal() || matchRightBraceTerminal(translationNeeded)) {
                if (tree==null)
                    tree=nodeSubParse;
                else
                    tree.addNextSibling(nodeSubParse);
                nodeSubParse=tree;
            }
            else {
                // If no nested escape parses, a parameter and then any single token is taken, and
                // the method recurses for the rest.
                if (!parseEscape() && !matchParameterTerminal())
                    matchAnyToken();

                if (tree==null)
                    tree=nodeSubParse;
                else
                    tree.addNextSibling(nodeSubParse);

                parseRestOfEscape(translationNeeded);
                tree.addNextSibling(nodeSubParse);
                nodeSubParse=tree;
            }
        }

        // BEGIN MATCH RULES

        private bool matchGroupBy() {
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            // Both words must match: the BY node is attached under the GROUP node, which is handed
            // back, and GROUP without BY rewinds. matchOrderByTerminal, matchCreateTable and
            // matchOuterJoinTerminal follow the same pattern.
            if (matchKeywordTerminal("group", false)) {
                BaseSQLTreeNode node=nodeSubParse;
                if (matchKeywordTerminal("by", false)) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                    parsed=true;
                }
            }
            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool matchHavingTerminal() {
            return matchKeywordTerminal("having", false);
        }

        private bool matchForTerminal() {
            return matchKeywordTerminal("for", false);
        }

        private bool matchOfTerminal() {
            return matchKeywordTerminal("of", false);
        }

        private bool matchReadTerminal() {
            return matchKeywordTerminal("read", false);
        }

        private bool matchOnlyTerminal() {
            return matchKeywordTerminal("only", false);
        }

        private bool matchOrderByTerminal() {
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            if (matchKeywordTerminal("order", false)) {
                BaseSQLTreeNode node=nodeSubParse;
                if (matchKeywordTerminal("by", false)) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                    parsed=true;
                }
            }
            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool matchUnionTerminal() {
            return matchKeywordTerminal("union", false);
        }

        private bool matchIntersectTerminal() {
            return matchKeywordTerminal("intersect", false);
        }

        private bool matchExceptTerminal() {
            return matchKeywordTerminal("except", false);
        }

        private bool matchByTerminal() {
            return matchKeywordTerminal("by", false);
        }

        private bool matchCreateTable() {
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            if (matchKeywordTerminal("create", false)) {
                BaseSQLTreeNode node=nodeSubParse;
                if (matchKeywordTerminal("table", false)) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                    parsed=true;
                }
            }
            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool matchSelectTerminal() {
            return matchKeywordTerminal("select", false);
        }

        private bool matchFromTerminal() {
            return matchKeywordTerminal("from", false);
        }

        private bool matchWhereTerminal() {
            return matchKeywordTerminal("where", false);
        }

        private bool matchNotTerminal() {
            return matchKeywordTerminal("not", false);
        }

        private bool matchExistsTerminal() {
            return matchKeywordTerminal("exists", false);
        }

        private bool matchBetweenTerminal() {
            return matchKeywordTerminal("between", false);
        }

        private bool matchLikeTerminal() {
            return matchKeywordTerminal("like", false);
        }

        private bool matchInTerminal() {
            return matchKeywordTerminal("in", false);
        }

        private bool matchAllTerminal() {
            return matchKeywordTerminal("all", false);
        }

        private bool matchCorrespondingTerminal() {
            return matchKeywordTerminal("corresponding", false);
        }

        private bool matchAndTerminal() {
            return matchKeywordTerminal("and", false);
        }

        private bool matchOrTerminal() {
            return matchKeywordTerminal("or", false);
        }

        private bool matchIsTerminal() {
            return matchKeywordTerminal("is", false);
        }

        private bool matchTrueTerminal() {
            return matchKeywordTerminal("true", false);
        }

        private bool matchFalseTerminal() {
            return matchKeywordTerminal("false", false);
        }

        private bool matchUnknownTerminal() {
            return matchKeywordTerminal("unknown", false);
        }

        private bool matchInsertTerminal() {
            return matchKeywordTerminal("insert", false);
        }

        private bool matchSetTerminal() {
            return matchKeywordTerminal("set", false);
        }

        private bool matchIntoTerminal() {
            return matchKeywordTerminal("into", false);
        }

        private bool matchUpdateTerminal() {
            return matchKeywordTerminal("update", false);
        }

        private bool matchValuesTerminal() {
            return matchKeywordTerminal("values", false);
        }

        private bool matchDefaultTerminal() {
            return matchKeywordTerminal("default", false);
        }

        private bool matchOnTerminal() {
            return matchKeywordTerminal("ON", false);
        }

        private bool matchLeftTerminal() {
            return matchKeywordTerminal("left", false);
        }

        private bool matchRightTerminal() {
            return matchKeywordTerminal("right", false);
        }

        private bool matchFullTerminal() {
            return matchKeywordTerminal("full", false);
        }

        private bool matchOuterJoinTerminal() {
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            if (matchKeywordTerminal("outer", false)) {
                BaseSQLTreeNode node=nodeSubParse;
                if (matchKeywordTerminal("join", false)) {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                    parsed=true;
                }
            }
            if (!parsed) {
                scanner.scanPosition=currentMark;
                nodeSubParse=null;
            }
            return parsed;
        }

        private bool matchOjTerminal(int translationNeeded) {
            // At level 1 the keyword node's value becomes a single space, as the braces' values
            // do; matchFnTerminal, matchDTerminal, matchTTerminal and matchTsTerminal do the same.
            bool parsed=matchKeywordTerminal("OJ", false);
            if (parsed && translationNeeded==1)
                nodeSubParse.Value=" ";
            return parsed;
        }

        private bool matchCallTerminal() {
            return matchKeywordTerminal("CALL", false);
        }

        private bool matchExtTerminal() {
            return matchKeywordTerminal("EXT", false);
        }

        private bool matchFnTerminal(int translationNeeded) {
            bool parsed=matchKeywordTerminal("FN", false);
            if (parsed && translationNeeded==1)
                nodeSubParse.Value=" ";
            return parsed;
        }

        private bool matchDTerminal(int translationNeeded) {
            bool parsed=matchKeywordTerminal("D", false);
            if (parsed && translationNeeded==1)
                nodeSubParse.Value=" ";
            return parsed;
        }

        private bool matchTTerminal(int translationNeeded) {
            bool parsed=matchKeywordTerminal("T", false);
            if (parsed && translationNeeded==1)
                nodeSubParse.Value=" ";
            return parsed;
        }

        private bool matchTsTerminal(int translationNeeded) {
            bool parsed=matchKeywordTerminal("TS", false);
            if (parsed && translationNeeded==1)
                nodeSubParse.Value=" ";
            return parsed;
        }

        private bool matchEscapeTerminal() {
            return matchKeywordTerminal("ESCAPE", false);
        }

        private bool matchScalarFunctionNameTerminal() {
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            BaseSQLToken token=scanner.getNextToken();
            // Any type-9 token is accepted; the method fails only when the token has another type,
            // and the node type is whatever the validator returns for its text.
            if (token.Type==9) {
                // The node type tells what kind of scalar function was named
                int funcType=MiviTra.Common.CommonFunctionEscape.validateScalarFunctionName(token.Value);
                BaseSQLTreeNode node=new BaseSQLTreeNode(funcType, token.Value);
                matchWhiteSpaceOrComment();
                if (nodeSubParse==null)
                    nodeSubParse=node;
                else {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                }
                parsed=true;
            }
            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
            return parsed;
        }

        private bool matchStringLiteralTerminal() {
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            BaseSQLToken token=scanner.getNextToken();
            if (token.Type==14) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1016, token.Value);
                matchWhiteSpaceOrComment();
                if (nodeSubParse==null)
                    nodeSubParse=node;
                else {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                }
                parsed=true;
            }
            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
            return parsed;
        }

        private bool matchIdentifierOrUnknownKeyword(bool ignoreKeyWords) {
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            BaseSQLToken token=scanner.getNextToken();
            // Types 9 and 4 both count. With ignoreKeyWords false the listed clause words are
            // refused, so a run ends where the enclosing rule expects its keyword: FROM ends a
            // select list, ON and LEFT end a table reference, FOR ends an ORDER BY list. AND, OR
            // and IS are refused only with bit 8; NOT, IN, LIKE and BETWEEN are never refused, so
            // value expressions stop at them by look-ahead.
            if (token.Type==9 || 
                token.Type==4) {
                if (ignoreKeyWords ||
                    (!token.equalsIgnoreCase("SELECT")   &&
                     !token.equalsIgnoreCase("FROM")     &&
                     !token.equalsIgnoreCase("WHERE")    &&
                     !token.equalsIgnoreCase("GROUP")    &&
                     !token.equalsIgnoreCase("ORDER")    &&
                     !token.equalsIgnoreCase("UNION")    &&
                     !token.equalsIgnoreCase("EXCEPT")   &&
                     !token.equalsIgnoreCase("HAVING")   &&
                     !token.equalsIgnoreCase("INTERSECT")&&
                     !token.equalsIgnoreCase("VALUES")   &&
                     !token.equalsIgnoreCase("LEFT")     &&
                     !token.equalsIgnoreCase("RIGHT")    &&
                     !token.equalsIgnoreCase("FULL")     &&
                     !token.equalsIgnoreCase("FOR")      &&
                     !token.equalsIgnoreCase("ON")       &&
                     ((processLevel&8)==0 || !token.equalsIgnoreCase("AND")) &&
                     ((processLevel&8)==0 || !token.equalsIgnoreCase("OR"))  &&
                     ((processLevel&8)==0 || !token.equalsIgnoreCase("IS")))) {

                    // The token becomes a 1016 node carrying its text; the whitespace and comments
                    // after it are read at once and attached under it, the pattern the other token
                    // matchers here share.
                    BaseSQLTreeNode node=new BaseSQLTreeNode(1016, token.Value);
                    matchWhiteSpaceOrComment();
                    if (nodeSubParse==null)
                        nodeSubParse=node;
                    else {
                        node.setNextChild(nodeSubParse);
                        nodeSubParse=node;
                    }
                    parsed=true;
                }
            }
            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
            return parsed;
        }

        private bool matchUnknownTokenTerminal() {
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            BaseSQLToken token=scanner.getNextToken();
            if (token.Type==16) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1016, token.Value);
                matchWhiteSpaceOrComment();
                if (nodeSubParse==null)
                    nodeSubParse=node;
                else {
                    node.setNextChild(nodeSubParse);
                    nodeSubParse=node;
                }
                parsed=true;
            }
            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
            return parsed;
        }

        private bool matchTerminal(int tokenType, int nodeType, bool lookAheadOnly) {
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            BaseSQLToken token=scanner.getNextToken();
            if (token.Type==tokenType) {
                // In look-ahead mode the scanner is put back and true is returned with
                // nodeSubParse null; parseAlmostAnything relies on this to test stop tokens
                // without consuming them.
                if (lookAheadOnly)
                    scanner.scanPosition=currentMark;
                else {
                    // nodeType lets callers label the node: 1018 for parameters, 1019 for commas
                    // and type-3 comparison tokens, 1016 otherwise.
                    BaseSQLTreeNode node=new BaseSQLTreeNode(nodeType, token.Value);
                    matchWhiteSpaceOrComment();
                    if (nodeSubParse==null)
                        nodeSubParse=node;
                    else {
                        node.setNextChild(nodeSubParse);
                        nodeSubParse=node;
                    }
                }
                parsed=true;
            }
            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
            return parsed;
        }

        private bool matchSemicolonTerminal() {
            return matchTerminal(15, 1016, false);
        }

        private bool matchColonTerminal() {
            return matchTerminal(18, 1016, false);
        }

        private bool matchEqualOperatorTerminal() {
            return matchTerminal(7, 1016, false);
        }

        private bool matchParameterTerminal() {
            // Without bit 1 parameter tokens are never matched here, so parseAlmostAnything stops
            // at them and the flat rules take them through matchAnyToken.
            if ((processLevel & 1) !=0)
                return matchTerminal(8, 1018, false);
            else
                return false;
        }

        private bool matchCommaTerminal() {
            return matchTerminal(1, 1019, false);
        }

        private bool matchCompareOpTerminal() {
            // The two accepted kinds give different node types: 1019 for a type-3 token, 1016 for
            // the equal-operator token matched by the fallback.
            if (matchTerminal(3, 1019, false))
                return true;
            else
                return matchEqualOperatorTerminal();
        }

        private bool matchDotTerminal() {
            return matchTerminal(5, 1016, false);
        }

        private bool matchLeftParenTerminal() {
            return matchTerminal(11, 1016, false);
        }

        private bool matchRightParenTerminal() {
            return matchTerminal(13, 1016, false);
        }

        private bool matchLeftBraceTerminal(int translationNeeded) {
            // The brace is consumed either way; level 1 only sets its node value to a single
            // space, and matchRightBraceTerminal does the same for '}'.
            bool parsed=matchTerminal(10, 1016, false);
            if (parsed && translationNeeded==1)
                nodeSubParse.Value=" ";
            return parsed;
        }

        private bool matchRightBraceTerminal(int translationNeeded) {
            bool parsed=matchTerminal(12, 1016, false);
            if (parsed && translationNeeded==1)
                nodeSubParse.Value=" ";
            return parsed;
        }

        private bool matchEndOfStatementTerminal() {
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            // Whitespace and comments are skipped first so trailing trivia does not hide the end.
            // On success that trivia chain is dropped and the result is a 1016 node with a null
            // value; on failure the scan goes back to before the trivia.
            matchWhiteSpaceOrComment();
            BaseSQLToken token=scanner.getNextToken();
            if (token.Type==6) {
                nodeSubParse=new BaseSQLTreeNode(1016, (string) null);
                parsed=true;
            }
            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
            return parsed;
        }

        /// <summary>
        /// Whether a semicolon and then a number (the scanner reads one as a name) come next;
        /// nothing is taken.
        /// </summary>
        private bool isSemicolonAndNumberAhead() {
            int mark=scanner.scanPosition;
            bool semicolon=scanner.getNextToken().Type==15;
            // Reading the whitespace between the two tokens overwrites nodeSubParse, which does
            // not matter in parseQualifiedName because the failed dot and colon matches have just
            // set it to null; the scanner is always restored.
            matchWhiteSpaceOrComment();
            BaseSQLToken token=scanner.getNextToken();
            scanner.scanPosition=mark;
            return semicolon && token.Type==9 && Char.IsDigit(token.Value[0]);
        }

        /// <summary>
        /// Takes the next token whatever its type, end of input included; the rules that call it in
        /// a loop check for the end first.
        /// </summary>
        private void matchAnyToken() {
            BaseSQLToken token=scanner.getNextToken();
            BaseSQLTreeNode node=new BaseSQLTreeNode(1016, token.Value);
            matchWhiteSpaceOrComment();
            if (nodeSubParse==null)
                nodeSubParse=node;
            else {
                node.setNextChild(nodeSubParse);
                nodeSubParse=node;
            }
        }

        private bool matchKeywordTerminal(string keyword, bool lookAheadOnly) {
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            BaseSQLToken token=scanner.getNextToken();
            // A keyword must be a type-9 token and is compared with equalsIgnoreCase, so 'ON' and
            // 'on' match alike; look-ahead mode works as in matchTerminal.
            if (token.Type==9 &&
                token.equalsIgnoreCase(keyword)) {
                if (lookAheadOnly)
                    scanner.scanPosition=currentMark;
                else {
                    BaseSQLTreeNode node=new BaseSQLTreeNode(1016, token.Value);
                    matchWhiteSpaceOrComment();
                    if (nodeSubParse==null)
                        nodeSubParse=node;
                    else {
                        node.setNextChild(nodeSubParse);
                        nodeSubParse=node;
                    }
                }
                parsed=true;
            }
            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
            return parsed;
        }

        private void matchWhiteSpaceOrComment() { // Matches 0 or more
            bool parsed=false;
            nodeSubParse=null;

            int currentMark=scanner.scanPosition;
            BaseSQLToken token=scanner.getNextToken();
            // Each token of type 17 or 2 becomes a 1020 or 1021 node; the method recurses for the
            // next one and links the result with setRightSibling, so a run of trivia forms a chain
            // headed by its first token. Any other token is put back and nodeSubParse ends null,
            // which the token matchers test to decide whether to attach trivia.
            if (token.Type==17) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1020, token.Value);
                matchWhiteSpaceOrComment();
                if (nodeSubParse!=null)
                    node.setRightSibling(nodeSubParse);
                nodeSubParse=node;
                parsed=true;
            }
            else if (token.Type==2) {
                BaseSQLTreeNode node=new BaseSQLTreeNode(1021, token.Value);
                matchWhiteSpaceOrComment();
                if (nodeSubParse!=null)
                    node.setRightSibling(nodeSubParse);
                nodeSubParse=node;
                parsed=true;
            }
            if (!parsed) {
                nodeSubParse=null;
                scanner.scanPosition=currentMark;
            }
        }

        private bool matchAlmostAnyTokens(int[] exceptList) {
            nodeSubParse=null;

            StringBuilder buffer=new StringBuilder(128);
            bool matchingAny=false;
            // Tokens are read and their text concatenated until the end of input or a token whose
            // type is in exceptList; the stopping token is put back. Whitespace and comment tokens
            // are appended like any other, so spacing is kept. Example: with exceptList {8}, the
            // text 'where a = ? and b' yields 'where a = ' and leaves '?' unread. False, with
            // nodeSubParse null, when the first token stops the run.
            while (!matchingAny) {
                int currentMark=scanner.scanPosition;
                BaseSQLToken nextToken=scanner.getNextToken();
                if (nextToken.Type==6) {
                    scanner.scanPosition=currentMark;
                    matchingAny=true;
                }
                else {
                    for (int i=0; i<exceptList.Length; i++) {
                        if (exceptList[i]==nextToken.Type) {
                            scanner.scanPosition=currentMark;
                            matchingAny=true;
                            break;
                        }
                    }
                }
                if (!matchingAny)
                    buffer.Append(nextToken.Value);
            }
            if (buffer.Length>0) {
                nodeSubParse=new BaseSQLTreeNode(1016, buffer.ToString());
                return true;
            }
            else
                return false;
        }

        private int getEscapeTranslationNeeded(int escapeType) {
            // Levels used by the escape rules: 2 structured parse, 1 flat parse with brace and
            // keyword values blanked, anything else flat parse with text kept. With bit 16 the
            // outer-join code always gets 2, so that escape is parsed structurally and its tables
            // reach tableInfo; the same value also lets parseQueryExpression run. Without a
            // translator every other escape is level 0.
            if (escapeType==8208 &&
                (processLevel&16)!=0)
                return 2;		// an extended FROM parse is already being done
            else if (escapeTranslator==null)
                return 0;
            else
                return escapeTranslator.getTranslationNeeded(escapeType);
        }

    // END MEMBER FUNCTIONS
    }
}
