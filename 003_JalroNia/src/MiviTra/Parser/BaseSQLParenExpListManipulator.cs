namespace MiviTra.Parser
{
	/// <summary>
	/// internal class BaseSQLParenExpListManipulator : BaseSQLListManipulator
	/// </summary>
	internal class BaseSQLParenExpListManipulator:
		BaseSQLListManipulator
	{
		internal const string footprint = "$Revision:   1.6  $";
		private int parenNestingLevel;
		private int listElementCount = 0;

		//=================

		internal int countElements(BaseSQLTreeNode root)
		{
			//
			BaseSQLTreePreOrderTraverser traverser = new BaseSQLTreePreOrderTraverser();
			//
			this.parenNestingLevel = -1;
			// Starting at -1 makes the opening '(' bring the level to 0, where top-level commas
			// are counted.
			this.listElementCount = 0;
			//
			traverser.setVisitor(this);
			traverser.traverse(root);

			// The first '(' sets listElementCount to 1.
			// If no list element was collected after it,
			// the list is empty and the count is 0.
			if (listElementCount == 1 && listElements.Count == 0)
				listElementCount = 0;

			return listElementCount;
		}

		//=================

		internal override bool visit(BaseSQLTreeNode node,
									 int level)
		{
			bool continueTrav = true;
			bool opFound = true;
			//
			// special handling to watch paren nesting level
			//
			if (node.Value != null)
			{
				//
				char op = node.Value[0];
				//
				if (op == '(')
				{
					this.parenNestingLevel++;
					//
					// the first '(' starts the list,
					// so it counts as the first element
					//
					if (listElementCount == 0)
					{
						// The opening '(' is not itself stored as a list element.
						opFound = false;
						listElementCount = 1;
					}
				}
				else if (op == ')')
				{
					this.parenNestingLevel--;
					//
					// when we found the closing ')' we should stop
					// and return false for the tree traversal
					//
					if (parenNestingLevel == -1)
					{
						// The matching ')' ends the list; its level returns to -1, and the
						// remaining tree is skipped.
						opFound = false;
						continueTrav = false;
					}
				}
				else if ((this.parenNestingLevel == 0) &&
						 (op == ','))
				{
					opFound = false;
					// Nested commas, as in "(a, f(b, c))", are at level 1 or deeper and are stored
					// as element content rather than counted.
					listElementCount++;
				}
				//
				if (listElementCount > 0) 		              
				{
					// Nodes before the opening '(' are skipped because the count is still 0 there.
					if (opFound == true)
					{
						listElements.Add(listElementCount-1);
						listElements.Add(node);
					}
				}
			}
			return continueTrav;
		}
	}
}
