using System.Data;
using System.Data.Common;

namespace Sybase.Client
{
	/// <summary>
	/// Raised by SybaseDataAdapter before a row's command runs.
	/// </summary>
	public sealed class SybaseRowUpdatingEventArgs : RowUpdatingEventArgs
	{
		public SybaseRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}

		public new SybaseCommand Command
		{
			get { return (SybaseCommand)base.Command; }
			set { base.Command = value; }
		}
	}
}
