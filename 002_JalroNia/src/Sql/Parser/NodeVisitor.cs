namespace Sql.Parser
{
	internal class NodeVisitor : TreeWalkerBase
	{
		internal const string RevisionTag3 = "$Revision:   1.8.5.0  $";

		/// <summary>
		/// Reports whether a match was seen during a walk.
		/// </summary>
		private bool matchFound;

		/// <summary>
		/// Visits the tree from root in pre-order: a node, then its children, then its next
		/// siblings. A visit that returns false ends the walk.
		/// </summary>
		internal bool walk(ParseNode root)
		{
			matchFound = false;
			if (root == null)
			{
				return false;
			}
			Depth = 0;
			do
			{
				while (true)
				{
					if (!summarizeSubtree(root, Depth))
					{
						matchFound = true;
						return false;
					}
					if (root.GetFirstChild() == null)
					{
						break;
					}
					root = root.GetFirstChild();
					Depth++;
				}
				while (root.GetNextSibling() == null && Depth != 0)
				{
					root = root.GetParent();
					Depth--;
				}
				root = root.GetNextSibling();
			}
			while (Depth != 0 && root != null);
			return false;
		}
	}
}
