/*
 * Walks a parse tree in pre-order without recursion. It follows LeftMostChild, RightSibling and
 * Parent links and passes each node, with its depth, to the base visit.
 */
namespace MiviTra.Parser
{
    internal class BaseSQLTreePreOrderTraverser : BaseSQLTreeTraverser
    {
        internal const string footprint = "$Revision:   1.8  $";
        private bool m_notDoneTraversingLeft;

        /// <summary>
        /// Always returns false; the walk stops early only when a visit returns false. The walk
        /// ends when climbing returns to level 0, so siblings of the starting node are never
        /// visited.
        /// </summary>
        internal bool traverse(BaseSQLTreeNode root)
        {
            if (root == null)
            {
                return false;
            }
            this.level = 0;
            do
            {
                this.m_notDoneTraversingLeft = true;
                do
                {
                    if (!base.visit(root, this.level))
                    {
                        return false;
                    }
                    if (root.LeftMostChild == null)
                    {
                        this.m_notDoneTraversingLeft = false;
                        continue;
                    }
                    root = root.LeftMostChild;
                    this.level++;
                }
                while (this.m_notDoneTraversingLeft);
                // Climbs through parents until one has a right sibling or the starting depth is
                // reached. Each step up lowers level to keep the depth right.
                while ((root.RightSibling == null) && (this.level != 0))
                {
                    this.level--;
                    root = root.Parent;
                }
                root = root.RightSibling;
            }
            while (this.level != 0);
            return false;
        }
    }
}
