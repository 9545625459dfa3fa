using System.Data;
using System.Data.Common;

namespace JalroNia.SQLServer
{
	/// <summary>
	/// The RowUpdated event of SQLServerDataAdapter: the row and the command that sent it.
	/// </summary>
	public sealed class SQLServerRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		public SQLServerRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}

		public new SQLServerCommand Command
		{
			get { return (SQLServerCommand)base.Command; }
		}
	}
}
