// Part of the DB2 (DRDA) stand-in (see DrdaStandIn.cs): SQL procedures, which SQLite lacks.
// CREATE PROCEDURE name (IN|OUT|INOUT parameter type, ...) ... BEGIN statement; ... END keeps
// the procedure in the database (tables STANDIN_PROCEDURES and STANDIN_PROCEDURE_PARAMETERS);
// CALL name(argument, ...) runs its statements in order: SET parameter = expression, or any
// other statement, the parameters standing in them by name. Each "?" argument takes the next
// input value; the call gives back, for each of those, its parameter's type and mode and (OUT,
// INOUT) its value.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.DB2
{
	static class Procedures
	{
		// A parameter of a procedure as the call left it.
		internal sealed class Parameter
		{
			internal string Name;
			internal string Mode;
			internal string Type;
			internal object Value = DBNull.Value;
		}

		static readonly Regex Create = new Regex(@"^\s*CREATE\s+PROCEDURE\s+([\w.]+)\s*\((.*?)\)[^()]*?\bBEGIN\b(.*)\bEND\s*$",
			RegexOptions.IgnoreCase | RegexOptions.Singleline);
		static readonly Regex Call = new Regex(@"^\s*CALL\s+([\w.]+)\s*(?:\((.*)\))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		static readonly Regex Set = new Regex(@"^SET\s+(\w+)\s*=\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		internal static bool IsCall(string sql)
		{
			return Call.IsMatch(sql);
		}

		// Keeps the procedure a CREATE PROCEDURE defines; false for any other statement.
		internal static bool Define(SqliteConnection db, SqliteTransaction transaction, string sql)
		{
			Match match = Create.Match(sql);
			if (!match.Success)
				return false;
			string name = match.Groups[1].Value.ToUpperInvariant();
			Run(db, transaction, "CREATE TABLE IF NOT EXISTS STANDIN_PROCEDURES (NAME TEXT PRIMARY KEY, BODY TEXT)", null);
			Run(db, transaction, "CREATE TABLE IF NOT EXISTS STANDIN_PROCEDURE_PARAMETERS (PROCEDURE TEXT, ORDINAL INTEGER, NAME TEXT, MODE TEXT, TYPE TEXT)", null);
			Run(db, transaction, "INSERT INTO STANDIN_PROCEDURES VALUES (:p_NAME, :p_BODY)",
				new Dictionary<string, object> { { "NAME", name }, { "BODY", match.Groups[3].Value } });
			List<string> parameters = SqlText.SplitTopLevel(match.Groups[2].Value, ',');
			for (int i = 0; i < parameters.Count; i++)
			{
				string[] words = parameters[i].Trim().Split(new char[] { ' ', '\t', '\r', '\n' }, 2, StringSplitOptions.RemoveEmptyEntries);
				string mode = "IN";
				string mention = words[0].ToUpperInvariant();
				if (mention == "IN" || mention == "OUT" || mention == "INOUT")
				{
					mode = mention;
					words = words[1].Trim().Split(new char[] { ' ', '\t', '\r', '\n' }, 2, StringSplitOptions.RemoveEmptyEntries);
				}
				Run(db, transaction, "INSERT INTO STANDIN_PROCEDURE_PARAMETERS VALUES (:p_PROCEDURE, :p_ORDINAL, :p_NAME, :p_MODE, :p_TYPE)",
					new Dictionary<string, object> { { "PROCEDURE", name }, { "ORDINAL", i + 1 }, { "NAME", words[0].ToUpperInvariant() }, { "MODE", mode }, { "TYPE", words[1].Trim() } });
			}
			return true;
		}

		// Runs the CALL with the input values; the parameters its "?" arguments stand for.
		internal static List<Parameter> Invoke(SqliteConnection db, SqliteTransaction transaction, string sql, List<object> inputs)
		{
			Match match = Call.Match(sql);
			string name = match.Groups[1].Value.ToUpperInvariant();
			var parameters = new List<Parameter>();
			var values = new Dictionary<string, object>();
			using (var read = new SqliteCommand("SELECT NAME, MODE, TYPE FROM STANDIN_PROCEDURE_PARAMETERS WHERE PROCEDURE = :p_PROCEDURE ORDER BY ORDINAL", db, transaction))
			{
				read.Parameters.Add(new SqliteParameter("p_PROCEDURE", name));
				using (SqliteDataReader reader = read.ExecuteReader())
				{
					while (reader.Read())
						parameters.Add(new Parameter { Name = reader.GetString(0), Mode = reader.GetString(1), Type = reader.GetString(2) });
				}
			}
			string body;
			using (var read = new SqliteCommand("SELECT BODY FROM STANDIN_PROCEDURES WHERE NAME = :p_NAME", db, transaction))
			{
				read.Parameters.Add(new SqliteParameter("p_NAME", name));
				body = read.ExecuteScalar() as string;
			}
			if (body == null)
				throw new SqliteException("no such procedure: " + name);
			List<string> arguments = match.Groups[2].Success ? SqlText.SplitTopLevel(match.Groups[2].Value, ',') : new List<string>();
			var marked = new List<Parameter>();
			int input = 0;
			for (int i = 0; i < parameters.Count && i < arguments.Count; i++)
			{
				string argument = arguments[i].Trim();
				if (argument == "?")
				{
					marked.Add(parameters[i]);
					values[parameters[i].Name] = parameters[i].Mode == "OUT" ? DBNull.Value : inputs[input];
					input++;
				}
				else
				{
					values[parameters[i].Name] = Evaluate(db, transaction, argument, values);
				}
			}
			foreach (string statement in SqlText.SplitTopLevel(body, ';'))
			{
				string text = statement.Trim();
				if (text.Length == 0)
					continue;
				Match set = Set.Match(text);
				if (set.Success)
					values[set.Groups[1].Value.ToUpperInvariant()] = Evaluate(db, transaction, set.Groups[2].Value, values);
				else
					Run(db, transaction, Named(text, values), values);
			}
			foreach (Parameter parameter in marked)
				parameter.Value = values[parameter.Name];
			return marked;
		}

		static object Evaluate(SqliteConnection db, SqliteTransaction transaction, string expression, Dictionary<string, object> values)
		{
			using (var statement = Command(db, transaction, "SELECT " + Named(expression, values), values))
				return statement.ExecuteScalar();
		}

		static void Run(SqliteConnection db, SqliteTransaction transaction, string sql, Dictionary<string, object> values)
		{
			using (var statement = Command(db, transaction, sql, values))
				statement.ExecuteNonQuery();
		}

		static SqliteCommand Command(SqliteConnection db, SqliteTransaction transaction, string sql, Dictionary<string, object> values)
		{
			var statement = new SqliteCommand(sql, db, transaction);
			if (values != null)
			{
				foreach (KeyValuePair<string, object> value in values)
				{
					if (sql.Contains(":p_" + value.Key))
						statement.Parameters.Add(new SqliteParameter("p_" + value.Key, value.Value));
				}
			}
			return statement;
		}

		// The statement with each parameter's name (outside quotes) as a named SQLite parameter.
		static string Named(string sql, Dictionary<string, object> values)
		{
			var text = new StringBuilder();
			foreach (string piece in Regex.Split(sql, "('[^']*')"))
			{
				if (piece.StartsWith("'"))
				{
					text.Append(piece);
					continue;
				}
				text.Append(Regex.Replace(piece, @"\b\w+\b", word =>
					values.ContainsKey(word.Value.ToUpperInvariant()) ? ":p_" + word.Value.ToUpperInvariant() : word.Value));
			}
			return text.ToString();
		}
	}
}
