/*
 * Gathers every parameter marker node in a tree, choosing one marker type from the dialect: 1049
 * for at-sign markers, 1050 for colon markers and 1018 otherwise. visit always returns true, so
 * the whole tree is walked. The list returned is this instance's own field.
 */
using System.Collections;

namespace MiviTra.Parser {
		
internal sealed class BaseSQLParameterProcessor : BaseSQLTreeTraversalVisitor {
	
	internal const string footprint = "$Revision:   1.9  $";
	
	private int m_paramNodeToSearch;
	private ArrayList m_paramNodes = new ArrayList();
	
	internal BaseSQLParameterProcessor(SQLDialect dialect) {
		if (BaseSQL.DialectUsesAtParameterMarkers(dialect)) {
			m_paramNodeToSearch = 1049;
		}
		else if (BaseSQL.DialectUsesColonParameterMarkers(dialect)) {
			m_paramNodeToSearch = 1050;
		}
		else {
			m_paramNodeToSearch = 1018;
		}
	}
	
	internal ArrayList getParameterNodes(BaseSQLTreeNode root) {
		BaseSQLTreeTraverser traverser = new BaseSQLTreePreOrderTraverser();
		
		traverser.setVisitor(this);
		traverser.traverse(root);

		return m_paramNodes;
	}

	override internal bool visit(BaseSQLTreeNode node, int level) {
		// Since m_paramNodeToSearch is fixed at construction, at most one branch can match for a
		// given instance.
		if (node.Type == 1018 && m_paramNodeToSearch == 1018) {
			m_paramNodes.Add(node);
		} else if (node.Type == 1049 && m_paramNodeToSearch == 1049) {
			m_paramNodes.Add(node);
		} else if (node.Type == 1050 && m_paramNodeToSearch == 1050) {
			m_paramNodes.Add(node);
		}
		
		return true;
	}
}
}
