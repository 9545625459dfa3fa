/*
 * Reports whether a given node instance is reachable from a root, comparing by reference in a
 * pre-order walk and stopping at the first hit.
 */
namespace MiviTra.Parser {

internal class BaseSQLNodeLocator : BaseSQLTreeTraversalVisitor {
	
	internal const string footprint = "$Revision:   1.6  $";

	private BaseSQLTreeNode searchNode;
	private bool searchNodeFound;
	internal bool exists(BaseSQLTreeNode rootNode, BaseSQLTreeNode searchNode) {
		BaseSQLTreeTraverser traverser = new BaseSQLTreePreOrderTraverser();
		this.searchNode = searchNode;
		searchNodeFound = false;
		traverser.setVisitor(this);
		traverser.traverse(rootNode);
		return searchNodeFound;
	}
	override internal bool visit(BaseSQLTreeNode node, int level) {
		bool continueTraversing = true;
		if (node == searchNode) {
			searchNodeFound = true;
			continueTraversing = false;			
		}
		return continueTraversing;		
	}
}
}
