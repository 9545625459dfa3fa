namespace MiviTra.Common {
	using System;
	using System.Text;
	using MiviTra.Parser;

	/// <summary>
	/// Base of the providers' escape translators. The parser asks getTranslationNeeded how to
	/// treat each escape type; BaseSQLEscapeProcessor then hands every escape node that was kept
	/// for translation to translateEscape and puts getTranslation (and, for an outer join,
	/// getNewWhere) into the statement in its place.
	/// </summary>
	internal abstract class CommonEscapeTranslator {
		private string m_translation;
		private string m_newWhere;
		private int m_rowSetSize = -1;
		private object m_command;

		/// <summary>
		/// The provider's command the translated statement belongs to; set by the command.
		/// </summary>
		internal object Command {
			get { return m_command; }
			set { m_command = value; }
		}

		/// <summary>
		/// The value of a {x rowsetsize n} escape, or -1 when the statement has none.
		/// </summary>
		internal int RowSetSize {
			get { return m_rowSetSize; }
		}

		internal abstract int getTranslationNeeded(int escapeType);

		internal abstract string translateCallEscape(CommonCallEscape callEscape);

		internal abstract string translateTimestampEscape(CommonTimestampEscape timestampEscape);

		internal abstract string translateFunctionEscape(CommonFunctionEscape functionEscape);

		/// <summary>
		/// Marks one outer-join condition in the server's own syntax; outerJoinType is the join
		/// node type (CommonJoinEscape.NODE_*_OUTER_JOIN_OP). The base leaves it unchanged.
		/// </summary>
		internal virtual void insertOuterJoinOperator(StringBuilder joinCondition, int outerJoinType) {
		}

		/// <summary>
		/// Translates one escape. An outer join becomes the list of its tables, and its join
		/// conditions (marked by insertOuterJoinOperator) go into the WHERE clause: whereClause is
		/// the statement's WHERE text, or null when it has none.
		/// </summary>
		internal void translateEscape(BaseSQLTreeNode escapeNode, string whereClause) {
			m_translation = null;
			m_newWhere = null;
			switch (escapeNode.Type) {
				case CommonEscape.DATE:
				case CommonEscape.TIME:
				case CommonEscape.TIMESTAMP:
					m_translation = translateTimestampEscape(new CommonTimestampEscape(escapeNode));
					break;
				case CommonEscape.FUNCTION:
					m_translation = translateFunctionEscape(new CommonFunctionEscape(escapeNode));
					break;
				case CommonEscape.CALL_PROCEDURE:
				case CommonEscape.CALL_FUNCTION:
					m_translation = translateCallEscape(new CommonCallEscape(escapeNode));
					break;
				case CommonEscape.OUTER_JOIN:
					translateOuterJoin(new CommonJoinEscape(escapeNode), whereClause);
					break;
				case CommonEscape.EXTENSION:
					CommonExtensionEscape extension = new CommonExtensionEscape(escapeNode);
					if (CommonExtensionEscape.validateExtensionName(extension.ExtensionName)) {
						m_rowSetSize = Int32.Parse(extension.ExtensionValue.Trim());
					}
					m_translation = String.Empty;
					break;
				default:
					// {escape 'c'} and the like: the text inside the braces is the SQL
					m_translation = new BaseSQLStringGenerator().generateSQL(escapeNode, false).Trim().TrimStart('{').TrimEnd('}').Trim();
					break;
			}
		}

		private void translateOuterJoin(CommonJoinEscape join, string whereClause) {
			StringBuilder tables = new StringBuilder();
			while (join.moveToNextTableReference()) {
				if (tables.Length > 0) {
					tables.Append(", ");
				}
				tables.Append(join.getCurrentTableName());
				string correlationName = join.getCurrentCorrelationName();
				if (correlationName != null) {
					tables.Append(' ').Append(correlationName);
				}
			}
			StringBuilder conditions = new StringBuilder();
			while (join.moveToNextOuterJoin()) {
				StringBuilder condition = new StringBuilder(join.getCurrentSearchCondition());
				insertOuterJoinOperator(condition, join.getCurrentJoinOperator());
				if (conditions.Length > 0) {
					conditions.Append(" AND ");
				}
				conditions.Append(condition.ToString());
			}
			if (whereClause == null) {
				m_translation = tables.ToString() + " WHERE " + conditions.ToString();
			}
			else {
				// the WHERE text may start with its keyword, which must stay in front
				string condition = whereClause.Trim();
				string keyword = String.Empty;
				if (condition.Length > 5 && String.Compare(condition, 0, "WHERE", 0, 5, true) == 0 && BaseSQLScanner.isWhiteSpace(condition[5])) {
					keyword = "WHERE ";
					condition = condition.Substring(5).Trim();
				}
				m_translation = tables.ToString();
				m_newWhere = keyword + "(" + conditions.ToString() + ") AND (" + condition + ")";
			}
		}

		internal string getTranslation() {
			return m_translation;
		}

		internal string getNewWhere() {
			return m_newWhere;
		}
	}
}
