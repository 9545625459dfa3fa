/*
 * Base for visitors that record the elements of an SQL list and then read or rewrite them by
 * zero-based element index. listElements is a flat sequence of pairs, each a boxed int index
 * followed by its node, which subclasses fill during their own visit. The readers scan these pairs
 * and return null rather than an empty list when nothing matches. setElement parses a new value
 * and splices it into the tree in place of one element's nodes.
 */
using System.Collections;

namespace MiviTra.Parser {

internal class BaseSQLListManipulator : BaseSQLTreeTraversalVisitor {
	
	internal const string footprint = "$Revision:   1.10  $";
	//stores a list of list index-listelement pairs	
	protected ArrayList listElements;
	private SQLDialect m_dialect;
	
	internal BaseSQLListManipulator(SQLDialect dialect){
		m_dialect = dialect;
		listElements = new ArrayList();
	}
	
	internal ArrayList getElement(int index) {
		ArrayList valueList = new ArrayList();
		
		int count = listElements.Count;
		for(int i=0; i<count; i++) {
			int listIndex = (int)listElements[i];
			// The extra increment steps onto the node half of the pair, and the loop's own
			// increment then reaches the next index. For example, [0, A, 1, B, 1, C] with index 1
			// yields the values of B and C.
			i++;
			BaseSQLTreeNode elementNode = (BaseSQLTreeNode)listElements[i];
			if (listIndex == index) {
				valueList.Add(elementNode.Value);
			}
		}
		// A null result means no element has this index.
		if (valueList.Count == 0) {
			valueList = null;
		}
		return valueList;
	}
	
	internal ArrayList getElementNodes(int index) {
		ArrayList nodeList = null;
		int count = listElements.Count;
		nodeList = new ArrayList();
		for (int i=0; i<count; i++) {
			int listIndex = (int)listElements[i];
			i++;
			BaseSQLTreeNode elementNode = (BaseSQLTreeNode)listElements[i];
			if (listIndex == index) {
				nodeList.Add(elementNode);
			}
		}
		if (nodeList.Count == 0) {
			nodeList = null;
		}
		return nodeList;
	}
	
	// Replace the last element corresponding to 'index'  with 'newValue'. 
	// If there're existing elements at same index, the other ones are removed.
	internal void setElement(int index, string newValue) {
		BaseSQLTreeNode nodeMatched = null;
		BaseSQLTreeNode nodeSelectListMatched = null;
		int count = listElements.Count;
		for (int i=0; i<count; i++) {
			int listIndex = (int)listElements[i];
			i++;
			BaseSQLTreeNode elementNode = (BaseSQLTreeNode)listElements[i];
			if (listIndex == index) {
				// The span starts at the first matching node with non-blank text, so leading
				// whitespace nodes stay where they are, while nodeMatched ends up as the last
				// match.
				if (nodeSelectListMatched == null && elementNode.Value.Trim().Length != 0) {
					nodeSelectListMatched = elementNode;
				}
				nodeMatched = elementNode;
			}
		}

		if(nodeMatched!=null){
			BaseSQLParser parser = new BaseSQLParser(null, 1, false, m_dialect);
			parser.setUp(null);
			
			BaseSQLTreeNode newNode;
			newNode = parser.parse(newValue, '"');

			// The nodes from the first non-blank match through the last match are swapped for the
			// newly parsed subtree under the first one's parent.
			nodeSelectListMatched.getParent().replaceRange(nodeSelectListMatched, nodeMatched, newNode);
		}

	}
	override internal bool visit(BaseSQLTreeNode node, int level) {
		return true;
	}
}
}
