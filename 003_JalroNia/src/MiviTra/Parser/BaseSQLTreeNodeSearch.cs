/*
 * Finds the first node of a given type in pre-order by acting as the visitor of a
 * BaseSQLTreePreOrderTraverser. visit returns false on a match, which ends the walk at once, and
 * search then returns that node or null if no node matched.
 */
namespace MiviTra.Parser
{

	internal class BaseSQLTreeNodeSearch : BaseSQLTreeTraversalVisitor 
	{
		internal const string footprint = "$Revision:   1.6  $";

        internal int       searchNodeType;
        internal BaseSQLTreeNode foundNode;

        internal BaseSQLTreeNode search(BaseSQLTreeNode rootNode, int searchNodeType)
        {
            BaseSQLTreePreOrderTraverser traverser = new BaseSQLTreePreOrderTraverser();
            // Reset on each call, so a reused instance does not return a match from an earlier
            // search.
            foundNode = null;
            this.searchNodeType = searchNodeType;
            traverser.setVisitor(this);
            traverser.traverse(rootNode);

            return foundNode;
        }

        internal override bool visit(BaseSQLTreeNode node, int level)
        {
            bool keepGoing = true;

            if (node.Type == searchNodeType)
            {
                keepGoing = false;
                foundNode = node;
            }

            return keepGoing;
        }
    };
}
