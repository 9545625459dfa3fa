using System.Data;
using System.Data.Common;

namespace JalroNia.SQLServer
{
	/// <summary>
	/// The RowUpdating event of SQLServerDataAdapter: the row and the command about to send it.
	/// </summary>
	public sealed class SQLServerRowUpdatingEventArgs : RowUpdatingEventArgs
	{
		public SQLServerRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}

		public new SQLServerCommand Command
		{
			get { return (SQLServerCommand)base.Command; }
			set { base.Command = value; }
		}
	}
}
