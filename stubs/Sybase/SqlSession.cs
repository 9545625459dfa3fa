// Stand-in for a Sybase server: runs the SQL of one connection on its SQLite database. Splits a
// batch into statements (at ';', a "go" line or a line starting an insert, update or delete,
// outside quotes), keeps variables and the client's
// parameters, transactions and stored procedures (the table __procedures), answers print,
// raiserror and waitfor, runs alter table ... modify and drop constraint by rebuilding the table
// (TableRebuild), and hands every other statement to SQLite with its variables bound.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace Stubs.Sybase
{
	sealed class SqlSession : IDisposable
	{
		const int DoneInProc = 0xFF, DoneProc = 0xFE, Done = 0xFD;

		readonly string dataFolder;
		readonly TdsSession owner;
		SqliteConnection db;
		string database;
		int transactionCount;

		static SqlSession()
		{
			SqliteFunction.RegisterFunction(typeof(UserIdFunction));
			SqliteFunction.RegisterFunction(typeof(UserNameFunction));
		}

		public SqlSession(string dataFolder, TdsSession owner)
		{
			this.dataFolder = dataFolder;
			this.owner = owner;
		}

		public int TransactionState
		{
			get { return transactionCount > 0 ? 1 : 0; }
		}

		// Opens (and on first use creates) the SQLite file of the database.
		public void Use(string name, TdsResponse r)
		{
			if (!Regex.IsMatch(name, @"^[A-Za-z0-9_]+$"))
				throw new StatementError(911, "Attempt to locate entry in sysdatabases for database '" + name + "' by name failed.");
			if (db != null)
				db.Dispose();
			Directory.CreateDirectory(dataFolder);
			db = new SqliteConnection("Data Source=" + Path.Combine(dataFolder, name + ".db") + ";Version=3;Default Timeout=30");
			db.Open();
			transactionCount = 0;
			Execute("CREATE TABLE IF NOT EXISTS __procedures (name TEXT PRIMARY KEY COLLATE NOCASE, parameters TEXT, body TEXT)", null);
			// The catalog of the procedures, as the server's system tables show it.
			// A trigger's deltrig is its table's id; SQLite keeps no creation dates.
			Execute("CREATE VIEW IF NOT EXISTS sysobjects AS SELECT rowid AS id, name, 1 AS uid, 'U' AS type, NULL AS crdate, 0 AS deltrig FROM sqlite_master WHERE type = 'table' AND name NOT LIKE '\\_\\_%' ESCAPE '\\' AND name NOT LIKE 'sqlite%' AND name <> 'syscolumns' " +
				"UNION ALL SELECT -rowid, name, 1, 'P', NULL, 0 FROM __procedures " +
				"UNION ALL SELECT t.rowid, t.name, 1, 'TR', NULL, (SELECT m.rowid FROM sqlite_master m WHERE m.type = 'table' AND m.name = t.tbl_name) FROM sqlite_master t WHERE t.type = 'trigger'", null);
			Execute("CREATE VIEW IF NOT EXISTS syscomments AS SELECT -rowid AS id, 1 AS number, 'create procedure ' || name || ' ' || parameters || ' as ' || body AS text FROM __procedures", null);
			Execute("CREATE TABLE IF NOT EXISTS syscolumns (id int, colid smallint, name varchar(30), status tinyint, usertype smallint, offset smallint, type tinyint, length int, cdefault int, size smallint, domain int, prec tinyint, scale tinyint)", null);
			if (r != null)
				r.EnvChange(1, name, database ?? "master");
			database = name;
		}

		// Runs a batch; the client's parameters are its first variables, and those it wants back
		// (output) are returned after the batch as PARAMFMT and PARAMS.
		public void RunBatch(string text, List<TdsColumn> formats, object[] values, TdsResponse r)
		{
			var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < formats.Count; i++)
				vars[formats[i].Name] = values[i];
			int status;
			Run(text, vars, r, false, out status);
			var outputs = formats.Where(f => f.Output).ToList();
			if (outputs.Count > 0)
			{
				var columns = outputs.Select(f => TdsColumn.For(f.Name, null, new[] { vars[f.Name] })).ToList();
				r.Parameters(columns, outputs.Select(f => vars[f.Name]).ToArray());
			}
			r.TransactionState = TransactionState;
			r.Done(Done, 0, 0);
		}

		// Runs the statements of a batch or a procedure body; false when a return ended it.
		bool Run(string text, Dictionary<string, object> vars, TdsResponse r, bool inProc, out int status)
		{
			status = 0;
			int doneToken = inProc ? DoneInProc : Done;
			foreach (string statement in Split(text))
			{
				if (owner.Cancelled)
					return false;
				r.TransactionState = TransactionState;
				try
				{
					int? returned = Statement(statement, vars, r, doneToken);
					if (returned.HasValue)
					{
						status = returned.Value;
						return false;
					}
				}
				catch (StatementError e)
				{
					r.Message(e.Number, 16, e.Message, null, 1);
					r.TransactionState = TransactionState;
					r.Done(doneToken, TdsResponse.DoneError, 0);
				}
				catch (SqliteException e)
				{
					r.Message(ErrorNumber(e.Message), 16, e.Message, null, 1);
					r.TransactionState = TransactionState;
					r.Done(doneToken, TdsResponse.DoneError, 0);
				}
			}
			return true;
		}

		// The server's message number for a SQLite error.
		static int ErrorNumber(string message)
		{
			if (message.Contains("no such table"))
				return 208;
			if (message.Contains("no such column"))
				return 207;
			if (message.Contains("syntax error"))
				return 102;
			if (message.Contains("UNIQUE constraint") || message.Contains("PRIMARY KEY"))
				return 2601;
			if (message.Contains("already exists"))
				return 2714;
			return 20000;
		}

		// The table a bulk message fills ("insert bulk NAME").
		string bulkTable;

		// Fills syscolumns from the tables' declarations: the server's type of each column, its
		// length (size: the length in the bulk row, -1 for text and image), precision and scale.
		void RefreshColumns()
		{
			Execute("DELETE FROM syscolumns", null);
			var tables = new List<KeyValuePair<long, string>>();
			using (var cmd = Command("SELECT id, name FROM sysobjects WHERE type = 'U'", null))
			using (SqliteDataReader reader = cmd.ExecuteReader())
				while (reader.Read())
					tables.Add(new KeyValuePair<long, string>(reader.GetInt64(0), reader.GetString(1)));
			foreach (KeyValuePair<long, string> table in tables)
			{
				foreach (KeyValuePair<string, string> column in TableColumns(table.Value))
				{
					int code, length, precision, scale;
					TdsColumn.BulkType(column.Value, out code, out length, out precision, out scale);
					Execute("INSERT INTO syscolumns VALUES (@id, (SELECT count(*) + 1 FROM syscolumns WHERE id = @id), @name, 0, 0, 0, @type, @length, 0, @size, 0, @prec, @scale)",
						new Dictionary<string, object> { { "@id", table.Key }, { "@name", column.Key }, { "@type", code }, { "@length", length },
							{ "@size", code == 34 || code == 35 ? -1 : length }, { "@prec", precision }, { "@scale", scale } });
				}
			}
		}

		// The columns of a table and their declared types, in order.
		List<KeyValuePair<string, string>> TableColumns(string table)
		{
			var columns = new List<KeyValuePair<string, string>>();
			using (var cmd = Command("SELECT name, type FROM pragma_table_info(@t) ORDER BY cid", new Dictionary<string, object> { { "@t", table } }))
			using (SqliteDataReader reader = cmd.ExecuteReader())
				while (reader.Read())
					columns.Add(new KeyValuePair<string, string>(reader.GetString(0), reader.GetString(1)));
			return columns;
		}

		// The rows of a bulk message: each has its length, a count and a zero, then every column
		// as its value's length, the value and padding up to the column's length.
		public void BulkRows(TdsReader message, TdsResponse r)
		{
			int count = 0;
			try
			{
				if (bulkTable == null)
					throw new StatementError(4801, "Bulk copy was not started (insert bulk).");
				List<KeyValuePair<string, string>> columns = TableColumns(bulkTable);
				string insert = "INSERT INTO " + bulkTable + " VALUES (" + string.Join(", ", columns.Select((c, i) => "@c" + i)) + ")";
				while (!message.AtEnd)
				{
					message.Int16();
					message.Byte();
					message.Byte();
					var values = new Dictionary<string, object>();
					for (int i = 0; i < columns.Count; i++)
					{
						int code, length, precision, scale;
						TdsColumn.BulkType(columns[i].Value, out code, out length, out precision, out scale);
						int used = message.Byte();
						byte[] data = message.Bytes(length);
						values["@c" + i] = used == 0 ? (object)DBNull.Value : TdsColumn.ReadBulkValue(code, data.Take(used).ToArray(), scale, message.Text);
					}
					Execute(insert, values);
					count++;
				}
				r.TransactionState = TransactionState;
				r.Done(Done, TdsResponse.DoneCount, count);
			}
			catch (StatementError e)
			{
				r.Message(e.Number, 16, e.Message, null, 1);
				r.Done(Done, TdsResponse.DoneError, 0);
			}
			catch (SqliteException e)
			{
				r.Message(ErrorNumber(e.Message), 16, e.Message, null, 1);
				r.Done(Done, TdsResponse.DoneError | TdsResponse.DoneCount, count);
			}
			finally
			{
				bulkTable = null;
			}
		}

		// One statement; a value when it is a return.
		int? Statement(string statement, Dictionary<string, object> vars, TdsResponse r, int doneToken)
		{
			Match m;
			if (Regex.IsMatch(statement, @"\bsyscolumns\b", RegexOptions.IgnoreCase))
				RefreshColumns();
			m = Regex.Match(statement, @"^insert\s+bulk\s+([\w.]+)\s*$", RegexOptions.IgnoreCase);
			if (m.Success)
			{
				bulkTable = Regex.Replace(m.Groups[1].Value, @"^dbo\.", "", RegexOptions.IgnoreCase);
				r.Done(doneToken, 0, 0);
				return null;
			}
			string first = Regex.Match(statement, @"^\w+").Value.ToLowerInvariant();
			switch (first)
			{
				case "use":
					Use(statement.Substring(3).Trim(), r);
					r.Done(doneToken, 0, 0);
					return null;
				case "begin":
					if (Regex.IsMatch(statement, @"^begin\s+tran(saction)?\b", RegexOptions.IgnoreCase))
					{
						if (transactionCount++ == 0)
							Execute("BEGIN", null);
						r.TransactionState = TransactionState;
						r.Done(doneToken, 0, 0);
						return null;
					}
					break;
				case "commit":
					if (transactionCount > 0 && --transactionCount == 0)
						Execute("COMMIT", null);
					r.TransactionState = TransactionState;
					r.Done(doneToken, 0, 0);
					return null;
				case "rollback":
					if (transactionCount > 0)
					{
						transactionCount = 0;
						Execute("ROLLBACK", null);
					}
					r.TransactionState = TransactionState;
					r.Done(doneToken, 0, 0);
					return null;
				case "declare":
					foreach (Match v in Regex.Matches(statement, @"@\w+"))
						vars[v.Value] = DBNull.Value;
					r.Done(doneToken, 0, 0);
					return null;
				case "set":
					m = Regex.Match(statement, @"^set\s+(@\w+)\s*=\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
					if (m.Success)
						vars[m.Groups[1].Value] = Scalar("SELECT " + m.Groups[2].Value, vars);
					r.Done(doneToken, 0, 0);
					// An option set on or off may lead the next statements on the same line.
					m = Regex.Match(statement, @"^set\s+\w+\s+(?:on|off)\s+(.+?)(\s+set\s+\w+\s+(?:on|off))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
					if (m.Success)
					{
						int? returned = Statement(m.Groups[1].Value, vars, r, doneToken);
						if (m.Groups[2].Success)
							r.Done(doneToken, 0, 0);
						return returned;
					}
					return null;
				case "print":
					r.Message(0, 10, Convert.ToString(Scalar("SELECT " + statement.Substring(5), vars), CultureInfo.InvariantCulture), null, 1);
					r.Done(doneToken, 0, 0);
					return null;
				case "raiserror":
					m = Regex.Match(statement, @"^raiserror\s+(\d+)\s*,?\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
					if (m.Success)
						throw new StatementError(int.Parse(m.Groups[1].Value), Convert.ToString(Scalar("SELECT " + m.Groups[2].Value, vars), CultureInfo.InvariantCulture));
					break;
				case "waitfor":
					m = Regex.Match(statement, @"delay\s+'(\d+):(\d+):(\d+)'", RegexOptions.IgnoreCase);
					var until = DateTime.UtcNow + new TimeSpan(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value));
					while (DateTime.UtcNow < until && !owner.Cancelled)
						Thread.Sleep(20);
					if (!owner.Cancelled)
						r.Done(doneToken, 0, 0);
					return null;
				case "return":
					string value = statement.Substring(6).Trim();
					return value.Length == 0 ? 0 : Convert.ToInt32(Scalar("SELECT " + value, vars), CultureInfo.InvariantCulture);
				case "create":
					m = Regex.Match(statement, @"^create\s+proc(?:edure)?\s+([\w.]+)\s*(.*?)\s+as\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
					if (m.Success)
					{
						Execute("INSERT INTO __procedures (name, parameters, body) VALUES (@n, @p, @b)", new Dictionary<string, object> { { "@n", m.Groups[1].Value }, { "@p", m.Groups[2].Value.Trim().Trim('(', ')') }, { "@b", m.Groups[3].Value } });
						r.Done(doneToken, 0, 0);
						return null;
					}
					break;
				case "drop":
					m = Regex.Match(statement, @"^drop\s+proc(?:edure)?\s+([\w.]+)", RegexOptions.IgnoreCase);
					if (m.Success)
					{
						Execute("DELETE FROM __procedures WHERE name = @n", new Dictionary<string, object> { { "@n", m.Groups[1].Value } });
						r.Done(doneToken, 0, 0);
						return null;
					}
					break;
				case "exec":
				case "execute":
					Call(statement, vars, r, doneToken);
					return null;
				case "select":
					m = Regex.Match(statement, @"^select\s+(@\w+)\s*=\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
					if (m.Success)
					{
						vars[m.Groups[1].Value] = Scalar("SELECT " + m.Groups[2].Value, vars);
						r.Done(doneToken, 0, 0);
						return null;
					}
					break;
			}
			// A catalog procedure named without exec, as a batch may start.
			if (first.StartsWith("sp_"))
			{
				Call("exec " + statement, vars, r, doneToken);
				return null;
			}
			// db_name() is the database in use (its name is plain: Use checks it).
			statement = Regex.Replace(statement, @"\bdb_name\(\)", "'" + database + "'", RegexOptions.IgnoreCase);
			statement = Translate(statement);
			if (TableRebuild.Run(db, null, statement))
			{
				r.Done(doneToken, 0, 0);
				return null;
			}
			Query(statement, vars, r, doneToken, first == "insert" || first == "update" || first == "delete");
			return null;
		}

		// The few spellings SQLite writes otherwise.
		static string Translate(string statement)
		{
			statement = Regex.Replace(statement, @"\bgetdate\(\)", "CURRENT_TIMESTAMP", RegexOptions.IgnoreCase);
			// The one owner the stand-in reports (ROWFMT2), plain or quoted and after a database
			// name or not: its tables are the database's own.
			statement = Regex.Replace(statement, @"(?<![\w.\]""])(?:(?:\w+|\[\w+\]|""\w+"")\.)?(?:dbo|\[dbo\]|""dbo"")\.", "", RegexOptions.IgnoreCase);
			statement = Regex.Replace(statement, @"\b(\w+)\s+identity\b", "$1 PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
			// A key added to a table: SQLite adds no constraint to a table, its unique index keeps it.
			statement = Regex.Replace(statement, @"^\s*alter\s+table\s+(\S+)\s+add\s+constraint\s+(\S+)\s+(?:primary\s+key|unique)\s*(\(.*\))\s*$", "CREATE UNIQUE INDEX $2 ON $1 $3", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			return statement;
		}

		// A statement for SQLite: its rows as a result set, or its count.
		void Query(string statement, Dictionary<string, object> vars, TdsResponse r, int doneToken, bool counted)
		{
			using (var cmd = Command(statement, vars))
			using (SqliteDataReader reader = cmd.ExecuteReader(owner.Wide ? System.Data.CommandBehavior.KeyInfo : System.Data.CommandBehavior.Default))
			{
				if (reader.FieldCount == 0)
				{
					int count = reader.RecordsAffected;
					r.TransactionState = TransactionState;
					r.Done(doneToken, counted ? TdsResponse.DoneCount : 0, counted ? Math.Max(count, 0) : 0);
					return;
				}
				var rows = new List<object[]>();
				while (reader.Read())
				{
					var row = new object[reader.FieldCount];
					reader.GetValues(row);
					rows.Add(row);
				}
				var columns = new List<TdsColumn>();
				for (int i = 0; i < reader.FieldCount; i++)
					columns.Add(TdsColumn.For(reader.GetName(i), reader.GetDataTypeName(i), rows.Select(x => x[i])));
				if (owner.Wide)
				{
					// The table and key of each column, as SQLite knows them.
					System.Data.DataTable schema = reader.GetSchemaTable();
					for (int i = 0; i < columns.Count; i++)
					{
						System.Data.DataRow row = schema.Rows[i];
						columns[i].BaseTable = Convert.ToString(row["BaseTableName"], CultureInfo.InvariantCulture);
						columns[i].BaseColumn = Convert.ToString(row["BaseColumnName"], CultureInfo.InvariantCulture);
						columns[i].Key = row["IsKey"] is bool && (bool)row["IsKey"];
						columns[i].Nullable = !(row["AllowDBNull"] is bool) || (bool)row["AllowDBNull"];
					}
				}
				ResultSet(columns, rows, r, doneToken);
			}
		}

		// exec [@status =] name [@param =] value|@variable [output], ...
		void Call(string statement, Dictionary<string, object> vars, TdsResponse r, int doneToken)
		{
			Match m = Regex.Match(statement, @"^exec(?:ute)?\s+(?:(@\w+)\s*=\s*)?([\w.]+)\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			string name = m.Groups[2].Value;
			if (name.Equals("sp_sproc_columns", StringComparison.OrdinalIgnoreCase))
			{
				ProcedureColumns(m.Groups[3].Value, vars, r, doneToken);
				return;
			}
			if (name.Equals("sp_tables", StringComparison.OrdinalIgnoreCase) || name.Equals("sp_columns", StringComparison.OrdinalIgnoreCase) || name.Equals("sp_pkeys", StringComparison.OrdinalIgnoreCase)
				|| name.Equals("sp_stored_procedures", StringComparison.OrdinalIgnoreCase) || name.Equals("sp_fkeys", StringComparison.OrdinalIgnoreCase)
				|| name.Equals("sp_statistics", StringComparison.OrdinalIgnoreCase) || name.Equals("sp_table_privileges", StringComparison.OrdinalIgnoreCase))
			{
				Catalog(name.ToLowerInvariant(), SplitArguments(m.Groups[3].Value).Select(a => Scalar("SELECT " + a, vars)).ToList(), r, doneToken);
				return;
			}
			string parameters = null, body = null;
			using (var cmd = Command("SELECT parameters, body FROM __procedures WHERE name = @n", new Dictionary<string, object> { { "@n", name } }))
			using (SqliteDataReader reader = cmd.ExecuteReader())
			{
				if (reader.Read())
				{
					parameters = reader.GetString(0);
					body = reader.GetString(1);
				}
			}
			if (body == null)
				throw new StatementError(2812, "Stored procedure '" + name + "' not found.");
			List<string> names = Regex.Matches(parameters, @"@\w+").Cast<Match>().Select(x => x.Value).ToList();
			var local = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			foreach (string p in names)
				local[p] = DBNull.Value;
			var outputs = new List<KeyValuePair<string, string>>();
			int position = 0;
			foreach (string argument in SplitArguments(m.Groups[3].Value))
			{
				Match a = Regex.Match(argument, @"^(?:(@\w+)\s*=\s*)?(.*?)(\s+out(?:put)?)?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				string parameter = a.Groups[1].Success ? a.Groups[1].Value : names.ElementAtOrDefault(position);
				position++;
				if (parameter == null)
					throw new StatementError(8144, "Procedure " + name + " has too many arguments specified.");
				string value = a.Groups[2].Value.Trim();
				local[parameter] = Scalar("SELECT " + value, vars);
				if (a.Groups[3].Success && value.StartsWith("@"))
					outputs.Add(new KeyValuePair<string, string>(parameter, value));
			}
			int status;
			Run(body, local, r, true, out status);
			foreach (KeyValuePair<string, string> output in outputs)
				vars[output.Value] = local[output.Key];
			if (m.Groups[1].Success)
				vars[m.Groups[1].Value] = (long)status;
			r.ReturnStatus(status);
			r.TransactionState = TransactionState;
			r.Done(doneToken == DoneInProc ? DoneInProc : DoneProc, 0, 0);
		}

		// sp_sproc_columns [@procedure_name =] name, owner, qualifier, column: the return value and
		// the parameters of the procedure, each with its type, in the columns of the server's
		// procedure (qualifier, owner, name, column_name, column_type, data_type, type_name,
		// precision, length, scale, radix, nullable, remarks, ss_data_type, colid); like the
		// server's, every parameter is reported as input (column_type 1) and the return value as 5.
		void ProcedureColumns(string arguments, Dictionary<string, object> vars, TdsResponse r, int doneToken)
		{
			List<object> args = SplitArguments(arguments).Select(a => Scalar("SELECT " + Regex.Replace(a, @"^@\w+\s*=\s*", ""), vars)).ToList();
			string name = Convert.ToString(args[0], CultureInfo.InvariantCulture);
			string columnPattern = args.Count > 3 && !(args[3] is DBNull) ? Convert.ToString(args[3], CultureInfo.InvariantCulture) : null;
			string parameters = null;
			using (var cmd = Command("SELECT parameters FROM __procedures WHERE name = @n", new Dictionary<string, object> { { "@n", name } }))
				parameters = cmd.ExecuteScalar() as string;
			var rows = new List<object[]>();
			if (parameters != null)
			{
				rows.Add(new object[] { database, "dbo", name + ";1", "RETURN_VALUE", 5L, 4L, "int", 10L, 4L, 0L, 10L, 0L, DBNull.Value, 56L, 0L });
				int colid = 0;
				foreach (Match p in Regex.Matches(parameters, @"(@\w+)\s+(\w+(?:\s+\w+)?)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\))?"))
				{
					colid++;
					if (columnPattern != null && !p.Groups[1].Value.Equals(columnPattern, StringComparison.OrdinalIgnoreCase))
						continue;
					string type = Regex.Replace(p.Groups[2].Value, @"\s+out(put)?$", "", RegexOptions.IgnoreCase).ToLowerInvariant();
					string declared = type + (p.Groups[3].Success ? "(" + p.Groups[3].Value + (p.Groups[4].Success ? "," + p.Groups[4].Value : "") + ")" : "");
					int code, length, precision, scale;
					TdsColumn.BulkType(declared, out code, out length, out precision, out scale);
					rows.Add(new object[] { database, "dbo", name + ";1", p.Groups[1].Value, 1L, 0L, type, (long)precision, (long)length, (long)scale, 10L, 1L, DBNull.Value, (long)code, (long)colid });
				}
			}
			string[] names = { "procedure_qualifier", "procedure_owner", "procedure_name", "column_name", "column_type", "data_type", "type_name",
				"precision", "length", "scale", "radix", "nullable", "remarks", "ss_data_type", "colid" };
			string[] declaredTypes = { "varchar(30)", "varchar(30)", "varchar(30)", "varchar(30)", "smallint", "smallint", "varchar(30)",
				"int", "int", "smallint", "smallint", "smallint", "varchar(254)", "smallint", "smallint" };
			ResultSet(names.Select((n, i) => TdsColumn.For(n, declaredTypes[i], null)).ToList(), rows, r, doneToken);
		}

		// sp_tables table, owner, qualifier, types, sp_columns table, owner, qualifier, column,
		// sp_pkeys table, owner, qualifier, sp_fkeys pktable, pkowner, pkqualifier, fktable,
		// fkowner, fkqualifier, sp_statistics table, owner, qualifier, index, is_unique,
		// sp_table_privileges table, owner, qualifier and sp_stored_procedures name, owner,
		// qualifier: the tables and views of the database (owner dbo), their columns, keys,
		// indexes and privileges, and its procedures, as the server's catalog procedures list
		// them; a name may hold the wildcards % and _.
		void Catalog(string procedure, List<object> args, TdsResponse r, int doneToken)
		{
			Func<int, string> arg = i => i < args.Count && !(args[i] is DBNull) ? Convert.ToString(args[i], CultureInfo.InvariantCulture) : null;
			Func<string, string, bool> like = (value, pattern) => pattern == null ||
				Regex.IsMatch(value, "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase);
			var tables = new List<string>();
			using (var cmd = Command("SELECT name FROM sysobjects WHERE type = 'U' ORDER BY name", null))
			using (SqliteDataReader reader = cmd.ExecuteReader())
				while (reader.Read())
					tables.Add(reader.GetString(0));
			List<string> all = tables;
			tables = tables.Where(t => like(t, arg(0)) && like("dbo", arg(1))).ToList();
			List<TdsColumn> columns;
			var rows = new List<object[]>();
			if (procedure == "sp_tables" && arg(0) == "")
			{
				// An empty table name with owner % lists the owners.
				rows.Add(new object[] { DBNull.Value, "dbo", DBNull.Value, DBNull.Value, DBNull.Value });
				columns = new[] { "table_qualifier", "table_owner", "table_name", "table_type", "remarks" }.Select(n => TdsColumn.For(n, "varchar(30)", null)).ToList();
			}
			else if (procedure == "sp_pkeys")
			{
				// The primary key columns of a table, in key order; the key's name is that of the
				// index that keeps it.
				foreach (string table in tables)
				{
					object key = Scalar("SELECT name FROM pragma_index_list(@t) WHERE origin = 'pk'", new Dictionary<string, object> { { "@t", table } });
					using (var cmd = Command("SELECT name, pk FROM pragma_table_info(@t) WHERE pk > 0 ORDER BY pk", new Dictionary<string, object> { { "@t", table } }))
					using (SqliteDataReader reader = cmd.ExecuteReader())
						while (reader.Read())
							rows.Add(new object[] { database, "dbo", table, reader.GetString(0), reader.GetInt64(1), key });
				}
				string[] names = { "table_qualifier", "table_owner", "table_name", "column_name", "key_seq", "pk_name" };
				string[] declared = { "varchar(30)", "varchar(30)", "varchar(30)", "varchar(30)", "smallint", "varchar(30)" };
				columns = names.Select((n, i) => TdsColumn.For(n, declared[i], null)).ToList();
			}
			else if (procedure == "sp_fkeys")
			{
				// The foreign keys of the tables: the referenced column, the referencing one, the
				// position in the key and ODBC's codes of the update and delete rules. SQLite keeps
				// no constraint names.
				string[] rules = { "CASCADE", "RESTRICT", "SET NULL", "NO ACTION", "SET DEFAULT" };
				foreach (string table in all.Where(t => like(t, arg(3)) && like("dbo", arg(4))))
				{
					using (var cmd = Command("SELECT \"table\", \"from\", \"to\", seq, on_update, on_delete FROM pragma_foreign_key_list(@t) ORDER BY id, seq", new Dictionary<string, object> { { "@t", table } }))
					using (SqliteDataReader reader = cmd.ExecuteReader())
						while (reader.Read())
						{
							string referenced = reader.GetString(0);
							if (!like(referenced, arg(0)) || !like("dbo", arg(1)))
								continue;
							// A key that names no column refers to the referenced table's primary key.
							object column = reader.IsDBNull(2) ? Scalar("SELECT name FROM pragma_table_info(@t) WHERE pk = @k", new Dictionary<string, object> { { "@t", referenced }, { "@k", reader.GetInt64(3) + 1 } }) : reader.GetString(2);
							rows.Add(new object[] { database, "dbo", referenced, column, database, "dbo", table, reader.GetString(1), reader.GetInt64(3) + 1,
								(long)Array.IndexOf(rules, reader.GetString(4).ToUpperInvariant()), (long)Array.IndexOf(rules, reader.GetString(5).ToUpperInvariant()), DBNull.Value, DBNull.Value });
						}
				}
				string[] names = { "pktable_qualifier", "pktable_owner", "pktable_name", "pkcolumn_name", "fktable_qualifier", "fktable_owner", "fktable_name", "fkcolumn_name",
					"key_seq", "update_rule", "delete_rule", "fk_name", "pk_name" };
				string[] declared = { "varchar(30)", "varchar(30)", "varchar(30)", "varchar(30)", "varchar(30)", "varchar(30)", "varchar(30)", "varchar(30)",
					"smallint", "smallint", "smallint", "varchar(30)", "varchar(30)" };
				columns = names.Select((n, i) => TdsColumn.For(n, declared[i], null)).ToList();
			}
			else if (procedure == "sp_statistics")
			{
				// A row for the table (its row count), then one for each column of each index
				// (is_unique 'Y': the unique ones only); SQLite's indexes are neither clustered nor
				// hashed (type 3) and ascending.
				foreach (string table in tables)
				{
					object count = Scalar("SELECT count(*) FROM \"" + table.Replace("\"", "\"\"") + "\"", null);
					rows.Add(new object[] { database, "dbo", table, DBNull.Value, DBNull.Value, DBNull.Value, 0L, DBNull.Value, DBNull.Value, DBNull.Value, count, DBNull.Value });
					using (var cmd = Command("SELECT l.name, l.\"unique\", i.seqno, i.name FROM pragma_index_list(@t) l, pragma_index_info(l.name) i ORDER BY l.name, i.seqno", new Dictionary<string, object> { { "@t", table } }))
					using (SqliteDataReader reader = cmd.ExecuteReader())
						while (reader.Read())
						{
							bool unique = reader.GetInt64(1) != 0;
							if (!like(reader.GetString(0), arg(3)) || (!unique && string.Equals(arg(4), "Y", StringComparison.OrdinalIgnoreCase)))
								continue;
							rows.Add(new object[] { database, "dbo", table, unique ? 0L : 1L, table, reader.GetString(0), 3L, reader.GetInt64(2) + 1, reader.GetString(3), "A", count, DBNull.Value });
						}
				}
				string[] names = { "table_qualifier", "table_owner", "table_name", "non_unique", "index_qualifier", "index_name", "type", "seq_in_index", "column_name", "collation", "cardinality", "pages" };
				string[] declared = { "varchar(30)", "varchar(30)", "varchar(30)", "smallint", "varchar(30)", "varchar(30)", "smallint", "smallint", "varchar(30)", "char(1)", "int", "int" };
				columns = names.Select((n, i) => TdsColumn.For(n, declared[i], null)).ToList();
			}
			else if (procedure == "sp_table_privileges")
			{
				// Nothing is granted here: the owner holds every privilege on its tables.
				foreach (string table in tables)
					foreach (string privilege in new[] { "DELETE", "INSERT", "REFERENCES", "SELECT", "UPDATE" })
						rows.Add(new object[] { database, "dbo", table, "dbo", "dbo", privilege, "YES" });
				string[] names = { "table_qualifier", "table_owner", "table_name", "grantor", "grantee", "privilege", "is_grantable" };
				columns = names.Select(n => TdsColumn.For(n, "varchar(30)", null)).ToList();
			}
			else if (procedure == "sp_stored_procedures")
			{
				// The procedures of the database, named with their group number.
				using (var cmd = Command("SELECT name FROM __procedures ORDER BY name", null))
				using (SqliteDataReader reader = cmd.ExecuteReader())
					while (reader.Read())
						if (like(reader.GetString(0), arg(0)) && like("dbo", arg(1)))
							rows.Add(new object[] { database, "dbo", reader.GetString(0) + ";1", -1L, -1L, -1L, DBNull.Value, 2L });
				string[] names = { "procedure_qualifier", "procedure_owner", "procedure_name", "num_input_params", "num_output_params", "num_result_sets", "remarks", "procedure_type" };
				string[] declared = { "varchar(30)", "varchar(30)", "varchar(30)", "int", "int", "int", "varchar(254)", "smallint" };
				columns = names.Select((n, i) => TdsColumn.For(n, declared[i], null)).ToList();
			}
			else if (procedure == "sp_tables")
			{
				string types = arg(3);
				if (types == null || types.IndexOf("TABLE", StringComparison.OrdinalIgnoreCase) >= 0)
					rows.AddRange(tables.Select(t => new object[] { database, "dbo", t, "TABLE", DBNull.Value }));
				if (types == null || types.IndexOf("VIEW", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					// The database's views; the catalog's own (sysobjects, syscomments) are not listed.
					using (var cmd = Command("SELECT name FROM sqlite_master WHERE type = 'view' AND name NOT LIKE 'sys%' ORDER BY name", null))
					using (SqliteDataReader reader = cmd.ExecuteReader())
						while (reader.Read())
							if (like(reader.GetString(0), arg(0)) && like("dbo", arg(1)))
								rows.Add(new object[] { database, "dbo", reader.GetString(0), "VIEW", DBNull.Value });
				}
				columns = new[] { "table_qualifier", "table_owner", "table_name", "table_type", "remarks" }.Select(n => TdsColumn.For(n, "varchar(30)", null)).ToList();
			}
			else
			{
				foreach (string table in tables)
				{
					int position = 0;
					foreach (KeyValuePair<string, string> column in TableColumns(table))
					{
						position++;
						if (!like(column.Key, arg(3)))
							continue;
						int code, length, precision, scale;
						TdsColumn.BulkType(column.Value, out code, out length, out precision, out scale);
						string typeName = Regex.Match(column.Value.ToLowerInvariant(), @"^\w+").Value;
						bool numeric = code != TdsColumn.VarChar && code != TdsColumn.Char && code != TdsColumn.Text && code != TdsColumn.VarBinary && code != TdsColumn.Binary && code != TdsColumn.Image;
						long nullable = Convert.ToInt64(Scalar("SELECT \"notnull\" = 0 FROM pragma_table_info(@t) WHERE name = @c", new Dictionary<string, object> { { "@t", table }, { "@c", column.Key } }), CultureInfo.InvariantCulture);
						rows.Add(new object[] { database, "dbo", table, column.Key, 0L, typeName,
							numeric ? (object)(long)(precision != 0 ? precision : length) : DBNull.Value, (long)length,
							numeric ? (object)(long)scale : DBNull.Value, numeric ? (object)10L : DBNull.Value, nullable, DBNull.Value,
							(long)code, (long)position, DBNull.Value, 0L, DBNull.Value, (long)length, (long)position, nullable == 1 ? "YES" : "NO" });
					}
				}
				string[] names = { "table_qualifier", "table_owner", "table_name", "column_name", "data_type", "type_name", "precision", "length", "scale", "radix",
					"nullable", "remarks", "ss_data_type", "colid", "column_def", "sql_data_type", "sql_datetime_sub", "char_octet_length", "ordinal_position", "is_nullable" };
				string[] declared = { "varchar(30)", "varchar(30)", "varchar(30)", "varchar(30)", "smallint", "varchar(30)", "int", "int", "smallint", "smallint",
					"smallint", "varchar(254)", "smallint", "smallint", "varchar(255)", "smallint", "smallint", "int", "int", "varchar(3)" };
				columns = names.Select((n, i) => TdsColumn.For(n, declared[i], null)).ToList();
			}
			ResultSet(columns, rows, r, doneToken);
		}

		// A result set: its format (wide when the client takes it), its rows and the DONE that
		// counts them.
		void ResultSet(List<TdsColumn> columns, List<object[]> rows, TdsResponse r, int doneToken)
		{
			if (owner.Wide)
				r.RowFormat2(columns);
			else
				r.RowFormat(columns);
			foreach (object[] row in rows)
				r.Row(columns, row);
			r.Done(doneToken, TdsResponse.DoneCount, rows.Count);
		}

		object Scalar(string sql, Dictionary<string, object> vars)
		{
			using (var cmd = Command(sql, vars))
			{
				object value = cmd.ExecuteScalar();
				return value ?? DBNull.Value;
			}
		}

		void Execute(string sql, Dictionary<string, object> vars)
		{
			using (var cmd = Command(sql, vars))
				cmd.ExecuteNonQuery();
		}

		// The command with the variables it names bound.
		SqliteCommand Command(string sql, Dictionary<string, object> vars)
		{
			var cmd = db.CreateCommand();
			cmd.CommandText = sql;
			if (vars != null)
			{
				foreach (Match v in Regex.Matches(sql, @"@\w+"))
				{
					object value;
					if (!cmd.Parameters.Contains(v.Value) && vars.TryGetValue(v.Value, out value))
						cmd.Parameters.Add(new SqliteParameter(v.Value, value is decimal ? (object)(double)(decimal)value : value));
				}
			}
			return cmd;
		}

		// Statements end at ';', a "go" line or a line starting an insert, update or delete, outside
		// quotes; a create procedure or trigger takes the rest.
		static IEnumerable<string> Split(string text)
		{
			var current = new StringBuilder();
			char quote = '\0';
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
					current.Append(c);
					continue;
				}
				if (c == '\'' || c == '"')
					quote = c;
				// A statement also ends at a line that starts an insert, update or delete, as a
				// batch of statements arrives one to a line.
				bool nextStatement = c == '\n' && Regex.IsMatch(text.Substring(i + 1), @"^\s*(insert|update|delete)\b", RegexOptions.IgnoreCase);
				if ((c == ';' || nextStatement) && !Regex.IsMatch(current.ToString(), @"^\s*create\s+(proc|trigger)", RegexOptions.IgnoreCase))
				{
					if (current.ToString().Trim().Length > 0)
						yield return current.ToString().Trim();
					current.Clear();
					continue;
				}
				current.Append(c);
			}
			foreach (string part in Regex.Split(current.ToString(), @"^\s*go\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
			{
				if (part.Trim().Length > 0)
					yield return part.Trim();
			}
		}

		static IEnumerable<string> SplitArguments(string text)
		{
			var current = new StringBuilder();
			char quote = '\0';
			foreach (char c in text)
			{
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
				}
				else if (c == '\'')
				{
					quote = c;
				}
				else if (c == ',')
				{
					yield return current.ToString().Trim();
					current.Clear();
					continue;
				}
				current.Append(c);
			}
			if (current.ToString().Trim().Length > 0)
				yield return current.ToString().Trim();
		}

		public void Dispose()
		{
			if (db != null)
				db.Dispose();
			db = null;
		}
	}
}
