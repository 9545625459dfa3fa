using MiviTra.Common;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// The insert of a bulk copy's row writer (DB2BulkCopy.DrdaRowWriter): the prepared INSERT
	/// command with one parameter per mapped column, each WriteRow sending the data source's
	/// current row.
	/// </summary>
	internal sealed class DrdaInsertStatement
	{
		private readonly DB2Command command;
		private readonly DataSourceBase data;
		private readonly int[] ordinals;

		/// <param name="ordinals">Per parameter, the source column it takes.</param>
		internal DrdaInsertStatement(DB2Command command, DataSourceBase data, int[] ordinals)
		{
			this.command = command;
			this.data = data;
			this.ordinals = ordinals;
		}

		internal void WriteRow()
		{
			for (int index = 0; index < ordinals.Length; index++)
			{
				command.Parameters[index].Value = data.GetValue(ordinals[index]);
			}
			command.ExecuteNonQuery();
		}
	}
}
