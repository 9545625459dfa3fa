/*
 * Finds the first node of a given type in a parse tree, in pre-order, by running a pre-order
 * traversal with itself as the visitor and stopping the walk at the first match.
 */
using MiviTra.Common;

namespace MiviTra.Parser
{
	/// <summary>Traversal that searches for a node type.
	/// 
	/// </summary>
	/// <version>	2.21 </version>
	internal class BaseSQLTreeNodeSearch : BaseSQLTreeTraversalVisitor
	{
        internal const string footprint = "$Revision:   1.6  $";
	    internal int searchNodeType;
		internal BaseSQLTreeNode foundNode;

		internal BaseSQLTreeNode search(BaseSQLTreeNode rootNode, int searchNodeType)
		{
			BaseSQLTreePreOrderTraverser sqlTraverser = new BaseSQLTreePreOrderTraverser();
			// Cleared on each call so a reused instance returns null, not a stale node, when no
			// node of the type is found.
			foundNode = null;
			this.searchNodeType = searchNodeType;
			sqlTraverser.setVisitor(this);
			sqlTraverser.traverse(rootNode);
			return foundNode;
		}

		/// <summary>
		/// </summary>
		/// <seealso cref="BaseSQLTreeTraversalVisitor.visit ">
		/// </seealso>
		internal override bool visit(BaseSQLTreeNode node, int level)
		{
			bool keepTraversing = true;
			if ((node.Type == searchNodeType))
			{
				keepTraversing = false;
				foundNode = node;
			}
			return keepTraversing;
		}
	}
}
