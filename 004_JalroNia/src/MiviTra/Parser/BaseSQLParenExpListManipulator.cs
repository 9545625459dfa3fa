/*
 * Records the elements of a parenthesised, comma-separated list. The first '(' opens the list and
 * is not recorded. Commas at depth 0 separate elements, and the ')' that brings the depth back to
 * -1 ends the walk.
 */
namespace MiviTra.Parser {

internal class BaseSQLParenExpListManipulator : BaseSQLListManipulator {
	
	internal const string footprint = "$Revision:   1.7  $";
	private int parenNestingLevel;
	private int listElementCount;
	
	internal BaseSQLParenExpListManipulator(SQLDialect dialect) : base(dialect){}

	internal int countElements(BaseSQLTreeNode root) {
		BaseSQLTreeTraverser traverser = new BaseSQLTreePreOrderTraverser();
		parenNestingLevel = -1;
		listElementCount = 0;
		traverser.setVisitor(this);
		traverser.traverse(root);
		// An empty "()" leaves the count at 1 with nothing recorded, so it is reported as 0
		// elements.
		if ((listElementCount == 1) && (listElements.Count == 0)) {
			listElementCount = 0;
		}
		return listElementCount;
	}
	
	override internal bool visit(BaseSQLTreeNode node, int level) {
		bool continueTraversing = true;
		bool addToList = true;
		if (node.Value != null) {
			char token = node.Value[0];
			if (token == '(') {
				parenNestingLevel++;
				if (listElementCount == 0) {
					addToList = false;
					listElementCount = 1;
				}
			} else if (token == ')') {
				parenNestingLevel--;
				// For example, in "(a, f(b, c))" the inner parentheses only move between depths 0
				// and 1, so only the final ')' stops the walk, giving 2 elements.
				if (parenNestingLevel == -1) {
					addToList = false;
					continueTraversing = false;
				}
			} else if (parenNestingLevel == 0) {
				if (token == ',') {
					addToList = false;
					listElementCount++;
				}
			}
			if (listElementCount > 0) {
				if (addToList) {
					listElements.Add((listElementCount-1));
					listElements.Add(node);
				}
			}
		}
		return continueTraversing;
	}
}
}
