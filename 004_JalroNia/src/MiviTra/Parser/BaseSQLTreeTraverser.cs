/*
 * Base of the parse-tree walkers: a subclass decides the order in which nodes are reached and
 * calls visit on each one, and visit passes each node to the visitor set through setVisitor. When
 * no visitor is set, visit instead writes an indented trace line naming the node's type and value.
 * The boolean from visit tells the subclass whether to go on, and a false ends the walk.
 * setVisitor has to be called before traverse for the visitor to see any node.
 */
using MiviTra.Common;

namespace MiviTra.Parser
{
	/// <summary>Interface for n-ary trees, currently calls @see visit on each node of the tree.
	/// </summary>
	/// <version>	2.21 </version>
	internal abstract class BaseSQLTreeTraverser
	{
        internal const string footprint = "$Revision:   1.13  $";
	    /// <summary>level of recursion, used for indentation in debug output
	    /// </summary>
		protected int level = - 1;
		/// <summary>
		/// Set by setVisitor and kept across traversals; while it is null, visit writes trace
		/// output instead.
		/// </summary>
		private BaseSQLTreeTraversalVisitor visitor;

		internal BaseSQLTreeTraverser()
		{
		}

		/// <summary>Visits the nodes below root in the subclass's order; false when a visit
		/// stopped the walk.
		/// </summary>
		internal abstract bool traverse(BaseSQLTreeNode root);

		/// <summary>
		/// Replaces any earlier visitor; passing null switches visit back to trace output.
		/// </summary>
		internal void setVisitor(BaseSQLTreeTraversalVisitor visitor)
		{
			this.visitor = visitor;
		}

		/// <summary>if visitor is not null, delegates work to visitor, otherwise
		/// just writes debug output
		/// </summary>
		internal bool visit(BaseSQLTreeNode node, int level)
		{
			// Defaults to true so the trace-only path never stops a walk; only a visitor can
			// return false.
			bool keepTraversing = true;
			if (visitor != null)
				keepTraversing = visitor.visit(node, level);
			else
			{
				int i;
				// Indents five spaces per level, so a node at level 2 gets ten spaces; a level of
				// zero or less gets no indent.
				for (i = 0; i < level; i++)
				{ CommonTrace.Write("     "); }
				// Writes the name of the node type's constant. Types with no case here, such as
				// the insert, update, delete, create table, comment and predicate node types,
				// print the default label instead.
				switch (node.Type)
				{
					case BaseSQLTreeNode.NODE_ROOT:
						CommonTrace.Write("NODE_ROOT - ");
						break;
					case BaseSQLTreeNode.NODE_STATEMENT_ROOT:
						CommonTrace.Write("NODE_STATEMENT_ROOT - ");
						break;
					case BaseSQLTreeNode.NODE_SELECT_STATEMENT:
						CommonTrace.Write("NODE_SELECT_STATEMENT - ");
						break;
					// Beginning of Queries that may have parms in them.
					case BaseSQLTreeNode.NODE_UNKNOWN_STATEMENT:
						CommonTrace.Write("NODE_UNKNOWN_STATEMENT - ");
						break;
					case BaseSQLTreeNode.NODE_PAREN_ROOT:
						CommonTrace.Write("NODE_PAREN_ROOT - ");
						break;
					case BaseSQLTreeNode.NODE_FROM_CLAUSE:
						CommonTrace.Write("NODE_FROM_CLAUSE - ");
						break;
					// A where clause at level 1 traces as five spaces, then "NODE_WHERE_CLAUSE -
					// ", then its value on the same line.
					case BaseSQLTreeNode.NODE_WHERE_CLAUSE:
						CommonTrace.Write("NODE_WHERE_CLAUSE - ");
						break;
					case BaseSQLTreeNode.NODE_GROUPBY_CLAUSE:
						CommonTrace.Write("NODE_GROUPBY_CLAUSE - ");
						break;
					case BaseSQLTreeNode.NODE_SETOP_ROOT:
						CommonTrace.Write("NODE_SETOP_ROOT - ");
						break;
					case BaseSQLTreeNode.NODE_ORDERBY_CLAUSE:
						CommonTrace.Write("NODE_ORDERBY_CLAUSE - ");
						break;
					case BaseSQLTreeNode.NODE_HAVING_CLAUSE:
						CommonTrace.Write("NODE_HAVING_CLAUSE - ");
						break;
					case BaseSQLTreeNode.NODE_LIST_PART:
						CommonTrace.Write("NODE_LIST_PART - ");
						break;
					case BaseSQLTreeNode.NODE_UNKNOWN:
						CommonTrace.Write("NODE_UNKNOWN - ");
						break;
					// This is a parameter in the ANSI syntax (?-params).
					case BaseSQLTreeNode.NODE_ANSI_PARAM:
						CommonTrace.Write("NODE_ANSI_PARAM - ");
						break;

                    // This is a named parameter (@p-params).
		            case BaseSQLTreeNode.NODE_AT_PARAM:
		                CommonTrace.Write("NODE_AT_PARAM - ");
		                break;
                    // This is a named parameter (:p-params).
                    case BaseSQLTreeNode.NODE_COLON_PARAM:
                        CommonTrace.Write("NODE_COLON_PARAM - ");
                        break;

					// End of Queries that may have parms in them.

					case BaseSQLTreeNode.NODE_COMMA:
						CommonTrace.Write("NODE_COMMA - ");
						break;
					case BaseSQLTreeNode.NODE_WHITESPACE:
						CommonTrace.Write("NODE_WHITESPACE - ");
						break;
					case BaseSQLTreeNode.NODE_STATEMENT_SEPARATOR:
						CommonTrace.Write("NODE_STATEMENT_SEPARATOR - ");
						break;
					case BaseSQLTreeNode.NODE_QUERY_EXP:
						CommonTrace.Write("NODE_QUERY_EXP - ");
						break;
					case BaseSQLTreeNode.NODE_TIME_ESCAPE:
						CommonTrace.Write("NODE_TIME_ESCAPE - ");
						break;
					case BaseSQLTreeNode.NODE_DATE_ESCAPE:
						CommonTrace.Write("NODE_DATE_ESCAPE - ");
						break;
					case BaseSQLTreeNode.NODE_TIMESTAMP_ESCAPE:
						CommonTrace.Write("NODE_TIMESTAMP_ESCAPE - ");
						break;
					case BaseSQLTreeNode.NODE_FUNCTION_ESCAPE:
						CommonTrace.Write("NODE_FUNCTION_ESCAPE - ");
						break;
					case BaseSQLTreeNode.NODE_OUTER_JOIN_ESCAPE:
						CommonTrace.Write("NODE_OUTER_JOIN_ESCAPE - ");
						break;
					case BaseSQLTreeNode.NODE_CALL_PROCEDURE_ESCAPE:
						CommonTrace.Write("NODE_CALL_PROCEDURE_ESCAPE - ");
						break;
					case BaseSQLTreeNode.NODE_CALL_FUNCTION_ESCAPE:
						CommonTrace.Write("NODE_CALL_FUNCTION_ESCAPE - ");
						break;
					case BaseSQLTreeNode.NODE_ESCAPE_ESCAPE:
						CommonTrace.Write("NODE_ESCAPE_ESCAPE - ");
						break;
					case BaseSQLTreeNode.NODE_TABLE_REFERENCE:
						CommonTrace.Write("NODE_TABLE_REFERENCE - ");
						break;
					case BaseSQLTreeNode.NODE_ESCAPE_PARAMETER:
						CommonTrace.Write("NODE_ESCAPE_PARAMETER - ");
						break;
					case BaseSQLTreeNode.NODE_LEFT_OUTER_JOIN_OP:
						CommonTrace.Write("NODE_LEFT_OUTER_JOIN_OP - ");
						break;
					case BaseSQLTreeNode.NODE_RIGHT_OUTER_JOIN_OP:
						CommonTrace.Write("NODE_RIGHT_OUTER_JOIN_OP - ");
						break;
					case BaseSQLTreeNode.NODE_FULL_OUTER_JOIN_OP:
						CommonTrace.Write("NODE_FULL_OUTER_JOIN_OP - ");
						break;
					case BaseSQLTreeNode.NODE_SEARCH_CONDITION:
						CommonTrace.Write("NODE_SEARCH_CONDITION - ");
						break;
					default:
						CommonTrace.Write("*** Uknown Node *** - ");
						break;
				}
				// A null value is printed as NULL so each traced node still ends its own line.
				if (node.Value != null)
					CommonTrace.WriteLine(node.Value);
				else
					CommonTrace.WriteLine("NULL");
			}
			// Always true when no visitor is set; otherwise it is the visitor's answer, which the
			// traversers use to end the walk early.
			return keepTraversing;
		}
	}
}
