using System.Data;
using Database.Common;
using MiviTra.Parser;

namespace Sybase.Client
{
	/// <summary>
	/// The queueing and grouping half of BatchCommand.
	/// </summary>
	internal sealed partial class BatchCommand
	{
		/// <summary>
		/// Queues a copy of the command: its text parsed for its markers ('?' in ANSI parameter
		/// mode, @names otherwise) and its parameters. A procedure or a command with output
		/// parameters is sent alone, as the command itself would send it.
		/// </summary>
		internal int AddCommand(SybaseCommand command)
		{
			CommonSslMode mode = command.Connection.ParameterMode;
			bool output = command.CommandType == CommandType.StoredProcedure;
			foreach (SybaseParameter parameter in command.Parameters)
			{
				output |= parameter.IsOutput || parameter.IsReturn;
			}
			BaseSQL parser = new BaseSQL(command.CommandText, BaseSQL.PROCESS_PARAMS, '"', false, null,
				mode == CommonSslMode.Mode0 ? SQLDialect.Ansi : SQLDialect.Sybase);
			Items.Add(new BatchItem(command, command.BuildCommandText(), false, parser, Items.Count, mode, output));
			return Items.Count - 1;
		}

		/// <summary>
		/// The number of queued items sent together from the current one: an item with output
		/// parameters goes alone, the others go with the items after them up to the next one that
		/// has output.
		/// </summary>
		private int CountBatchCommands()
		{
			if (Items[current].HasOutput)
			{
				return 1;
			}
			int count = 1;
			while (current + count < Items.Count && !Items[current + count].HasOutput)
			{
				count++;
			}
			return count;
		}
	}
}
