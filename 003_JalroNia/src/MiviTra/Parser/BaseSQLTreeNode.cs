/*
 * Stores a parsed SQL statement as a tree of typed nodes, each holding an integer node type, an
 * optional text value and links to its parent, its leftmost child and its next right sibling, so a
 * node's children form a singly linked chain. Building code uses setNextChild and addNextSibling,
 * which append to the end of a chain and set parent links, while replaceRange and
 * replaceSubTreeWithSingleNode rewrite parts of the tree in place. The traverser classes walk
 * these same three links, so every edit must keep them consistent: each node in a child chain
 * should point back to the node that owns the chain.
 */
namespace MiviTra.Parser 
{
	using System;
	using System.Resources;

	using MiviTra.Common;

	internal class BaseSQLTreeNode 
	{
		internal const string footprint = "$Revision:   1.15  $";

        #region NODE TYPES

        #region escape specific
        /// <summary>
        /// Escape node types use values from 8192 upward, apart from the SQL node types below, and
        /// they are compared only by exact value.
        /// </summary>
        internal const int NODE_ESCAPE_ROOT             = 8192;
        internal const int NODE_TIME_ESCAPE             = 8193;
        internal const int NODE_DATE_ESCAPE             = 8194;
        internal const int NODE_TIMESTAMP_ESCAPE        = 8196;
        internal const int NODE_FUNCTION_ESCAPE         = 8200;
        internal const int NODE_OUTER_JOIN_ESCAPE       = 8208;
        internal const int NODE_CALL_PROCEDURE_ESCAPE   = 8209;
        internal const int NODE_CALL_FUNCTION_ESCAPE    = 8210;
        internal const int NODE_ESCAPE_ESCAPE           = 8212;
        internal const int NODE_EXTENSION_ESCAPE        = 8214;
        #endregion

        #region SQL specific
        #region Base types
        /// <summary>
        /// SQL node types run from 1001 to 1048; 1017 and 1025 to 1034 have no constant here.
        /// </summary>
        internal const int NODE_ROOT                    = 1001;
        internal const int NODE_STATEMENT_ROOT          = 1002;
        internal const int NODE_SELECT_STATEMENT        = 1003;
        internal const int NODE_INSERT_STATEMENT        = 1004;
        internal const int NODE_UPDATE_STATEMENT        = 1005;
        internal const int NODE_UNKNOWN_STATEMENT       = 1006;
        internal const int NODE_PAREN_ROOT              = 1007;
        internal const int NODE_FROM_CLAUSE             = 1008;
        internal const int NODE_WHERE_CLAUSE            = 1009;
        internal const int NODE_GROUPBY_CLAUSE          = 1010;
        internal const int NODE_SETOP_ROOT              = 1011;
        internal const int NODE_ORDERBY_CLAUSE          = 1012;
        internal const int NODE_HAVING_CLAUSE           = 1013;
        internal const int NODE_LIST_PART               = 1014;
        internal const int NODE_STATEMENT_SEPARATOR     = 1015;
        internal const int NODE_UNKNOWN                 = 1016;
        internal const int NODE_PARAMETER               = 1018;
        internal const int NODE_COMMA                   = 1019;
        internal const int NODE_WHITESPACE              = 1020;
        internal const int NODE_COMMENT                 = 1021;
        internal const int NODE_QUERY_EXP               = 1022;
        internal const int NODE_TABLE_REFERENCE         = 1023;
        internal const int NODE_ESCAPE_PARAMETER        = 1024;
        internal const int NODE_LEFT_OUTER_JOIN_OP      = 1035;
        internal const int NODE_RIGHT_OUTER_JOIN_OP     = 1036;
        internal const int NODE_FULL_OUTER_JOIN_OP      = 1037;
        internal const int NODE_SEARCH_CONDITION        = 1038;
        internal const int NODE_CREATE_TABLE_STATEMENT  = 1039;
        internal const int NODE_FOR_CLAUSE              = 1040;
        internal const int NODE_PREDICATE_ROOT          = 1041;
        internal const int NODE_PREDICATE_TYPE_ROOT     = 1042;
        internal const int NODE_COMPARISON_PREDICATE_ROOT=1043;
        internal const int NODE_BETWEEN_PREDICATE_ROOT  = 1044;
        internal const int NODE_IN_PREDICATE_ROOT       = 1045;
        internal const int NODE_LIKE_PREDICATE_ROOT     = 1046;
        internal const int NODE_VALUE_EXPRESSION_ROOT   = 1047;
        internal const int NODE_DELETE_STATEMENT        = 1048;
        
        #endregion
        #endregion
        #endregion

        /// <summary>
        /// Constructors and Properties
        /// </summary>
        /// 
        #region Constructors and Properties
        internal BaseSQLTreeNode(int type) 
		{
			// Value, Parent, RightSibling and LeftMostChild all start as null; the trace dump
			// prints a null value as "NULL".
			m_type = type;
		}

        internal BaseSQLTreeNode(int type, string value) 
        {
            m_type = type;
            m_value = value;
        }

        /// <summary>
        /// Settable so that a node can be retyped after the parser has created it.
        /// </summary>
        internal int Type 
        {
            get
            {   return m_type; }
            set
			{	m_type = value; }
        }

        internal string Value 
        {
            get
            {   return m_value; }
            set
            {   m_value = value; }
        }

         
        
        /// <summary>
        /// Only this node's own link changes; the old and new parent's child chains are not
        /// updated, so the caller must keep them in step.
        /// </summary>
        internal BaseSQLTreeNode Parent 
        {
            get
            {   return m_parent; }
            set
            {   m_parent = value; }
        }

        internal BaseSQLTreeNode RightSibling 
        {
            get
            {   return m_rightSibling; }
            set
            {   m_rightSibling = value; }
        }

        /// <summary>
        /// Unlike setNextChild, this setter does not set the child's Parent or walk its siblings.
        /// </summary>
        internal BaseSQLTreeNode LeftMostChild 
        {
            get
            {   return m_leftMostChild; }
            set
            {   m_leftMostChild = value; }
        }
		#endregion

        /// <summary>
        /// Class methods
        /// </summary>
        /// 
		#region Class Methods
		internal void setParent(BaseSQLTreeNode parent) 
		{
            m_parent = parent;
		}

		internal BaseSQLTreeNode getParent() 
		{
			return m_parent;
		}

		/// <summary>
		/// Uses string.Compare with ignoreCase set to true, which compares by the current culture;
		/// two nulls compare equal, and null against any string gives false.
		/// </summary>
		internal bool equalsIgnoreCase(string str) 
		{
            if (string.Compare(str, m_value, true)  != 0)
                return false;

            return true;
		}

		/// <summary>
        /// Sets the specified node to be the first child of this node. Also, automatically sets all
        /// of the other nodes to be appended to the list of children. When done, this node
        /// will have a list of child nodes connect via the right sibling parameter.
		/// </summary>
		/// <param name="child"></param>
		internal void setNextChild(BaseSQLTreeNode child)
		{
			// A null child is ignored. Adding chain B->C to a node whose only child is A gives
			// A->B->C with B and C parented here, so each call costs one walk along the existing
			// children.
			if (child != null)
			{
				// Set here because the loop below only reaches the nodes after child, not child
				// itself.
				child.m_parent = this;

                // If the leftMostChild is null, set the child as the leftMostChild now
                // else we need to walk to the list of nodes attached to the leftMostChild
                // and append the child to that list.
                if (m_leftMostChild == null)
                    m_leftMostChild = child;
                else
                {
                    BaseSQLTreeNode siblingNode = m_leftMostChild;
                    while (siblingNode.m_rightSibling != null)
                    {
                        siblingNode = siblingNode.m_rightSibling;
                    }
                    // Appending at the tail keeps the children in source order.
                    siblingNode.m_rightSibling = child;
                }
                    // Now that the child node has been added, since there may be siblings to the 
                    // child node, go through and set all of their parents to be the current node.

                while( child.m_rightSibling != null )
                {
                    child.m_rightSibling.m_parent = this;
                    child = child.m_rightSibling;
                }
			}
		}

        /// <summary>
        /// Replaces the whole rest of the chain after this node and leaves the new sibling's Parent
        /// untouched.
        /// </summary>
        internal void setRightSibling(BaseSQLTreeNode sibling)
        {
            m_rightSibling = sibling;
        }

        /// <summary>
        /// Appends at the end of this node's chain and gives sibling this node's parent. Nodes
        /// already chained after sibling keep their own Parent values, unlike in setNextChild.
        /// </summary>
        internal void addNextSibling(BaseSQLTreeNode sibling)
        {
            if (sibling != null)
            { 
                BaseSQLTreeNode next = this;
                while (next.m_rightSibling != null)
                {
                    next = next.m_rightSibling;
                }
                next.m_rightSibling = sibling;
                sibling.m_parent = m_parent; ;
            }
        }   

        internal BaseSQLTreeNode leftMostChild()
		{
			return m_leftMostChild;
		}

		internal BaseSQLTreeNode getRightSibling()
		{
			return m_rightSibling;
		}

        /// <summary>
        /// Returns the left sibling, or the parent when this node is the first child, or null when
        /// there is no parent. With children A, B, C, C gives B and A gives the parent. The loop
        /// needs this node to be in its parent's chain; if it is not, the walk runs past the end.
        /// </summary>
        internal BaseSQLTreeNode getPrevious()
        {
            BaseSQLTreeNode prev = null;
            if (m_parent != null)
            {
                for (BaseSQLTreeNode current = m_parent.m_leftMostChild;
                    current != this; current = current.m_rightSibling)
                {
                    prev = current;
                }

                if (prev == null)
                    prev = m_parent;
            }
            return prev;
        }

        /// <summary>
        /// The children lose their Parent links, but their sibling links stay, so the removed chain
        /// remains linked to itself.
        /// </summary>
        internal void removeChildren()
        {
            if (m_leftMostChild != null) 
            {
                BaseSQLTreeNode child = m_leftMostChild;
                m_leftMostChild = null;
                while(child != null) 
                {
                    child.m_parent = null;
                    child = child.m_rightSibling;
                }
            }
        }

        /// <summary>
        /// newNode becomes the whole child chain unless it already has right siblings; the old
        /// children are not touched and their Parent still points here.
        /// </summary>
        internal void replaceSubTreeWithSingleNode(BaseSQLTreeNode newNode) 
        {
            m_leftMostChild = newNode;
            newNode.m_parent = this;
        }

        /// <summary>
        /// Splices rootReplacement in place of the siblings from firstElement through the sibling
        /// whose subtree contains lastElement. With children A, B, C, D, replacing B..C gives A, R,
        /// D. firstElement must have a parent, and lastElement must lie under a later sibling, or
        /// the search walks past the end.
        /// </summary>
        internal void replaceRange(BaseSQLTreeNode firstElement,
            BaseSQLTreeNode lastElement,
            BaseSQLTreeNode rootReplacement)
        {
            BaseSQLTreeNode parent = firstElement.getParent();
            if (parent.m_leftMostChild == firstElement) 
            {
                parent.m_leftMostChild = rootReplacement;
                rootReplacement.m_parent = parent;
            } 
            else 
            {
                // Finds the node just before firstElement so that its link can point at the
                // replacement.
                BaseSQLTreeNode prev = parent.m_leftMostChild;
                while (prev.m_rightSibling != firstElement)
                    prev = prev.m_rightSibling;
                prev.m_rightSibling = rootReplacement;
                rootReplacement.m_parent = prev.m_parent;
            }

            BaseSQLTreeNode curr = firstElement;
            // The old chain is still linked from firstElement, because only prev's link has
            // changed, so the walk can still find the end of the range.
            while (!existsInSubtree(curr, lastElement))
                curr = curr.m_rightSibling;
            // Set last, after the search, so that nodes following the range are reattached after
            // the replacement; the removed nodes keep their old Parent links.
            rootReplacement.m_rightSibling = curr.m_rightSibling;
        }

        /// <summary>
        /// Tests for the same node first, then leaves the deeper search to BaseSQLNodeLocator.
        /// </summary>
        private bool existsInSubtree(BaseSQLTreeNode treeRoot, BaseSQLTreeNode searchItem)
        {
            if (treeRoot == searchItem)
                return true;

            BaseSQLNodeLocator locator = new BaseSQLNodeLocator();

            return locator.exists(treeRoot, searchItem);
        }
		#endregion

        private int m_type;                          // node type
        private string m_value;
        private BaseSQLTreeNode m_parent;			// parent of this node
		private BaseSQLTreeNode m_rightSibling;		// right sibling of this node
        private BaseSQLTreeNode m_leftMostChild;    // leftmost child of this node
    }
}
