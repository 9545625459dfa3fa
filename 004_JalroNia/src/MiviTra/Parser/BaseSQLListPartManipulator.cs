/*
 * Splits the list under the first type 1014 node into comma-separated elements and records each
 * node with its element index in the inherited pair list. Only commas at parenthesis depth 0 start
 * a new element, and the walk stops at the next node on the 1014 node's level. replaceSelectList
 * instead swaps that node's subtree for one type 1016 node holding the space-padded replacement
 * text.
 */
namespace MiviTra.Parser {

internal class BaseSQLListPartManipulator : BaseSQLListManipulator {
	internal const string footprint = "$Revision:   1.8  $";
	private int listElementCount;
	private int parenNestingLevel;
	private int stopLevel;
	private string selectListReplacement;
	
	internal BaseSQLListPartManipulator(SQLDialect dialect) : base (dialect){}
	internal void replaceSelectList(BaseSQLTreeNode root, string replacement) {
		selectListReplacement = replacement;
		BaseSQLTreeTraverser traverser = new BaseSQLTreePreOrderTraverser();
		parenNestingLevel = -1;
		listElementCount = 0;
		stopLevel = -1;
		traverser.setVisitor(this);
		traverser.traverse(root);
	}
	
	internal int countElements(BaseSQLTreeNode root) {
		BaseSQLTreeTraverser traverser = new BaseSQLTreePreOrderTraverser();
		parenNestingLevel = -1;
		listElementCount = 0;
		stopLevel = -1;
		traverser.setVisitor(this);
		traverser.traverse(root);
		return listElementCount;
	}
	
	override internal bool visit(BaseSQLTreeNode node, int level) {
		bool continueTraversing = true;
		if (node.Type == 1014) {
			parenNestingLevel = 0;
			listElementCount = 1;
			stopLevel = level;
			if (selectListReplacement != null) {
				BaseSQLTreeNode replacementNode = new BaseSQLTreeNode(1016, " " + selectListReplacement + " ");
				node.replaceSubTreeWithSingleNode(replacementNode);
				return false;
			}
		} else if (stopLevel == level) {
			continueTraversing = false;
		} else if ((node.Value != null)  && (listElementCount != -1)) {
			char token = node.Value[0];
			if (token == '(') {
				parenNestingLevel++;
			} else if (token == ')') {
				parenNestingLevel--;
			}
			// For example, "a , f ( x , y )" gives two elements: the inner comma is at depth 1, so
			// it is kept as part of element 1 along with the parentheses.
			if ((node.Value[0] == ',') && (parenNestingLevel == 0)) {
				listElementCount++;
			} else {
				listElements.Add((listElementCount-1));
				listElements.Add(node);
			}
		}
		return continueTraversing;
	}
}
}
