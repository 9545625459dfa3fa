//
// BaseSQLTreePreOrderTraverser - pre-order traversal visitor
//
using System;
using System.Data.SqlTypes;

namespace MiviTra.Parser
{
	/// <summary>Visitor for pre-order traversal of the n-ary tree.
	/// </summary>
	/// <version>	1.0 </version>
	internal class BaseSQLTreePreOrderTraverser : BaseSQLTreeTraverser
	{
        internal const String footprint = "$Revision:   1.8  $";
	    /// <summary>private flag to help with pre-order traversal
	    /// </summary>
		private bool m_notDoneTraversingLeft;

		/// <summary>method for starting pre-order traversal on subtree
		/// (root = subtree's root).
		/// </summary>
		internal override bool traverse(BaseSQLTreeNode root)
		{
			// Returns false in every case, so callers cannot tell completion from a stop request.
			if (root == null)
				return false;
			level = 0;
			do
			{
				m_notDoneTraversingLeft = true;
				do
				{
					if (visit(root, level))
					{
						/* keep traversing left */
						if (root.LeftMostChild == null)
							m_notDoneTraversingLeft = false;
						else
						{
							root = root.LeftMostChild;
							level++;
						}
					}
					else
						/* subtree traversal terminated abnormally */
						return false;
				}
				while (m_notDoneTraversingLeft); // do left subtree visits
                // Backing up stops at level 0, so when the start node has siblings, traversal
                // moves on to them as well.
                while (root.RightSibling == null && level != 0)
				{
					/* no right sibling, back up and right a level */
					root = root.Parent;
					level--;
				}
				// hit root with no right child, subtree traversal complete
                root = root.RightSibling;
			}
			while (level != 0);
			return false;
		}
	}
}
