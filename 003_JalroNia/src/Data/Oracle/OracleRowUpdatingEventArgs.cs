using System.Data;
using System.Data.Common;

namespace JalroNia.Oracle
{
	/// <summary>
	/// The data of <see cref="OracleDataAdapter.RowUpdating"/>: the row and the command about
	/// to update it.
	/// </summary>
	public sealed class OracleRowUpdatingEventArgs : RowUpdatingEventArgs
	{
		public OracleRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}

		/// <summary>The command that updates the row.</summary>
		public new OracleCommand Command
		{
			get { return (OracleCommand)base.Command; }
			set { base.Command = value; }
		}
	}
}
