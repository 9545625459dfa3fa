/*
 * Checks whether one particular node object lies in the tree under a root by walking it in
 * pre-order with this object as the visitor. The match is by reference, not by type or value.
 */
namespace MiviTra.Parser
{
	/// <summary>
	/// internal class BaseSQLNodeLocator : BaseSQLTreeTraversalVisitor
	/// </summary>
	internal class BaseSQLNodeLocator:
		BaseSQLTreeTraversalVisitor
	{
		internal const string footprint = "$Revision:   1.6  $";
		//
		private BaseSQLTreeNode  searchNode      = null;
		//
		private bool             searchNodeFound = false;

		//=================

		internal bool exists(BaseSQLTreeNode rootNode,
							 BaseSQLTreeNode searchNode)
		{
			BaseSQLTreePreOrderTraverser traverser = new BaseSQLTreePreOrderTraverser();
			//
			// init
			//
			this.searchNode      = searchNode;
			// Reset so that reusing one locator doesn't report an earlier hit.
			this.searchNodeFound = false;
			//
			traverser.setVisitor(this);
			traverser.traverse(rootNode);
			//
			return this.searchNodeFound;
		}

		//=======================
		internal override bool visit(BaseSQLTreeNode node,
									 int level)
		{
			bool  continuetrav = true;
			//
			if (object.ReferenceEquals(node,searchNode))
			{
				this.searchNodeFound = true;
				// Found, so ask the traverser to stop.
				continuetrav = false;
			}
			return continuetrav;
		}
		//=======================
	}
}
