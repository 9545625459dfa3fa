using System.Data;
using System.Data.Common;

namespace Sybase.Client
{
	/// <summary>
	/// Raised by SybaseDataAdapter after a row's command ran.
	/// </summary>
	public sealed class SybaseRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		public SybaseRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}

		public new SybaseCommand Command
		{
			get { return (SybaseCommand)base.Command; }
		}
	}
}
