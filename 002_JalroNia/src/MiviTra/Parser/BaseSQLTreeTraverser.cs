/*
 * Supplies the per-node step for tree walks. Subclasses such as the pre-order traverser call visit
 * once per node. That call forwards to the attached visitor, whose return value decides whether
 * the walk goes on. With no visitor attached, it writes an indented trace line instead, giving a
 * label for the node's type and then the node's value. In that case it always lets the walk
 * continue. The traverser and its visitor share no state other than the node and depth passed on
 * each call.
 */
namespace MiviTra.Parser
{
    using MiviTra.Common;
    using System;

    internal class BaseSQLTreeTraverser
    {
        internal const string footprint = "$Revision:   1.12  $";
        /// <summary>
        /// Null until setVisitor is called; a null visitor selects the trace output in visit.
        /// </summary>
        private BaseSQLTreeTraversalVisitor visitor;
        /// <summary>
        /// Stays at -1 until a traversal sets it; the pre-order traverser resets it to 0 at the
        /// start of each walk and keeps it equal to the current node's depth.
        /// </summary>
        protected int level = -1;

        internal BaseSQLTreeTraverser()
        {
        }

        /// <summary>
        /// The visitor is kept for later walks until it is replaced. Passing null switches visit
        /// back to trace output.
        /// </summary>
        internal void setVisitor(BaseSQLTreeTraversalVisitor visitor)
        {
            this.visitor = visitor;
        }

        /// <summary>
        /// The level argument is the node's depth below the starting node. In trace mode each depth
        /// adds five spaces, so a node at depth 2 is indented by ten spaces.
        /// </summary>
        internal bool visit(BaseSQLTreeNode node, int level)
        {
            bool continueTraversal = true;
            if (this.visitor == null)
            {
                for (int i = 0; i < level; i++)
                {
                    CommonTrace.Write("     ");
                }
                // Maps each listed node type code to its trace label. Any code not listed, such as
                // 0x3f9 or 0x3fd, prints the unknown-node label, so the trace never fails on a new
                // node type.
                switch (node.Type)
                {
                    case 0x3e9:
                        CommonTrace.Write("NODE_ROOT - ");
                        break;

                    case 0x3ea:
                        CommonTrace.Write("NODE_STATEMENT_ROOT - ");
                        break;

                    case 0x3eb:
                        CommonTrace.Write("NODE_SELECT_STATEMENT - ");
                        break;

                    case 0x3ee:
                        CommonTrace.Write("NODE_UNKNOWN_STATEMENT - ");
                        break;

                    case 0x3ef:
                        CommonTrace.Write("NODE_PAREN_ROOT - ");
                        break;

                    case 0x3f0:
                        CommonTrace.Write("NODE_FROM_CLAUSE - ");
                        break;

                    case 0x3f1:
                        CommonTrace.Write("NODE_WHERE_CLAUSE - ");
                        break;

                    case 0x3f2:
                        CommonTrace.Write("NODE_GROUPBY_CLAUSE - ");
                        break;

                    case 0x3f3:
                        CommonTrace.Write("NODE_SETOP_ROOT - ");
                        break;

                    case 0x3f4:
                        CommonTrace.Write("NODE_ORDERBY_CLAUSE - ");
                        break;

                    case 0x3f5:
                        CommonTrace.Write("NODE_HAVING_CLAUSE - ");
                        break;

                    case 0x3f6:
                        CommonTrace.Write("NODE_LIST_PART - ");
                        break;

                    case 0x3f8:
                        CommonTrace.Write("NODE_UNKNOWN - ");
                        break;

                    case 0x3fa:
                        CommonTrace.Write("NODE_PARAMETER - ");
                        break;

                    case 0x3fb:
                        CommonTrace.Write("NODE_COMMA - ");
                        break;

                    case 0x3fc:
                        CommonTrace.Write("NODE_WHITESPACE - ");
                        break;

                    case 0x3f7:
                        CommonTrace.Write("NODE_STATEMENT_SEPARATOR - ");
                        break;

                    case 0x3fe:
                        CommonTrace.Write("NODE_QUERY_EXP - ");
                        break;

                    case 0x2001:
                        CommonTrace.Write("NODE_TIME_ESCAPE - ");
                        break;

                    case 0x2002:
                        CommonTrace.Write("NODE_DATE_ESCAPE - ");
                        break;

                    case 0x2004:
                        CommonTrace.Write("NODE_TIMESTAMP_ESCAPE - ");
                        break;

                    case 0x2008:
                        CommonTrace.Write("NODE_FUNCTION_ESCAPE - ");
                        break;

                    case 0x2010:
                        CommonTrace.Write("NODE_OUTER_JOIN_ESCAPE - ");
                        break;

                    case 0x2011:
                        CommonTrace.Write("NODE_CALL_PROCEDURE_ESCAPE - ");
                        break;

                    case 0x2012:
                        CommonTrace.Write("NODE_CALL_FUNCTION_ESCAPE - ");
                        break;

                    case 0x2014:
                        CommonTrace.Write("NODE_ESCAPE_ESCAPE - ");
                        break;

                    case 0x3ff:
                        CommonTrace.Write("NODE_TABLE_REFERENCE - ");
                        break;

                    case 0x400:
                        CommonTrace.Write("NODE_ESCAPE_PARAMETER - ");
                        break;

                    case 0x40b:
                        CommonTrace.Write("NODE_LEFT_OUTER_JOIN_OP - ");
                        break;

                    case 0x40c:
                        CommonTrace.Write("NODE_RIGHT_OUTER_JOIN_OP - ");
                        break;

                    case 0x40d:
                        CommonTrace.Write("NODE_FULL_OUTER_JOIN_OP - ");
                        break;

                    case 0x40e:
                        CommonTrace.Write("NODE_SEARCH_CONDITION - ");
                        break;

                    default:
                        CommonTrace.Write("*** Uknown Node *** - ");
                        break;
                }
                // A node with no value prints NULL, so every trace line still ends with a line
                // break.
                if (node.Value != null)
                {
                    CommonTrace.WriteLine(node.Value, new object[0]);
                }
                else
                {
                    CommonTrace.WriteLine("NULL", new object[0]);
                }
                // Trace mode never stops a walk, so a traversal without a visitor prints every
                // node in the tree.
                return continueTraversal;
            }
            // The visitor receives the same node and depth, and its result passes back to the
            // traverser unchanged. A false result ends the walk.
            return this.visitor.visit(node, level);
        }
    }
}
