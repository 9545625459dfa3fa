/*
 * Reports whether a given node instance occurs in a tree; exists resets the shared search fields,
 * then runs a pre-order traversal with this object as visitor, and visit sets the flag and returns
 * false on the match.
 */
namespace MiviTra.Parser
{
	/// <summary>
	///
	/// This visitor class determines whether a specified node exists
	/// within a parse tree
	///
	/// </summary>
	internal class BaseSQLNodeLocator : BaseSQLTreeTraversalVisitor
	{
		internal const string footprint = "$Revision:   1.6  $";

		private BaseSQLTreeNode searchNode;
		private bool searchNodeFound;

		internal bool exists(BaseSQLTreeNode rootNode, BaseSQLTreeNode searchNode)
		{
			BaseSQLTreePreOrderTraverser thePreOrderTraverser = 
				new BaseSQLTreePreOrderTraverser();
			this.searchNode = searchNode;
			searchNodeFound = false;
			thePreOrderTraverser.setVisitor(this);
			thePreOrderTraverser.traverse(rootNode);
			return searchNodeFound;
		}

		internal override bool visit(BaseSQLTreeNode node, int level)
		{
			bool keepTraverising = true;

			// The casts compare references, so a distinct but equal node does not count as found.
			if ((object)node == (object)searchNode)
			{
				searchNodeFound = true;
				keepTraverising = false;
			}

			return keepTraverising;
		}

	}
}
