using System;

namespace MiviTra.Parser
{
	/// <summary>
	/// internal class BaseSQLListPartManipulator : BaseSQLListManipulator
	/// </summary>
	internal class BaseSQLListPartManipulator:
		BaseSQLListManipulator
	{
		internal const string footprint = "$Revision:   1.7  $";
		//
		private int listElementCount = 0;
		private int parenNestingLevel;
		private int stopLevel;
		//
		private string selectListReplacement = null;

		//==================

		internal void replaceSelectList(BaseSQLTreeNode root, string replacement)
		{
			this.selectListReplacement = replacement;
			//
			// traverse entire parse tree, replacing
			//  simple select list with predefined value
			//
			BaseSQLTreePreOrderTraverser traverser = new BaseSQLTreePreOrderTraverser();
			//
			this.parenNestingLevel = -1;
			// Reset per call so a second use of the same instance starts from a clean count and no
			// stop level.
			this.listElementCount = -1;
			this.stopLevel = -1;
			//
			traverser.setVisitor(this);
			traverser.traverse(root);
		}

		//==================

		internal int countElements(BaseSQLTreeNode root)
		{
			//
			BaseSQLTreePreOrderTraverser traverser = new BaseSQLTreePreOrderTraverser();
			//
			this.parenNestingLevel = -1;
			this.listElementCount = -1;
			this.stopLevel = -1;
			//
			traverser.setVisitor(this);
			traverser.traverse(root);
			//
			return Math.Max(listElementCount, 0);
		}

		//==================

		internal override bool visit(BaseSQLTreeNode node,
									 int level)
		{
			bool continueTrav = true;
			//
			if (node.Type == 1014)
			{
				//
				// specifically look for simple list
				//
				this.parenNestingLevel = 0;
				this.listElementCount = 1;
				// Record the list node's level: a later node at this same level is a sibling of
				// the list, so traversal stops there.
				this.stopLevel = level;
				//
				// replace text if appropriate
				//  and do not continue
				//  to traverse this subtree
				//
				if (selectListReplacement != null)
				{
					//
					// create a node to hold the value
					//
					BaseSQLTreeNode new_node 
						= new BaseSQLTreeNode(1016,
						" " + selectListReplacement + " ");
					//
					// remove entire sub-tree,
					//  replace with single node
					//
					node.replaceSubTreeWithSingleNode(new_node);
					//
					continueTrav = false;
				}
			}
			else if (stopLevel == level)
			{
				continueTrav = false;
			}
			else
			{
				//
				// assumption:
				//  find every "," at the same level
				//	as the leftmost
				//
				if ((node.Value != null) &&
					(listElementCount != -1))
				{
					// Only the first character is tested, so a token such as "(+)" still shifts
					// the nesting level.
					char op = node.Value[0];
					if (op == '(')
					{
						this.parenNestingLevel++;
					}
					else if (op == ')')
					{
						this.parenNestingLevel--;
					}
					//
					if (node.Value[0] == ',' &&
						this.parenNestingLevel == 0)
					{
						// A comma at nesting level zero separates two top-level items: "a, f(b,
						// c), d" gives a count of 3.
						listElementCount++;
					}
					else
					{
						// Each collected node is stored as a pair, the zero-based element index
						// followed by the node itself.
						listElements.Add(listElementCount-1);
						listElements.Add(node);
					}
				}
			}
			return continueTrav;
		}
		//==================

	}

}
