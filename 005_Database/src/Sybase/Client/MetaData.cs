using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Database.Common;
using MiviTra.Common;

namespace Sybase.Client
{
	/// <summary>
	/// The base of the catalog collections: Fill defines the collection's columns, runs the
	/// collection's catalog command and passes each row the command returns through FilterRow
	/// and FillRow into the collection's table.
	/// </summary>
	internal abstract class MetaData : IDisposable
	{
		protected DataTable _MetaDataTable;
		protected PooledConnection _InternalConnection;
		protected DbConnection _SybaseConnection;
		private string[] _restrictions;
		private CommandHolder _holder;

		internal DataTable Result
		{
			get { return _MetaDataTable; }
		}

		protected object GetRestriction(int index)
		{
			if (_restrictions == null || index >= _restrictions.Length)
			{
				return null;
			}
			return _restrictions[index];
		}

		/// <summary>
		/// Whether the session still allows the catalog feature the option names (a feature the
		/// server refused is cleared from the session's options).
		/// </summary>
		protected bool IsOptionSet(SybaseFlagOptions option)
		{
			TdsConnection session = _InternalConnection as TdsConnection;
			return session != null && (session.CompatibilityOptions & option) == option;
		}

		protected virtual void DefineColumns()
		{
		}

		/// <summary>
		/// Sets the command that returns the collection's rows; a collection without one is not
		/// supported.
		/// </summary>
		protected virtual void PrepareCommand(CommandHolder holder)
		{
			throw ExceptionFactory.CreateNotSupported();
		}

		protected virtual bool FilterRow(object[] values, CommandHolder context)
		{
			return true;
		}

		/// <summary>
		/// By default the command's columns fill the collection's columns in order.
		/// </summary>
		protected virtual void FillRow(object[] values, object[] row, CommandHolder context)
		{
			for (int i = 0; i < row.Length && i < values.Length; i++)
			{
				row[i] = values[i];
			}
		}

		internal void Fill(string collectionName, string[] restrictions, DbConnection connection, PooledConnection session)
		{
			_restrictions = restrictions;
			_SybaseConnection = connection;
			_InternalConnection = session;
			_MetaDataTable = new DataTable(collectionName);
			_MetaDataTable.Locale = CultureInfo.InvariantCulture;
			DefineColumns();
			_holder = new CommandHolder();
			PrepareCommand(_holder);
			using (DbDataReader reader = _holder.Command.ExecuteReader())
			{
				object[] values = new object[reader.FieldCount];
				while (reader.Read())
				{
					reader.GetValues(values);
					for (int i = 0; i < values.Length; i++)
					{
						if (values[i] is string)
						{
							values[i] = ((string)values[i]).TrimEnd();
						}
					}
					if (!FilterRow(values, _holder))
					{
						continue;
					}
					object[] row = new object[_MetaDataTable.Columns.Count];
					FillRow(values, row, _holder);
					for (int i = 0; i < row.Length; i++)
					{
						if (row[i] == null)
						{
							row[i] = DBNull.Value;
						}
					}
					_MetaDataTable.Rows.Add(row);
				}
			}
		}

		/// <summary>
		/// A command on the collection's connection.
		/// </summary>
		protected DbCommand CreateCommand(string text)
		{
			DbCommand command = _SybaseConnection.CreateCommand();
			command.CommandText = text;
			return command;
		}

		public void Dispose()
		{
			if (_holder != null && _holder.Command != null)
			{
				_holder.Command.Dispose();
			}
		}
	}
}
