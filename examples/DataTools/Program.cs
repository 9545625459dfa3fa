// Example host for JalroNia.VisualStudio.DataTools: it does what Visual Studio does with the
// package and no more. It loads the package, sites it (which registers the four provider object
// factories), asks each factory for the objects Visual Studio asks for, and opens the windows:
// the Performance Tuning wizard from the Data menu command; with a provider connection given on
// the command line, that provider's connection page and prompt dialog, the tables and columns of
// the database, and the Server Explorer commands. Each window closes itself after two seconds.
//
//   xvfb-run -a mono DataToolsHost.exe                      package, factories, Tuning wizard
//   xvfb-run -a mono DataToolsHost.exe DB2 "Host=...;..."   and the DB2 connection's windows
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Shell;

namespace DataToolsHost
{
	static class Program
	{
		const string Tools = "JalroNia.VisualStudio.DataTools.";
		static readonly Guid CommandSet = new Guid("00B01FE6-6D40-4378-BB74-D7C49172EE32");
		static Assembly package;

		[STAThread]
		static int Main(string[] args)
		{
			package = Assembly.Load("JalroNia.VisualStudio.DataTools");
			ServiceContainer shell = new ServiceContainer();
			shell.AddService(typeof(IServiceContainer), shell);
			OleMenuCommandService menus = new OleMenuCommandService(shell);
			shell.AddService(typeof(IMenuCommandService), menus);

			// The shell creates the package from its registered class and sites it.
			Package dataPackage = (Package)Activator.CreateInstance(package.GetType(Tools + "Common.DataPackage"), true);
			dataPackage.SetSite(shell);

			Dictionary<string, DataProviderObjectFactory> factories = new Dictionary<string, DataProviderObjectFactory>();
			foreach (string provider in new[] { "DB2", "Oracle", "SQLServer", "Sybase" })
			{
				DataProviderObjectFactory factory = (DataProviderObjectFactory)shell.GetService(package.GetType(Tools + provider + "." + provider + "DataProviderObjectFactory"));
				factories[provider] = factory;
				Console.WriteLine("{0}: {1}, {2}, {3}", factory.GetType().Name,
					factory.CreateObject(typeof(DataConnectionSupport)).GetType().Name,
					factory.CreateObject(typeof(DataConnectionUIControl)).GetType().Name,
					factory.CreateObject(typeof(DataConnectionPromptDialog)).GetType().Name);
			}

			// Data menu: Performance Tuning wizard (command 0x120).
			CloseSoon();
			menus.GlobalInvoke(new CommandID(CommandSet, 288));

			if (args.Length == 2)
			{
				ShowConnection(factories[args[0]], args[1]);
			}
			return 0;
		}

		/// <summary>
		/// The Add Connection dialog's page and the prompt dialog for the connection string, the
		/// tables and columns of the database, and the Server Explorer commands on the first table.
		/// </summary>
		static void ShowConnection(DataProviderObjectFactory factory, string connectionString)
		{
			DataConnectionUIControl page = (DataConnectionUIControl)factory.CreateObject(typeof(DataConnectionUIControl));
			page.ConnectionProperties = (DataConnectionProperties)factory.CreateObject(typeof(DataConnectionProperties));
			page.ConnectionProperties.Parse(connectionString);
			page.LoadProperties();
			Form addConnection = new Form();
			addConnection.Controls.Add(page);
			CloseSoon();
			addConnection.ShowDialog();
			Console.WriteLine("connection page: " + page.ConnectionProperties.ToFullString());

			DataConnection connection = new DataConnection(factory, connectionString);
			DataConnectionPromptDialog prompt = (DataConnectionPromptDialog)factory.CreateObject(typeof(DataConnectionPromptDialog));
			prompt.ConnectionSupport = connection.ConnectionSupport;
			CloseSoon();
			prompt.ShowDialog();
			Console.WriteLine("prompt dialog: " + connection.ConnectionSupport.ConnectionString);

			try
			{
				connection.Open();
			}
			catch (InvalidOperationException e)
			{
				// The provider's licence check is in force for the host as for any program.
				Console.WriteLine("connection refused: " + e.Message);
				return;
			}
			DataObjectSupport objects = (DataObjectSupport)connection.GetService(typeof(DataObjectSupport));
			List<object[]> tables = new List<object[]>();
			// An Oracle table's node is named by its schema and name, the others' by their catalog too.
			string[] parts = factory.GetType().Name.StartsWith("Oracle") ? new[] { "TABLE_SCHEMA", "TABLE_NAME" } : new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" };
			using (DataReader reader = objects.EnumerateObjects(connection, "Table", null))
			{
				while (reader.Read())
				{
					object[] identifier = Array.ConvertAll(parts, reader.GetItem);
					tables.Add(identifier);
					Console.WriteLine("table " + String.Join(".", Array.ConvertAll(identifier, Convert.ToString)));
				}
			}
			using (DataReader reader = objects.EnumerateObjects(connection, "Column", null))
			{
				while (reader.Read())
				{
					Console.WriteLine("column {0}.{1}", reader.GetItem("TABLE_NAME"), reader.GetItem("COLUMN_NAME"));
				}
			}

			// Server Explorer: the commands on the first table's node (item 1).
			Dictionary<int, object[]> nodes = new Dictionary<int, object[]>();
			if (tables.Count > 0)
			{
				nodes[1] = tables[0];
			}
			DataViewCommandHandler commands = (DataViewCommandHandler)Activator.CreateInstance(package.GetType(Tools + "Common.CommonDataViewCommandHandler"), true);
			commands.DataViewHierarchyAccessor = new DataViewHierarchyAccessor(connection, nodes, null);
			foreach (int command in new[] { 0x100, 0x107, 0x109, 0x110, 0x105 })
			{
				CloseSoon();
				commands.ExecuteCommand(1, new OleCommand(CommandSet, command), OleCommandExecutionOption.DoDefault, null);
			}
			connection.Close();
		}

		/// <summary>
		/// Closes the window that opens next, two seconds after it opened, and says what it was.
		/// </summary>
		static void CloseSoon()
		{
			Timer timer = new Timer();
			timer.Interval = 2000;
			timer.Tick += delegate
			{
				timer.Stop();
				foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
				{
					Console.WriteLine("opened {0} \"{1}\"", form.GetType().Name, form.Text);
					form.Close();
				}
			};
			timer.Start();
		}

		static IEnumerable<Form> Cast(this FormCollection forms)
		{
			foreach (Form form in forms)
			{
				yield return form;
			}
		}
	}
}
