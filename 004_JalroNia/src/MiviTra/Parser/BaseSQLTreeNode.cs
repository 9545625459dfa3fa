using System.Data.SqlTypes;
using System;
using MiviTra.Common;

namespace MiviTra.Parser
{
	/// <summary> Contains info about nodes in the parse tree.
	/// 
	/// </summary>
	/// 
	/// <remarks> This in effect a parse tree using a left child, right sibling
	/// data structure.
	/// 
	/// </remarks>
	/// <version>	2.21 </version>
	internal class BaseSQLTreeNode
	{
        internal const String footprint = "$Revision:   1.16  $";

		// Tree Node Types
		internal const int NODE_ESCAPE_ROOT = 8192;
		internal const int NODE_TIME_ESCAPE = 8193;
		internal const int NODE_DATE_ESCAPE = 8194;
		internal const int NODE_TIMESTAMP_ESCAPE = 8196;
		internal const int NODE_FUNCTION_ESCAPE = 8200;
		internal const int NODE_OUTER_JOIN_ESCAPE = 8208;
		internal const int NODE_CALL_PROCEDURE_ESCAPE = 8209;
		internal const int NODE_CALL_FUNCTION_ESCAPE = 8210;
		internal const int NODE_ESCAPE_ESCAPE = 8212;
		internal const int NODE_EXTENSION_ESCAPE = 8214;

		internal const int NODE_ROOT = 1001;
		internal const int NODE_STATEMENT_ROOT = 1002;
		internal const int NODE_SELECT_STATEMENT = 1003;
		// QueryTransform types of statements:
		internal const int NODE_INSERT_STATEMENT = 1004;
		internal const int NODE_UPDATE_STATEMENT = 1005;
		internal const int NODE_UNKNOWN_STATEMENT = 1006;
		internal const int NODE_PAREN_ROOT = 1007;
		internal const int NODE_FROM_CLAUSE = 1008;
		internal const int NODE_WHERE_CLAUSE = 1009;
		internal const int NODE_GROUPBY_CLAUSE = 1010;
		internal const int NODE_SETOP_ROOT = 1011;
		internal const int NODE_ORDERBY_CLAUSE = 1012;
		internal const int NODE_HAVING_CLAUSE = 1013;
		internal const int NODE_LIST_PART = 1014;
		internal const int NODE_STATEMENT_SEPARATOR = 1015;

		internal const int NODE_UNKNOWN = 1016;

		// Used when converting ?-params to @p1-style parameters.
		internal const int NODE_ANSI_PARAM = 1018;

		// structural items (values are all null for the following)
		internal const int NODE_COMMA = 1019;
		internal const int NODE_WHITESPACE = 1020;
		internal const int NODE_COMMENT = 1021;
		internal const int NODE_QUERY_EXP = 1022;
		internal const int NODE_TABLE_REFERENCE = 1023;
		internal const int NODE_ESCAPE_PARAMETER = 1024;

		internal const int NODE_LEFT_OUTER_JOIN_OP = 1035;
		internal const int NODE_RIGHT_OUTER_JOIN_OP = 1036;
		internal const int NODE_FULL_OUTER_JOIN_OP = 1037;
		internal const int NODE_SEARCH_CONDITION = 1038;
		internal const int NODE_CREATE_TABLE_STATEMENT = 1039;

		internal const int NODE_FOR_CLAUSE = 1040;
	    
		//
		// BNF nodes for query_specification
		//
		internal const int NODE_PREDICATE_ROOT = 1041;
		internal const int NODE_PREDICATE_TYPE_ROOT = 1042;
		internal const int NODE_COMPARISON_PREDICATE_ROOT = 1043;
		internal const int NODE_BETWEEN_PREDICATE_ROOT = 1044;
		internal const int NODE_IN_PREDICATE_ROOT = 1045;
		internal const int NODE_LIKE_PREDICATE_ROOT = 1046;
		internal const int NODE_VALUE_EXPRESSION_ROOT = 1047;

		internal const int NODE_DELETE_STATEMENT = 1048;

		internal const int NODE_AT_PARAM = 1049;
		internal const int NODE_COLON_PARAM = 1050;

		// The same node types under the names that BaseSQL and BaseSQLEscapeProcessor use.
		internal const int SQL_START_7P0 = NODE_ROOT;
		internal const int SQL_STMT_7P0 = NODE_STATEMENT_ROOT;
		// the statement type that may return generated keys (an insert)
		internal const int SQL_SELECT_7P0 = NODE_INSERT_STATEMENT;
		internal const int SQL_ESCAPED_STATEMENT_7P0 = NODE_UNKNOWN_STATEMENT;
		internal const int SQL_ESCAPE_CALL_SET_7P0 = NODE_CALL_PROCEDURE_ESCAPE;
		internal const int SQL_ESCAPE_CALL_7P0 = NODE_CALL_FUNCTION_ESCAPE;
		internal const int SQL_WHERE_EXP_7P0 = NODE_WHERE_CLAUSE;
		internal const int SQL_GROUP_EXP_7P0 = NODE_GROUPBY_CLAUSE;
		internal const int SQL_SET_OP_7P0 = NODE_SETOP_ROOT;
		internal const int SQL_ORDER_EXP_7P0 = NODE_ORDERBY_CLAUSE;
		internal const int SQL_HAVING_EXP_7P0 = NODE_HAVING_CLAUSE;
		internal const int SQL_PARAMETER_MARKER_7P0 = NODE_ANSI_PARAM;
		internal const int SQL_WHITESPACE_7P0 = NODE_WHITESPACE;
		internal const int SQL_OPERATOR_7P0 = NODE_UNKNOWN;
		// bit shared by every escape node type
		internal const int SQL_GENERIC_ESCAPE_7P0 = NODE_ESCAPE_ROOT;
		// the escape whose WHERE clause goes to the translator
		internal const int SQL_ODBC_ESCAPE_7P0 = NODE_OUTER_JOIN_ESCAPE;

		/// <summary>type of the tree node
		/// </summary>
		private int m_type;

		/// <summary>value of the tree node
		/// </summary>
		private String m_value;

		/// <summary>parent pointer in a left child, right sibling data structure
		/// </summary>
		private BaseSQLTreeNode m_parent;

		/// <summary>right child pointer in a left child, right sibling data structure
		/// </summary>
		private BaseSQLTreeNode m_rightSibling;

		/// <summary>left child pointer in a left child, right sibling data structure
		/// </summary>
		private BaseSQLTreeNode m_leftMostChild;

		internal BaseSQLTreeNode(int type)
		{
			m_type = type;
		}
		internal BaseSQLTreeNode(int type, String value)
		{
			m_type = type;
			m_value = value;
		}

		/// <summary> Get the tree node's type.
		/// 
		/// </summary>
		/// <value> m_type
		/// </value>
		internal int Type
		{
			set
			{
				m_type = value;
			}
			
			get
			{
				return m_type;
			}
		}
		/// <summary> Get the node's value.
		/// 
		/// </summary>
		/// <value> m_value
		/// </value>
		internal String Value
		{
			set
			{
				m_value = value;
			}
			
			get
			{
				return m_value;
			}
		}
		/// <summary> Get the node's parent.
		/// 
		/// </summary>
		/// <value> m_parent
		/// </value>
		internal BaseSQLTreeNode Parent
		{
			set
			{
				m_parent = value;
			}
			
			get
			{
				return m_parent;
			}
		}
		/// <summary> Get the node's right sibling.
		/// 
		/// </summary>
		/// <value> m_rightSibling
		/// </value>
		internal BaseSQLTreeNode RightSibling
		{
			set
			{
				m_rightSibling = value;
			}
			
			get
			{
				return m_rightSibling;
			}
		}
		/// <summary> Get the node's left most child.
		/// 
		/// </summary>
		/// <value> m_leftMostChild
		/// </value>
		internal BaseSQLTreeNode LeftMostChild
		{
			set
			{
				m_leftMostChild = value;
			}
			
			get
			{
				return m_leftMostChild;
			}
		}
		/// <summary>Sets the node's parent.
		/// 
		/// </summary>
		/// <param name="parent">The node's new parent.
		/// </param>
        internal void setParent(BaseSQLTreeNode parent)
		{
			m_parent = parent;
		}

		/// <summary>Gets the node's parent.
		/// 
		/// </summary>
		/// <returns> The node's parent.
		/// </returns>
        internal BaseSQLTreeNode getParent()
		{
			return m_parent;
		}

		/// <summary> Case insensitive String comparison.
		/// 
		/// </summary>
		/// <param name="str">The string to compare to m_value.
		/// </param>
		/// <returns> true if str matches m_valuge, false if not.
		/// </returns>
        internal bool equalsIgnoreCase(System.String str)
		{
			// Comparison ignores case, so "CREATE" matches "create"; a null value matches only a
			// null argument.
			if (String.Compare(str, m_value, true) == 0)
			{
				return true;
			}
			return false;
		}
		/// <summary>Appends a node (and its right siblings) as the last children of this node.
		/// 
		/// </summary>
		/// <param name="child">child node
		/// </param>
        internal void setNextChild(BaseSQLTreeNode child)
		{
			if (child != null)
			{
				// Only the first appended node's parent is set here; the loop below sets the rest
				// of its sibling chain.
				child.m_parent = this;
				if (m_leftMostChild == null)
				{
					m_leftMostChild = child;
				}
				else
				{
					BaseSQLTreeNode tmpChild = m_leftMostChild;
					// Appending walks the whole sibling list, so it costs time proportional to the
					// current child count.
					while (tmpChild.m_rightSibling != null)
						tmpChild = tmpChild.m_rightSibling;
					tmpChild.m_rightSibling = child;
				}
				while (child.m_rightSibling != null)
				{
					child.m_rightSibling.m_parent = this;
					child = child.m_rightSibling;
				}
			}
		}

        internal void setRightSibling(BaseSQLTreeNode sibling)
		{
			m_rightSibling = sibling;
		}
		/// <summary>Adds a node to the n-ary tree as a right sibling of a sibling.
		/// 
		/// </summary>
		/// <param name="sibling">right sibling node
		/// </param>
        internal void addNextSibling(BaseSQLTreeNode sibling)
		{
			if (sibling != null)
			{
				BaseSQLTreeNode tmpSibling = this;
				while (tmpSibling.m_rightSibling != null)
					tmpSibling = tmpSibling.m_rightSibling;
				tmpSibling.m_rightSibling = sibling;
				// Only the appended node gets the parent; any siblings already chained behind it
				// keep their old parent.
				sibling.m_parent = m_parent;
			}
		}

		/// <summary>Gets the node's left most child.
		/// 
		/// </summary>
		/// <returns> node's left most child.
		/// </returns>
        internal BaseSQLTreeNode leftMostChild()
		{
			return m_leftMostChild;
		}

		/// <summary>Gets the node's right sibling.
		/// 
		/// </summary>
		/// <returns> The node's right sibling.
		/// </returns>
        internal BaseSQLTreeNode getRightSibling()
		{
			return m_rightSibling;
		}

		/// <summary>Gets the node's previous sibling or its parent
		/// if it doesn't have any.
		/// 
		/// </summary>
		/// <returns> The node's previous sibling or its parent
		/// if it doesn't have any.
		/// </returns>
        internal BaseSQLTreeNode getPrevious()
		{
			BaseSQLTreeNode previous = null;
			if (m_parent != null)
			{
				// Loops forever if this node is not among its parent's children.
				for (BaseSQLTreeNode temp = m_parent.m_leftMostChild; temp != this; temp = temp.m_rightSibling)
					previous = temp;
				if (previous == null)
					previous = m_parent;
			}
			return previous;
		}

		internal void removeChildren()
		{
			if (m_leftMostChild != null)
			{
				BaseSQLTreeNode child = m_leftMostChild;
				// Children keep their sibling links; only their parent links are cleared.
				m_leftMostChild = null;
				while (child != null)
				{
					child.m_parent = null;
					child = child.m_rightSibling;
				}
			}
		}

		internal void replaceSubTreeWithSingleNode(BaseSQLTreeNode newNode)
		{
			// Existing children are dropped without clearing their parent links.
			m_leftMostChild = newNode;
			newNode.m_parent = this;
		}

		/// <summary> This method replaces a range of nodes with a single node (root replacement) such that the range is removed from the tree.
		/// 
		/// </summary>
		internal void replaceRange(BaseSQLTreeNode firstElement, BaseSQLTreeNode lastElement, BaseSQLTreeNode rootReplacement)
		{
			BaseSQLTreeNode parent = firstElement.getParent();
			if (parent.m_leftMostChild == firstElement)
			{
				parent.m_leftMostChild = rootReplacement;
				rootReplacement.m_parent = parent;
			}
			else
			{
				BaseSQLTreeNode child = parent.m_leftMostChild;
				while (child.m_rightSibling != firstElement)
					child = child.m_rightSibling;
				child.m_rightSibling = rootReplacement;
				rootReplacement.m_parent = child.m_parent;
			}

			// now find whether that element is part of a subtree and don't remove that...
			BaseSQLTreeNode node = firstElement;
			// Steps along siblings until one whose subtree holds lastElement, so a range may end
			// inside a sibling's subtree; if lastElement is under none, this runs off the list and
			// throws.
			while (!existsInSubtree(node, lastElement))
			{node = node.m_rightSibling;}
			// now remove the sequence
			rootReplacement.m_rightSibling = node.m_rightSibling;
		}


		private bool existsInSubtree(BaseSQLTreeNode treeRoot, BaseSQLTreeNode searchItem)
		{
			if (treeRoot == searchItem)
				return true;
			else
			{
				BaseSQLNodeLocator findNodeLoc = new BaseSQLNodeLocator();
				return findNodeLoc.exists(treeRoot, searchItem);
			}
		}

	}
}
