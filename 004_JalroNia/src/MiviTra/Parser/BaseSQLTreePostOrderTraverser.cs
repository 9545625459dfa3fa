//
// BaseSQLTreePostOrderTraverser - post-order traversal visitor
//
using System;
using System.Data.SqlTypes;

namespace MiviTra.Parser
{
	/// <summary>Visitor for traversing the n-ary tree.
	/// </summary>
	/// <version>	1.0 </version>
	internal class BaseSQLTreePostOrderTraverser : BaseSQLTreeTraverser
	{
        internal const String footprint = "$Revision:   1.2  $";
	    internal BaseSQLTreePostOrderTraverser ()
		{
		}

		/// <summary>method for starting post-order traversal on subtree
		/// (root = subtree's root).
		/// </summary>
		internal override bool traverse(BaseSQLTreeNode root)
		{
			bool keepTraversing = true;
			// The root itself is never visited; only its descendants, each after its own children.
			level++;
			if (root != null)
			{
				if (keepTraversing)
				{
					root = root.leftMostChild();
					while (root != null && keepTraversing != false)
					{
						keepTraversing = traverse(root);
						// A stop request from inside a subtree ends the traversal
						// before this node is visited.
						keepTraversing = keepTraversing && visit(root, level);
						root = root.getRightSibling();
					}
				}
			}
			level--;
			return keepTraversing;
		}
	}
}
