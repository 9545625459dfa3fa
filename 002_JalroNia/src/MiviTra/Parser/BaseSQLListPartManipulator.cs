/*
 * Splits a select list into comma-separated elements during a pre-order walk, starting at the
 * type-1014 node and stopping when the walk returns to its level. replaceSelectList instead swaps
 * that subtree for one padded node. listElements is only added to, so BaseSQL uses a new instance
 * for each count.
 */
namespace MiviTra.Parser {
	using System;
	/// <footprint>
	/// $Revision:   1.7  $
	/// </footprint>
	internal class BaseSQLListPartManipulator : BaseSQLListManipulator
	{
		internal const string footprint = "$Revision:   1.7  $";

		private int listElementCount;
		private int parenNestingLevel;
		private int stopLevel;

		private string selectListReplacement;

		internal void replaceSelectList(BaseSQLTreeNode root, string replacement)
		{
			this.selectListReplacement = replacement;

			BaseSQLTreePreOrderTraverser t = new BaseSQLTreePreOrderTraverser();
			this.parenNestingLevel = -1;
			this.listElementCount = 0;
			this.stopLevel = -1;
			t.setVisitor(this);
			t.traverse(root);
		}

		internal int countElements(BaseSQLTreeNode root)
		{
			BaseSQLTreePreOrderTraverser t = new BaseSQLTreePreOrderTraverser();
			this.parenNestingLevel = -1;
			this.listElementCount = 0;
			this.stopLevel = -1;
			t.setVisitor(this);
			t.traverse(root);

			return this.listElementCount;
		}

		internal override bool visit(BaseSQLTreeNode node, int level) 
		{
			bool readMore = true;
			if (node.Type == 1014) // select list
			{
				// Counting restarts at element 1 here; earlier nodes were recorded under element
				// -1, which no non-negative index retrieves.
				this.parenNestingLevel = 0;
				this.listElementCount = 1;
				this.stopLevel = level;

				if (this.selectListReplacement != null)
				{
					BaseSQLTreeNode newNode = new BaseSQLTreeNode(1016," " + this.selectListReplacement + " ");
					node.replaceSubTreeWithSingleNode(newNode);

					return false;
				}
			}
			else if (this.stopLevel == level) 
			{
				readMore = false;
			}
			else if (node.Value != null && this.listElementCount != -1) 
			{
				char firstChar = node.Value[0];
				if (firstChar == '(') 
				{
					this.parenNestingLevel++;
				}
				else if (firstChar == ')') 
				{
					this.parenNestingLevel--;
				}

				// Only commas at depth 0 split elements, so "a, f(b, c)" gives 2 elements, with
				// the inner comma stored in element 1.
				if (node.Value[0] == ',' && this.parenNestingLevel == 0) 
				{
					this.listElementCount++;
				}
				else 
				{
					listElements.Add(listElementCount-1);
					listElements.Add(node);
				}
			}
			return readMore;
		}
	}
	
}
