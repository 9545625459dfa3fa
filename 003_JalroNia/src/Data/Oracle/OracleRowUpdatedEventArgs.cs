using System.Data;
using System.Data.Common;

namespace JalroNia.Oracle
{
	/// <summary>
	/// The data of <see cref="OracleDataAdapter.RowUpdated"/>: the row and the command that
	/// updated it.
	/// </summary>
	public sealed class OracleRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		public OracleRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}

		/// <summary>The command that updated the row.</summary>
		public new OracleCommand Command
		{
			get { return (OracleCommand)base.Command; }
		}
	}
}
