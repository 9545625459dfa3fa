/*
 * Collects the values of the nodes nested below the first FROM keyword node in a pre-order walk,
 * so callers can read them by ordinal. Nodes with no value, of type 1020 or starting with ';' are
 * skipped. If a second FROM is reached first, the list is cleared, the walk stops and the count
 * becomes zero.
 */
namespace MiviTra.Parser {

internal class BaseSQLFromSpecificationGenerator : BaseSQLTreeTraversalVisitor {
				
	internal const string footprint = "$Revision:   1.6  $";
	private int fromLevel;
	private System.Collections.ArrayList objectsInSpecification;
	
	internal void generate(BaseSQLTreeNode rootNode) {
		BaseSQLTreeTraverser traverser = new BaseSQLTreePreOrderTraverser();
		fromLevel = 0;
		traverser.setVisitor(this);
		traverser.traverse(rootNode);
	}
	
	internal int getSpecificationObjectCount() {
		int count = 0;
		if (objectsInSpecification != null) {
			count = objectsInSpecification.Count;
		} 
		return count;
	}
	
	internal string getSpecificationObject(int ordinal) {
		return((string)objectsInSpecification[ordinal]);
	}
	
	override internal bool visit(BaseSQLTreeNode node, int level) {
		bool continueTraversing = true;
		if ((node.Value != null) && (node.Type != 1020) && (node.Value[0] != ';')) {
			if(node.equalsIgnoreCase("FROM")) {
				if (objectsInSpecification == null) {
					objectsInSpecification = new System.Collections.ArrayList();
					fromLevel = level;
				} else {
					objectsInSpecification = null;
					continueTraversing = false;
				}
			} else if (objectsInSpecification != null) {
				// The clause ends at the first later node no deeper than the FROM node. For
				// example, with FROM at level 2, its level-3 descendants are collected and the
				// next level-2 node stops the walk.
				if (level <= fromLevel) {
					continueTraversing = false;
				} else {
					objectsInSpecification.Add(node.Value);
				}				
			}
		}	
		return continueTraversing;
	}
}
}
