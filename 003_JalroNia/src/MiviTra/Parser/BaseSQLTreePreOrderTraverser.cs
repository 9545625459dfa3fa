namespace MiviTra.Parser
{
	internal class BaseSQLTreePreOrderTraverser : BaseSQLTreeTraverser
	{
		internal const string footprint = "$Revision:   1.8  $";

		private bool m_notDoneTraversingLeft;

		/// <summary>
		/// Iterative pre-order walk guided by Parent and RightSibling links, so the tree's parent
		/// links must be consistent. It always returns false, also after a full walk.
		/// </summary>
		internal bool traverse(BaseSQLTreeNode root) 
		{ 
			if (root == null) 
			{
				return false;
			}

			level = 0;
			do                    // outer loop keeps going up and pushing siblings.
			{
				m_notDoneTraversingLeft = true;
				do                // inner loop keeps pushing left most children.
				{
					if (visit(root, level) != false) 
					{
						if (root.LeftMostChild == null) 
						{
							m_notDoneTraversingLeft = false;
						} 
						else 
						{
							root = root.LeftMostChild;
							level++;
						}
					} 
					else 
					{
						// Someone froze me!  Let me go
						return false;
					}
				} while (m_notDoneTraversingLeft);

				// Climbs until it finds an ancestor with a right sibling. At level 0 the start
				// node's own right sibling becomes root, and a null sibling there throws on the
				// next visit.
				while (root.RightSibling == null && level != 0) 
				{
					root = root.Parent;
					level--;
				}
				root = root.RightSibling;
			} while (level != 0);

			return false;
		}
	}
}
