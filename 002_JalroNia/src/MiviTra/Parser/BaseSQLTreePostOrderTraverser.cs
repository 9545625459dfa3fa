/*
 * Walks a tree children-first: each child's subtree is traversed before the child is visited,
 * siblings left to right, and the root passed in is never visited itself. A false result from the
 * visitor or a nested call stops the remaining siblings and passes up.
 */
namespace MiviTra.Parser
{
    internal class BaseSQLTreePostOrderTraverser : BaseSQLTreeTraverser
    {
        internal const string footprint = "$Revision:   1.2  $";

        internal BaseSQLTreePostOrderTraverser()
        {
        }

        internal bool traverse(BaseSQLTreeNode root)
        {
            bool continueTraversal = true;
            this.level++;
            if (root != null)
            {
                if (continueTraversal)
                {
                    for (root = root.leftMostChild(); (root != null) && (continueTraversal != false); root = root.getRightSibling())
                    {
                        continueTraversal = this.traverse(root);
                        // The && short-circuits, so a child is not visited once its subtree has
                        // stopped the walk.
                        continueTraversal = continueTraversal && base.visit(root, this.level);
                    }
                }
            }
            this.level--;
            return continueTraversal;
        }
    }
}
