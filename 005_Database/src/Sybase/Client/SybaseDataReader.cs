using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Database.Common;
using JalroNia.Sybase.TdsSecurity;

namespace Sybase.Client
{
	/// <summary>
	/// Reads the result sets of a command's response, row by row, from the session that runs it.
	/// Closing the reader reads the rest of the response (output parameters and return status
	/// included) and frees the session.
	/// </summary>
	public sealed class SybaseDataReader : DbDataReader
	{
		private SybaseCommand m_command;
		private readonly SybaseConnection m_connection;
		private readonly TdsSession m_request;
		private readonly CommandBehavior m_behavior;
		private ItemGroup m_result;
		private bool m_hasRows;
		private bool m_onRow;
		private bool m_closed;
		private int m_recordsAffected = -1;
		private DataTable m_schemaTable;

		internal SybaseDataReader(SybaseCommand command, TdsSession request, CommandBehavior behavior)
		{
			m_command = command;
			m_connection = command.Connection;
			m_request = request;
			m_behavior = behavior;
			StartResult(request.NextResultSet());
		}

		private void StartResult(bool found)
		{
			m_schemaTable = null;
			m_onRow = false;
			if (found)
			{
				m_result = m_request.CurrentResult;
				m_hasRows = !m_request.ResultDone;
			}
			else
			{
				m_result = null;
				m_hasRows = false;
			}
		}

		public override int Depth
		{
			get { return 0; }
		}

		public override int FieldCount
		{
			get
			{
				CheckOpen("FieldCount");
				return m_result == null ? 0 : m_result.Count;
			}
		}

		public override bool HasRows
		{
			get { return m_hasRows; }
		}

		public override bool IsClosed
		{
			get { return m_closed; }
		}

		public override int RecordsAffected
		{
			get { return m_closed ? m_recordsAffected : m_request.RecordsAffected; }
		}

		public override object this[int ordinal]
		{
			get { return GetValue(ordinal); }
		}

		public override object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		public override bool Read()
		{
			CheckOpen("Read");
			m_onRow = false;
			if (m_result == null || m_request.ResultDone)
			{
				return false;
			}
			if ((m_behavior & CommandBehavior.SingleRow) != 0 && m_request.RowCount > 0)
			{
				return false;
			}
			m_onRow = m_request.ReadRowset();
			return m_onRow;
		}

		public override bool NextResult()
		{
			CheckOpen("NextResult");
			while (m_result != null && !m_request.ResultDone && m_request.ReadRowset())
			{
			}
			if ((m_behavior & CommandBehavior.SingleResult) != 0)
			{
				StartResult(false);
				return false;
			}
			StartResult(m_request.NextResultSet());
			return m_result != null;
		}

		public override void Close()
		{
			if (m_closed)
			{
				return;
			}
			m_closed = true;
			try
			{
				m_request.EndRequest();
			}
			finally
			{
				m_recordsAffected = m_request.RecordsAffected;
				if (m_result != null)
				{
					m_result.CloseAll();
				}
				m_command.OpenReader = null;
				m_command.TdsOperation = null;
				if (m_connection.State == ConnectionState.Open)
				{
					m_connection.Session.UntrackReader(this);
					if ((m_behavior & CommandBehavior.CloseConnection) != 0)
					{
						m_connection.Close();
					}
				}
			}
		}

		private void CheckOpen(string method)
		{
			if (m_closed)
			{
				throw ExceptionFactory.CreateDataReaderClosed(method);
			}
		}

		private ColumnValue GetColumn(int ordinal)
		{
			CheckOpen("GetValue");
			if (m_result == null || ordinal < 0 || ordinal >= m_result.Count)
			{
				throw ExceptionFactory.CreateInvalidColumnIndex();
			}
			return m_result.Items[ordinal];
		}

		private ColumnValue GetRowColumn(int ordinal)
		{
			ColumnValue column = GetColumn(ordinal);
			if (!m_onRow)
			{
				throw ExceptionFactory.CreateDataReaderNoData();
			}
			return column;
		}

		public override string GetName(int ordinal)
		{
			return GetColumn(ordinal).ColumnName;
		}

		public override int GetOrdinal(string name)
		{
			CheckOpen("GetOrdinal");
			if (m_result != null)
			{
				for (int i = 0; i < m_result.Count; i++)
				{
					if (m_result.Items[i].ColumnName == name)
						return i;
				}
				for (int i = 0; i < m_result.Count; i++)
				{
					if (string.Compare(m_result.Items[i].ColumnName, name, true, CultureInfo.InvariantCulture) == 0)
						return i;
				}
			}
			throw ExceptionFactory.CreateIndexOutOfRange();
		}

		public override string GetDataTypeName(int ordinal)
		{
			return GetColumn(ordinal).DataTypeName;
		}

		public override Type GetFieldType(int ordinal)
		{
			return GetColumn(ordinal).FieldType;
		}

		public override object GetValue(int ordinal)
		{
			return GetRowColumn(ordinal).GetValue();
		}

		public override int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
			{
				values[i] = GetValue(i);
			}
			return count;
		}

		public override bool IsDBNull(int ordinal)
		{
			return GetRowColumn(ordinal).IsDBNull;
		}

		public override bool GetBoolean(int ordinal)
		{
			return GetRowColumn(ordinal).GetBoolean();
		}

		public override byte GetByte(int ordinal)
		{
			return GetRowColumn(ordinal).GetByte();
		}

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return GetRowColumn(ordinal).GetBytes(dataOffset, buffer, bufferOffset, length);
		}

		public override char GetChar(int ordinal)
		{
			string value = GetString(ordinal);
			if (value.Length == 0)
				throw ExceptionFactory.CreateInvalidCast();
			return value[0];
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return GetRowColumn(ordinal).GetChars(dataOffset, buffer, bufferOffset, length);
		}

		public override DateTime GetDateTime(int ordinal)
		{
			return GetRowColumn(ordinal).GetDateTime();
		}

		public override decimal GetDecimal(int ordinal)
		{
			return GetRowColumn(ordinal).GetDecimal();
		}

		public override double GetDouble(int ordinal)
		{
			return GetRowColumn(ordinal).GetDouble();
		}

		public override float GetFloat(int ordinal)
		{
			return GetRowColumn(ordinal).GetFloat();
		}

		public override Guid GetGuid(int ordinal)
		{
			object value = GetValue(ordinal);
			if (value is byte[])
				return new Guid((byte[])value);
			return new Guid((string)value);
		}

		public override short GetInt16(int ordinal)
		{
			return GetRowColumn(ordinal).GetInt16();
		}

		public override int GetInt32(int ordinal)
		{
			return GetRowColumn(ordinal).GetInt32();
		}

		public override long GetInt64(int ordinal)
		{
			return GetRowColumn(ordinal).GetInt64();
		}

		public override string GetString(int ordinal)
		{
			ColumnValue column = GetRowColumn(ordinal);
			if (column.IsDBNull)
				throw ExceptionFactory.CreateInvalidCast();
			return column.GetStringValue();
		}

		public override IEnumerator GetEnumerator()
		{
			return new DbEnumerator(this, (m_behavior & CommandBehavior.CloseConnection) != 0);
		}

		/// <summary>
		/// One row per column, from the column's format: name, size, precision and scale, type,
		/// and the key, identity, nullable and read-only flags the server sent.
		/// </summary>
		public override DataTable GetSchemaTable()
		{
			CheckOpen("GetSchemaTable");
			if (m_result == null)
				return null;
			if (m_schemaTable != null)
				return m_schemaTable;
			DataTable table = new DataTable("SchemaTable");
			table.Locale = CultureInfo.InvariantCulture;
			table.Columns.Add(SchemaTableColumn.ColumnName, typeof(string));
			table.Columns.Add(SchemaTableColumn.ColumnOrdinal, typeof(int));
			table.Columns.Add(SchemaTableColumn.ColumnSize, typeof(int));
			table.Columns.Add(SchemaTableColumn.NumericPrecision, typeof(short));
			table.Columns.Add(SchemaTableColumn.NumericScale, typeof(short));
			table.Columns.Add(SchemaTableColumn.DataType, typeof(Type));
			table.Columns.Add(SchemaTableColumn.ProviderType, typeof(int));
			table.Columns.Add(SchemaTableColumn.IsLong, typeof(bool));
			table.Columns.Add(SchemaTableColumn.AllowDBNull, typeof(bool));
			table.Columns.Add(SchemaTableOptionalColumn.IsReadOnly, typeof(bool));
			table.Columns.Add(SchemaTableOptionalColumn.IsRowVersion, typeof(bool));
			table.Columns.Add(SchemaTableColumn.IsUnique, typeof(bool));
			table.Columns.Add(SchemaTableColumn.IsKey, typeof(bool));
			table.Columns.Add(SchemaTableOptionalColumn.IsAutoIncrement, typeof(bool));
			table.Columns.Add(SchemaTableOptionalColumn.IsHidden, typeof(bool));
			table.Columns.Add(SchemaTableColumn.IsExpression, typeof(bool));
			table.Columns.Add(SchemaTableColumn.IsAliased, typeof(bool));
			table.Columns.Add(SchemaTableOptionalColumn.BaseCatalogName, typeof(string));
			table.Columns.Add(SchemaTableColumn.BaseSchemaName, typeof(string));
			table.Columns.Add(SchemaTableColumn.BaseTableName, typeof(string));
			table.Columns.Add(SchemaTableColumn.BaseColumnName, typeof(string));
			table.Columns.Add("DataTypeName", typeof(string));
			for (int i = 0; i < m_result.Count; i++)
			{
				ColumnValue column = m_result.Items[i];
				DataRow row = table.NewRow();
				row[SchemaTableColumn.ColumnName] = column.ColumnName;
				row[SchemaTableColumn.ColumnOrdinal] = i;
				row[SchemaTableColumn.ColumnSize] = column.ColumnSize;
				row[SchemaTableColumn.NumericPrecision] = (short)column.NumericPrecision;
				row[SchemaTableColumn.NumericScale] = column.NumericScale;
				row[SchemaTableColumn.DataType] = column.FieldType;
				row[SchemaTableColumn.ProviderType] = (int)column.SybaseDbType;
				row[SchemaTableColumn.IsLong] = column.IsLong;
				row[SchemaTableColumn.AllowDBNull] = column.AllowDBNull;
				row[SchemaTableOptionalColumn.IsReadOnly] = column.IsReadOnly;
				row[SchemaTableOptionalColumn.IsRowVersion] = column.IsTimestamp;
				row[SchemaTableColumn.IsUnique] = false;
				row[SchemaTableColumn.IsKey] = column.IsKey;
				row[SchemaTableOptionalColumn.IsAutoIncrement] = column.IsAutoIncrement;
				row[SchemaTableOptionalColumn.IsHidden] = column.IsHidden;
				row[SchemaTableColumn.IsExpression] = column.IsExpression;
				row[SchemaTableColumn.IsAliased] = column.BaseColumnName != null && column.BaseColumnName != column.ColumnName;
				row[SchemaTableOptionalColumn.BaseCatalogName] = column.BaseCatalogName;
				row[SchemaTableColumn.BaseSchemaName] = column.BaseSchemaName;
				row[SchemaTableColumn.BaseTableName] = column.BaseTableName;
				row[SchemaTableColumn.BaseColumnName] = column.BaseColumnName;
				row["DataTypeName"] = column.DataTypeName;
				table.Rows.Add(row);
			}
			m_schemaTable = table;
			return table;
		}

		/// <summary>
		/// Other parts tell this provider's reader by this name (the provider's invariant name).
		/// </summary>
		public override string ToString()
		{
			return "JalroNia.Sybase.SybaseDataReader";
		}
	}
}
