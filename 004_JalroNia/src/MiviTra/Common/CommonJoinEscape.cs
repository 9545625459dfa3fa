/*
 * Walks the parse tree of an outer-join escape and reports its joins and table references one at a
 * time. The constructor fixes ojRoot at the third child of the escape root. moveToNextOuterJoin
 * and moveToNextTableReference are separate forward-only cursors, each with its own position and
 * first-call flag. Both write joinOperator, so getCurrentJoinOperator reflects whichever cursor
 * moved last. The getCurrent methods turn the current nodes back into SQL text through the base
 * class's generator and return null on any generation error.
 */
using System;
using MiviTra.Parser;
using System.Text;		// for StringBuilder

namespace MiviTra.Common {
	internal class CommonJoinEscape : CommonEscape {

//{{{ Constants & members
		internal const string footprint = "$Revision:   1.2  $";

		/// <summary>
		/// Node type codes compared with BaseSQLTreeNode.Type to tell join operators apart from
		/// table names and the closing parenthesis.
		/// </summary>
		internal const int NODE_RIGHT_OUTER_JOIN_OP = 1036;
		internal const int NODE_FULL_OUTER_JOIN_OP = 1037;
		internal const int NODE_LEFT_OUTER_JOIN_OP = 1035;

		private const int NODE_TABLE_NAME = 1023;
		private const int OJ_TABLE_REFERENCE_RIGHT_PAREN = 1038;


		private BaseSQLTreeNode ojRoot;
		private BaseSQLTreeNode ojCursor;
		private BaseSQLTreeNode trCursor;

		private int joinOperator;
		private BaseSQLTreeNode currentSearchConditionNode;
		private BaseSQLTreeNode currentTableNameNode;

		/// <summary>
		/// Each cursor sets itself up on its first call; no member resets these flags.
		/// </summary>
		bool firstOuterJoinRequest = true;
		bool firstTableReferenceRequest = true;
//}}}

//{{{ Constructors
		internal CommonJoinEscape(BaseSQLTreeNode escapeRoot) : base(escapeRoot) {
			ojRoot = escapeRoot.leftMostChild();
			ojRoot = ojRoot.getRightSibling();
			ojRoot = ojRoot.getRightSibling();
		}
//}}}

		internal bool moveToNextOuterJoin() {
			bool fRetVal = true;
			if (firstOuterJoinRequest) {
				ojCursor = ojRoot;
				// On the first call, descend through nested join operators, each time to the
				// operator's third child, so joins are reported from the innermost outward.
				while (isJoinOperator(ojCursor.Type)) {
					ojCursor = ojCursor.leftMostChild();
					ojCursor = ojCursor.getRightSibling();
					ojCursor = ojCursor.getRightSibling();
				}
				firstOuterJoinRequest = false;
			}

			ojCursor = ojCursor.getRightSibling();

			// A right sibling with text "}" means the walk has passed the outermost join.
			if (ojCursor.Value.Equals("}")) {
				fRetVal = false;
			}

			if (fRetVal) {
				currentSearchConditionNode = ojCursor.getRightSibling();
				// The sibling after this one is the join's search condition. The cursor then
				// climbs to the join node, so the next call continues from that node's own right
				// sibling.
				ojCursor = ojCursor.getParent();
				joinOperator = ojCursor.Type;
			}
			else {
				currentSearchConditionNode = null;
				joinOperator = 1016;
				fRetVal = false;
			}
			return fRetVal;
		}

		internal bool moveToNextTableReference() {
			bool fRetVal = true;
			if (firstTableReferenceRequest) {
				trCursor = ojRoot;
				joinOperator = trCursor.Type;
				trCursor = trCursor.leftMostChild();
				currentTableNameNode = trCursor;
				firstTableReferenceRequest = false;
			}
			else {
				// Later calls skip two siblings. The node reached is a table name, a nested join
				// whose first child becomes current, or the closing parenthesis, which ends the
				// walk.
				trCursor = trCursor.getRightSibling();
				trCursor = trCursor.getRightSibling();

				if (trCursor.Type == NODE_TABLE_NAME) {
					currentTableNameNode = trCursor;
				}
				else if (isJoinOperator(trCursor.Type)) {
					trCursor = trCursor.leftMostChild();
					currentTableNameNode = trCursor;
				}
				else if (trCursor.Type == OJ_TABLE_REFERENCE_RIGHT_PAREN){
					fRetVal = false;
					currentTableNameNode = null; 
				}
			}
			return fRetVal;
		}

		private bool isJoinOperator(int op) {
			return (NODE_LEFT_OUTER_JOIN_OP == op ||
				NODE_RIGHT_OUTER_JOIN_OP == op ||
				NODE_FULL_OUTER_JOIN_OP == op);
		}

		internal string getCurrentSearchCondition() {
			if (currentSearchConditionNode == null) {
				return null;
			}

			try {
				return generator.generateSQL(currentSearchConditionNode, false);
			} catch (Exception) {
				return null;
			}
		}

		internal int getCurrentJoinOperator() {
			return joinOperator;
		}

		internal string getCurrentTableName() {
			BaseSQLTreeNode tmp = currentTableNameNode.leftMostChild();

			try {
				return generator.generateSQL(tmp, false);
			} catch (Exception) {
				return null;
			}
		}

		internal string getCurrentCorrelationName() {
			// The correlation name is the second child of the table-reference node; if that child
			// is absent, the result is null.
			BaseSQLTreeNode tmp = currentTableNameNode.leftMostChild();
			tmp = tmp.getRightSibling();

			if (tmp == null) {
				return null;
			}

			try {
				return generator.generateSQL(tmp, false);
			} catch (Exception) {
				return null;
			}
		}
	}


}
