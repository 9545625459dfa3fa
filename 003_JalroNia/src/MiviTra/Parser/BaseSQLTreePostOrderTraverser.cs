/*
 * Visits every descendant of the given root after that descendant's own children, but never the
 * root itself, and stops as soon as any visit returns false.
 */
namespace MiviTra.Parser
{
	internal class BaseSQLTreePostOrderTraverser : BaseSQLTreeTraverser
	{
		internal const string footprint = "$Revision:   1.2  $";

		internal BaseSQLTreePostOrderTraverser() {}

		internal bool traverse(BaseSQLTreeNode root) 
		{
			bool keepGoing = true;
			// level starts at -1 in the base class, so the root's children are visited at level 0.
			level++;
			if (root != null) 
			{
				if (keepGoing) 
				{
					root = root.leftMostChild();
					while (root != null && keepGoing != false) 
					{
						keepGoing = traverse(root);
						keepGoing = keepGoing && visit(root, level);
						root = root.getRightSibling();
					}
				}
			}

			level--;
			return keepGoing;

		}
	}
}
