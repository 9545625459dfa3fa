/*
 * Pairs one schema query's DbCommand with an optional ColumnMapping that CommonMetaDataCollection
 * uses to place each reader field in its output table.
 */
using System.Data.Common;

namespace MiviTra.Common {
	sealed internal class CommonCollectionQuery {
//{{{ Members
		DbCommand m_command;
		int[] m_columnMapping;
//}}}

		internal DbCommand Command {
			get {
				return m_command;
			}
			set {
				m_command = value;
			}
		}

		internal int[] ColumnMapping {
			get {
				return m_columnMapping;
			}
			set {
				m_columnMapping = value;
			}
		}
	}
}
