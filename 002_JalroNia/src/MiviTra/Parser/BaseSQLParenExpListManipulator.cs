namespace MiviTra.Parser
{
	/// <summary>
	/// Counts and collects the elements of a parenthesized expression list.
	/// </summary>
	internal class BaseSQLParenExpListManipulator : BaseSQLListManipulator
	{
		internal const string footprint = "$Revision:   1.6  $";

		private int parenNestingLevel;
		private int listElementCount;

		internal int countElements(BaseSQLTreeNode root)
		{
			BaseSQLTreePreOrderTraverser thePreOrderTraverser = 
				new BaseSQLTreePreOrderTraverser();
			// Starts at -1 so the outermost "(" brings the level to 0, the depth at which commas
			// separate elements.
			parenNestingLevel = -1;
			listElementCount = 0;
			thePreOrderTraverser.setVisitor(this);
			thePreOrderTraverser.traverse(root);
			
			// "()" sets the count to 1 but saves no node, so an empty list reports 0 elements.
			if ((listElementCount == 1)
				&& (listElements.Count == 0))
				listElementCount = 0;
			return listElementCount;
		}

		public BaseSQLParenExpListManipulator()
		{
		}

		internal override bool visit(BaseSQLTreeNode node, int level)
		{
			bool keepVisiting = true;
			bool saveThisNode = true;

			if (node.Value != null)
			{
				char firstNodeToken = node.Value[0];
				if (firstNodeToken == '(')
				{
					parenNestingLevel++;
					if (listElementCount == 0)
					{
						//Outermost set of matching parentheseis -
						//these parentheses are not really part of the list
						saveThisNode=false;
						listElementCount = 1;
					}
				}
				else if (firstNodeToken == ')')
				{
					parenNestingLevel--;
					// Back at -1 means the outermost ")" has been reached, which ends the list.
					if (parenNestingLevel == -1)
					{
						//Outermost set of matching parentheseis -
						//these parentheses are not really part of the list
						saveThisNode=false;
						keepVisiting=false;
					}
				}
				else if ((parenNestingLevel == 0)
					&& (firstNodeToken == ','))
				{
					saveThisNode=false;
					listElementCount++;
				}
				
				if (listElementCount>0)
				{
					if (saveThisNode == true)
					{
						// Each saved node is stored as a pair: its zero-based element index, then
						// the node. For example, in "(a, b)" a is saved under 0 and b under 1.
						listElements.Add(listElementCount - 1);
						listElements.Add(node);
					}
				}
			}

			return keepVisiting;
		}

	}

}
