/*
 * Finds parameter markers in a parsed SQL tree and, for each one, builds SELECT statements whose
 * result columns stand for the value the marker is compared with in its predicate. A post-order
 * traversal calls visit on each node, and visit keeps only nodes of the one marker type the
 * constructor chose from the dialect. getDescribeSelectStatements then climbs from each collected
 * marker to its enclosing aggregate predicate and branches on the type of that predicate's first
 * child. Each branch picks a node by fixed sibling and parent hops and passes it to
 * generateSelectStatement, which joins that node's text with a clause found under the nearest
 * predicate ancestor. The result holds one list of strings per marker, in traversal order, or null
 * when a marker has no aggregate predicate above it, the projection-column branch cannot build its
 * statement, or an exception occurs.
 */
namespace MiviTra.Parser {
    using System.Text;

    internal class BaseSQLPredicateParamProcessor : BaseSQLTreeTraversalVisitor {
        /// <summary>
        /// Returns an ArrayList that runs parallel to the collected markers: entry i is an
        /// ArrayList of strings for marker i. Only two things make the result null: a marker
        /// without an aggregate-predicate ancestor, or a null from generateSelectStatement in the
        /// projection-column branch. Any exception also gives null, through the catch below. In the
        /// other branches a failed describe just leaves fewer strings, or none, in that marker's
        /// list.
        /// </summary>
        internal System.Collections.ArrayList getDescribeSelectStatements(BaseSQLTreeNode root) {
            try {
                // Create the postorder traverser and attach this processor as its visitor.
                BaseSQLTreePostOrderTraverser traverser
                    = new BaseSQLTreePostOrderTraverser();
                traverser.setVisitor(this);

                traverser.traverse(root);                           // Parameter nodes have been collected.

                System.Collections.ArrayList describeSelectStatements = new System.Collections.ArrayList();
                // The count is read once, after the traversal has finished; visit does not run
                // again inside this loop.
                int paramNodeCount = m_paramNodes.Count;
                bool bSuccess = true;

                // Once bSuccess turns false the loop condition stops it, so later markers get no
                // list; the partial result is dropped by the check after the loop.
                for (int i = 0; i < paramNodeCount && (bSuccess != false); i++) {
                    System.Collections.ArrayList paramSelectStatements = new System.Collections.ArrayList();
                    // The list is added before it is filled, so index i stays aligned with marker
                    // i even when a branch adds nothing.
                    describeSelectStatements.Add(paramSelectStatements);

                    BaseSQLTreeNode paramNode = (BaseSQLTreeNode)m_paramNodes[i];
                    BaseSQLTreeNode currNode = paramNode;

                    int type = NODE_TYPE_NONE;
                    // Walks toward the root until it reaches an aggregate-predicate node; if it
                    // passes the root without finding one, currNode ends as null.
                    do {
                        currNode = currNode.getParent();

                        if (currNode != null) {
                            type = currNode.Type;
                        }
                    } while (currNode != null && type != NODE_AGGREGATE_PREDICATE);

                    if (currNode == null) {
                        bSuccess = false;
                        continue;
                    }

                    // The type of the aggregate predicate's first child chooses the branch; any
                    // other type falls to default and leaves this marker's list empty.
                    currNode = currNode.leftMostChild();
                    switch (currNode.Type) {
                        // MIN/MAX Aggregate typed_value_expression
                        case NODE_PROJECTION_COLUMN: {
                                // To take advantage of Oracle's optimizations for MIN and MAX - 
                                // namely that they will execute much faster if the type of the expression
                                // and the column are the same, just make the SELECT statement
                                // select <typed_value_expression> from ... 
                                currNode = paramNode;
                                // Climbs to the nearest value-expression ancestor with no null
                                // check, so a missing ancestor throws when Type is read on null,
                                // and the catch makes the whole call return null.
                                do {
                                    currNode = currNode.getParent();
                                } while (currNode.Type != NODE_VALUE_EX);
                                // Whichever node is chosen here is handed to
                                // generateSelectStatement, which uses its text as the select list.
                                if (currNode.getRightSibling() == null) {
                                    // The parent row_value_constructor will have only 1 child
                                    // e.g., SELECT min(typed_param) FROM ...
                                    currNode = currNode.getParent().leftMostChild();
                                } else {
                                    // The projection column will have more than one child.
                                    // e.g., SELECT typed_param ... FROM ...
                                    currNode = currNode.getRightSibling().getRightSibling();
                                }

                                // Create a select string from currNode and
                                // add it to paramSelectStatements.
                                string selectString = generateSelectStatement(currNode);
                                if (selectString == null) {
                                    bSuccess = false;
                                    // This continue applies to the enclosing for loop and skips
                                    // the break; because bSuccess is now false, the loop ends at
                                    // its next check.
                                    continue;
                                }
                                paramSelectStatements.Add(selectString);
                                break;
                            }
                        // ANY/SOME/ALL Aggregate row_value_subquery
                        case NODE_ANY_SOME_ALL: {
                                // To take advantage of Oracle's optimizations, like with 
                                // the MIN/MAX Aggregates, just make the SELECT statement
                                // select <row_value_subquery> from ... 
                                currNode = paramNode;
                                do {
                                    currNode = currNode.getParent();
                                } while (currNode.Type != NODE_VALUE_EX);

                                string selectString = null;
                                ////////////////////////////////////////////////////////
                                // SELECT <value_expression> <comp_op> <any_some_all>
                                ////////////////////////////////////////////////////////
                                bool bDoDescribe = false;
                                bool bDoLeftDescribe = false;
                                bool bDoRightDescribe = false;

                                // The three flags are independent and are handled in the order
                                // plain, left, right; each handled flag adds at most one string to
                                // the marker's list.
                                if (currNode.getRightSibling() == null) {
                                    // Both sides are params
                                    bDoDescribe = true;
                                    bDoLeftDescribe = true;
                                } else if (currNode == currNode.Parent.LeftMostChild) {
                                    // Param is on the left side
                                    bDoLeftDescribe = true;
                                    bDoRightDescribe = true;
                                } else {
                                    // Right side is param only
                                    bDoDescribe = true;
                                    bDoRightDescribe = true;
                                }

                                // From here on currNode is the value expression's parent, and each
                                // describe step below moves relative to it.
                                currNode = currNode.Parent;
                                if (bDoDescribe) {
                                    selectString = generateSelectStatement(currNode.LeftMostChild);
                                    if (selectString != null) {
                                        // <row_value_subquery> should have 1 child <subquery>
                                        paramSelectStatements.Add(selectString);
                                    }
                                }
                                if (bDoLeftDescribe) {
                                    BaseSQLTreeNode rvSubquery = currNode;
                                    selectString = null;
                                    // Step through <aggregate>, <any_some_all> and <comp_op>
                                    currNode = currNode.LeftMostChild.RightSibling.RightSibling;
                                    if (currNode.Type != NODE_VALUE_EX) {
                                        currNode = currNode.RightSibling;
                                    }

                                    // The node should now be the subquery's value expression
                                    if (currNode.Type == NODE_VALUE_EX) {
                                        selectString = generateSelectStatement(currNode);
                                    }
                                    if (selectString != null) {
                                        // <row_value_subquery> should have 1 child <subquery>
                                        paramSelectStatements.Add(selectString);
                                    }
                                    // Restores the parent, so the right-side step starts from the
                                    // same node the left-side step used.
                                    currNode = rvSubquery;
                                }
                                if (bDoRightDescribe) {
                                    selectString = null;
                                    // Step through <value_expression>, <comp_op>, <any_some_ all>
                                    currNode = currNode.LeftMostChild.RightSibling.RightSibling.RightSibling;
                                    if (currNode.Value == null || !currNode.equalsIgnoreCase("and")) {
                                        // The <comp_op> is not <between_op>, so there's
                                        // 1 sibling for the <any_some_all>
                                        currNode = currNode.RightSibling;
                                    }
                                    // The node should now be an <any_some_all>
                                    currNode = currNode.RightSibling;

                                    // The node should now be the subquery's value expression
                                    if (currNode.Type == NODE_VALUE_EX) {
                                        selectString = generateSelectStatement(currNode);
                                    }

                                    if (selectString != null) {
                                        // <row_value_subquery> should have 1 child <subquery>
                                        paramSelectStatements.Add(selectString);
                                    }
                                }
                                break;
                            }
                        // EXISTS row_value_subquery
                        case NODE_EXISTS_EXPR: {
                                // Can do normal SELECT 
                                BaseSQLTreeNode existsSubquery = currNode;
                                bool bDoDescribe = false;
                                bool bDoRightDescribe = false;
                                currNode = paramNode;
                                do {
                                    currNode = currNode.getParent();
                                } while (currNode.Type != NODE_VALUE_EX);

                                // If the marker's value expression has a right sibling matching
                                // "in" or "not", ignoring case, only the list walk is requested.
                                // Otherwise, including when there is no right sibling, both the
                                // plain describe and the list walk are set.
                                if (currNode.RightSibling != null) {
                                    if (currNode.RightSibling.equalsIgnoreCase("in") || currNode.RightSibling.equalsIgnoreCase("not")) {
                                        // Both sides are params
                                        bDoRightDescribe = true;
                                    } else {
                                        bDoDescribe = true;
                                        bDoRightDescribe = true;
                                    }
                                } else {
                                    // Both sides are params
                                    bDoDescribe = true;
                                    bDoRightDescribe = true;
                                }

                                string selectString = "";
                                if (bDoDescribe) {
                                    selectString = generateSelectStatement(existsSubquery.LeftMostChild);
                                    // A result that is null or still contains a '?' character is
                                    // not kept, and the list walk stays enabled.
                                    if (selectString != null && selectString.IndexOf('?') == -1) {
                                        paramSelectStatements.Add(selectString);
                                    } else {
                                        bDoRightDescribe = true;
                                    }
                                }


                                if (!bDoRightDescribe) {
                                    break;
                                }

                                currNode = existsSubquery.LeftMostChild;
                                // If the exists node's second child reads "not", the
                                // value-expression list is its fourth child; otherwise it is the
                                // third.
                                if (currNode.RightSibling.equalsIgnoreCase("not")) {
                                    currNode = currNode.RightSibling.RightSibling.RightSibling;
                                } else {
                                    currNode = currNode.RightSibling.RightSibling;
                                }

                                // The node is now a <value_expression_list>
                                // Step through the list describing each <value_expression>
                                // and generate a new SELECT statement.
                                currNode = currNode.LeftMostChild.RightSibling;
                                while (bDoRightDescribe && currNode.RightSibling != null) {
                                    // Children of list type are stepped over without being
                                    // described.
                                    if (currNode.Type != NODE_LIST) {
                                        // <value_expression>
                                        selectString = generateSelectStatement(currNode);
                                        if (selectString != null && selectString.IndexOf('?') == -1) {
                                            // The first accepted string clears the flag and ends
                                            // the walk, so the list contributes at most one
                                            // string.
                                            bDoRightDescribe = false;
                                            paramSelectStatements.Add(selectString);
                                        }
                                    }
                                    currNode = currNode.RightSibling;
                                }
                                break;
                            }
                        // LIKE/NOT LIKE typed_value_expression
                        case NODE_VALUE_CONSTANT_TYPE: {
                                // We know a character type param is not REF CURSOR or RESULTSET

                                paramSelectStatements.Add("charish");

                                // Make a SELECT statement from the LIKE
                                currNode = paramNode;
                                do {
                                    currNode = currNode.getParent();
                                } while (currNode.Type != NODE_VALUE_EX);

                                string selectString = null;
                                // With a right sibling matching "like" or "not", the target is two
                                // siblings to the right, or three when the sibling is "not". In
                                // every other case, including no right sibling, the target is the
                                // parent's first child.
                                if (currNode.RightSibling != null) {
                                    if (currNode.RightSibling.equalsIgnoreCase("like") || currNode.RightSibling.equalsIgnoreCase("not")) {
                                        if (currNode.RightSibling.equalsIgnoreCase("not")) {
                                            currNode = currNode.RightSibling.RightSibling.RightSibling;
                                        } else {
                                            currNode = currNode.RightSibling.RightSibling;
                                        }
                                    } else {
                                        currNode = currNode.Parent.LeftMostChild;
                                    }
                                } else {
                                    currNode = currNode.Parent.LeftMostChild;
                                }
                                selectString = generateSelectStatement(currNode);
                                // A null result leaves the marker string as the only entry for
                                // this marker.
                                if (selectString != null) {
                                    paramSelectStatements.Add(selectString);
                                }
                                break;
                            }
                        default:
                            break;
                    }
                }

                // This point is reached only when every marker found its aggregate predicate and
                // no projection-column statement came back null.
                if (bSuccess) {
                    return describeSelectStatements;
                }
            } catch (System.Exception) {
            }
            // Both a failed marker and any exception thrown above end here with null.
            return null;
        }

        /// <summary>
        /// Builds "select &lt;node text&gt; &lt;clause text&gt;" by rendering node, then rendering
        /// a node reached from the nearest predicate ancestor. Any exception returns null, for
        /// example when a fixed hop reaches a missing child, sibling or ancestor.
        /// </summary>
        private string generateSelectStatement(BaseSQLTreeNode node) {
            try {
                BaseSQLTreeNode currentNode = node.leftMostChild();
                // If the node's first child is a value node and that child's grandchild is a null
                // constant, the generator's where-zero-equals-one form replaces the whole
                // statement, and the predicate walk below is skipped.
                if (currentNode.Type == NODE_VALUE) {
                    // <value_expression> -> <value> -> NODE_CONSTANT
                    // Handle IN (NULL) case by generating SELECT * FROM DUAL WHERE 0 = 1
                    currentNode = currentNode.leftMostChild().leftMostChild();
                    if (currentNode != null && currentNode.Type == NODE_VALUE_NULL_VALUE) {
                        BaseSQLStringGenerator stringGenerator;
                        stringGenerator = new BaseSQLStringGenerator();
                        return stringGenerator.generateSQLWhereZeroEqualOne(currentNode);
                    }
                }

                StringBuilder selectString = new StringBuilder("select ");
                BaseSQLStringGenerator stringgen = new BaseSQLStringGenerator();
                selectString.Append(stringgen.generateSQL(node, false));
                // The space separates the two rendered parts; if they were "a" and "from t", the
                // result would be "select a from t".
                selectString.Append(' ');
                // Walk to the <dml_statement>
                do {
                    // Climbs from the described node, not from the marker, to the nearest
                    // predicate ancestor; without one, reading Type on null throws and the method
                    // returns null.
                    node = node.getParent();
                } while (node.Type != NODE_PREDICATE);
                // <predicate> -> <exists> | <subquery>
                // <subquery> -> <query_expression> -> 
                //     <nonjoin_query_expression> -> <nonjoin_query_term> -> 
                //     <nonjoin_query_primary> -> <simple_table>
                node = node.leftMostChild().leftMostChild().getRightSibling().getRightSibling();
                selectString.Append(stringgen.generateSQL(node, false));

                return selectString.ToString();
            } catch (System.Exception) {
                return null;
            }
        }

        /// <summary>
        /// Adds a node only when its type equals the marker type chosen by the constructor; markers
        /// of the other two types are ignored. Returns true for every node, null included.
        /// </summary>
        internal override bool visit(BaseSQLTreeNode node, int level) {
            if (node != null) {
                if (node.Type == NODE_VALUE_PARAM && m_paramNodeToSearch == NODE_VALUE_PARAM) {
                    m_paramNodes.Add(node);
                } else if (node.Type == NODE_VALUE_ATPARAM && m_paramNodeToSearch == NODE_VALUE_ATPARAM) {
                    m_paramNodes.Add(node);
                } else if (node.Type == NODE_VALUE_COLONPARAM && m_paramNodeToSearch == NODE_VALUE_COLONPARAM) {
                    m_paramNodes.Add(node);
                }
            }
            return true;
        }

        internal BaseSQLPredicateParamProcessor(SQLDialect dialect) {
            // Exactly one marker type is chosen: the at-sign check comes first, so it wins if both
            // checks report true; the colon check is next, and the plain marker type is the
            // fallback.
            if (BaseSQL.DialectUsesAtParameterMarkers(dialect) == true) {
                m_paramNodeToSearch = NODE_VALUE_ATPARAM;
            } else if (BaseSQL.DialectUsesColonParameterMarkers(dialect) == true) {
                m_paramNodeToSearch = NODE_VALUE_COLONPARAM;
            } else {
                m_paramNodeToSearch = NODE_VALUE_PARAM;
            }
        }

        /// <summary>
        /// Node type codes compared against BaseSQLTreeNode.Type; they must equal the codes
        /// assigned where the tree is built.
        /// </summary>
        private const int NODE_PREDICATE = 1003;
        private const int NODE_VALUE = 1007;
        private const int NODE_TYPE_NONE = 1016;
        private const int NODE_VALUE_PARAM = 1018;
        private const int NODE_LIST = 1019;
        private const int NODE_VALUE_NULL_VALUE = 1022;
        private const int NODE_AGGREGATE_PREDICATE = 1042;
        private const int NODE_PROJECTION_COLUMN = 1043;
        private const int NODE_ANY_SOME_ALL = 1044;
        private const int NODE_EXISTS_EXPR = 1045;
        private const int NODE_VALUE_CONSTANT_TYPE = 1046;
        private const int NODE_VALUE_EX = 1047;
        private const int NODE_VALUE_ATPARAM = 1049;
        private const int NODE_VALUE_COLONPARAM = 1050;

        /// <summary>
        /// Set once in the constructor and read only in visit.
        /// </summary>
        private int m_paramNodeToSearch;
        /// <summary>
        /// Filled by visit in post-order, which fixes the order of the returned lists; it is not
        /// cleared, so a second call on the same instance also sees the markers collected by the
        /// first.
        /// </summary>
        private System.Collections.ArrayList m_paramNodes = new System.Collections.ArrayList();
        internal const string footprint = "$Revision:   1.4  $";
    }
}
