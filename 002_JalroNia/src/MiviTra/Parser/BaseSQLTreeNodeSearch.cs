/*
 * Finds the first node of a given type in a parse tree. It attaches itself as the visitor of a new
 * pre-order traverser, and visit records the first match and stops the walk.
 */
namespace MiviTra.Parser
{
    using System;

    internal class BaseSQLTreeNodeSearch : BaseSQLTreeTraversalVisitor
    {
        internal const string footprint = "$Revision:   1.6  $";
        internal int searchNodeType;
        internal BaseSQLTreeNode foundNode;

        /// <summary>
        /// foundNode is reset before each walk, so a search that matches nothing returns null
        /// rather than the previous result. A null rootNode also returns null.
        /// </summary>
        internal BaseSQLTreeNode search(BaseSQLTreeNode rootNode, int searchNodeType)
        {
            BaseSQLTreePreOrderTraverser parseTreeTraverser = new BaseSQLTreePreOrderTraverser();
            this.foundNode = null;
            this.searchNodeType = searchNodeType;
            parseTreeTraverser.setVisitor(this);
            parseTreeTraverser.traverse(rootNode);
            return this.foundNode;
        }

        /// <summary>
        /// Returning false on a match makes the traverser stop at once, so only the first match in
        /// pre-order is kept.
        /// </summary>
        internal override bool visit(BaseSQLTreeNode node, int level)
        {
            bool continueTraversal = true;
            if (node.Type == this.searchNodeType)
            {
                continueTraversal = false;
                this.foundNode = node;
            }
            return continueTraversal;
        }
    }
}
