using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using Stubs.SqlServer;

namespace NORSAREL.Tests
{
	/// <summary>
	/// A SQL Server stand-in on 127.0.0.1 over a temporary folder, with one database made from the
	/// schema file that ships with its data-access part. Test classes take a subclass as their
	/// class fixture.
	/// </summary>
	public abstract class SqlHost : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "norsarel-sql-" + Guid.NewGuid().ToString("N"));
		internal readonly SqlServerStandIn server;
		public readonly string ConnectionString;

		protected SqlHost(string database)
		{
			Directory.CreateDirectory(folder);
			server = new SqlServerStandIn(folder);
			int port = server.Start();
			ConnectionString = "Data Source=127.0.0.1," + port + ";Initial Catalog=" + database + ";User ID=sa;Password=x";
			string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", database + ".sql"));
			foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline))
				if (batch.Trim().Length > 0)
					Execute(batch);
		}

		/// <summary>Runs SQL with parameters @p0, @p1... and returns the first result set.</summary>
		public DataTable Execute(string sql, params object[] values)
		{
			using (var connection = new SqlConnection(ConnectionString))
			using (var command = new SqlCommand(sql, connection))
			{
				for (int i = 0; i < values.Length; i++)
					command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
				var table = new DataTable();
				using (var adapter = new SqlDataAdapter(command))
					adapter.Fill(table);
				return table;
			}
		}

		public object Scalar(string sql, params object[] values)
		{
			DataTable table = Execute(sql, values);
			return table.Rows.Count == 0 ? null : table.Rows[0][0];
		}

		public void Dispose()
		{
			server.Dispose();
			Directory.Delete(folder, true);
		}
	}

	public sealed class BuggerAllHost : SqlHost
	{
		public BuggerAllHost() : base("BuggerAll")
		{
			NORSAREL.Business.Bugs.Properties.Settings.Default["BuggerAllConnectionString"] = ConnectionString;
		}
	}

	public sealed class MV8Host : SqlHost
	{
		public MV8Host() : base("MV8")
		{
			AppConfig.SetConnectionString("MV8", ConnectionString);
		}
	}

	public sealed class MV6Host : SqlHost
	{
		public MV6Host() : base("MV6")
		{
			AppConfig.SetConnectionString("MV6", ConnectionString);
		}
	}
}
