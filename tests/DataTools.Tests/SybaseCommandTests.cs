using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using JalroNia.VisualStudio.DataTools.Common;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Shell.Interop;
using Xunit;

namespace DataTools.Tests
{
	[Collection("Display")]
	public class SybaseCommandTests
	{
		static readonly Guid CommandSet = CommonDataViewCommands.guidVSPackageBasedProviderCmdSet;
		readonly SybaseServer server;

		public SybaseCommandTests(SybaseServer server)
		{
			this.server = server;
		}

		/// <summary>Server Explorer's tree: counts the refreshes the commands ask of it.</summary>
		sealed class Hierarchy : IVsUIHierarchy
		{
			internal int Refreshed;

			public int ExecCommand(uint itemid, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
			{
				Refreshed++;
				return 0;
			}
		}

		internal static DataTable Query(DataConnection connection, string sql)
		{
			DbCommand command = ((DbConnection)connection.ConnectionSupport.ProviderObject).CreateCommand();
			command.CommandText = sql;
			DataTable table = new DataTable();
			using (DbDataReader reader = command.ExecuteReader())
			{
				table.Load(reader);
			}
			return table;
		}

		/// <summary>
		/// On a table's node the commands open the Add/Open/Edit Table, Add View and Performance
		/// Tuning wizards, Copy Definition creates the copy, and Drop (answered Yes) drops it.
		/// </summary>
		[Fact]
		public void TableCommandsReachTheirWizardsAndStatements()
		{
			DataConnection connection = server.Open("commands");
			Query(connection, "create table orders (id int not null, customer varchar(40) null, constraint orders_pk primary key (id))");
			Hierarchy tree = new Hierarchy();
			Dictionary<int, object[]> nodes = new Dictionary<int, object[]> { { 1, new object[] { "commands", "dbo", "orders" } }, { 2, new object[] { "commands", "dbo", "orders_2" } } };
			CommonDataViewCommandHandler commands = new CommonDataViewCommandHandler();
			commands.DataViewHierarchyAccessor = new DataViewHierarchyAccessor(connection, nodes, tree);
			using (Windows windows = new Windows())
			{
				foreach (int command in new[] { CommonDataViewCommands.cmdidCreateTable, CommonDataViewCommands.cmdidOpenDefinition, CommonDataViewCommands.cmdidUpdateDefinition,
					CommonDataViewCommands.cmdidAddNewView, CommonDataViewCommands.cmdidPerformanceTuning, CommonDataViewCommands.cmdidCopyDefinition })
				{
					commands.ExecuteCommand(1, new OleCommand(CommandSet, command), OleCommandExecutionOption.DoDefault, null);
				}
				Assert.Equal(new[] { "AddTableWizard", "AddTableWizard", "AddTableWizard", "AddViewWizard", "PerformanceTuningWizard" }, windows.Opened);
			}
			Assert.Equal(1, tree.Refreshed);
			Assert.Equal(new[] { "id", "customer" }, Columns(connection, "orders_2"));

			using (Windows windows = new Windows(Windows.Answer(DialogResult.Yes)))
			{
				commands.ExecuteCommand(2, new OleCommand(CommandSet, CommonDataViewCommands.cmdidDropTable), OleCommandExecutionOption.DoDefault, null);
			}
			Assert.Empty(Columns(connection, "orders_2"));
			Assert.Null(commands.DataViewHierarchyAccessor.GetObjectIdentifier(2));
			connection.Close();
		}

		internal static List<string> Columns(DataConnection connection, string table)
		{
			List<string> names = new List<string>();
			foreach (DataRow row in ((DbConnection)connection.ConnectionSupport.ProviderObject).GetSchema("Columns", new[] { null, null, table }).Rows)
			{
				names.Add((string)row["COLUMN_NAME"]);
			}
			return names;
		}
	}
}
