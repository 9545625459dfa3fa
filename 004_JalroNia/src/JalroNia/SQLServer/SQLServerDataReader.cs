using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using MiviTra.Common;
using JalroNia.SQLServer.Tds;

namespace JalroNia.SQLServer
{
	/// <summary>
	/// Reads the result sets of a command's reply: rows come from the request one at a time
	/// (getRow), the next result set from processReply, and the values from the request's
	/// SQLServerColumnCollection.
	/// </summary>
	public sealed class SQLServerDataReader : DbDataReader
	{
		internal const string Footprint = "$Revision:   1.23.4.0  $";

		private SQLServerConnection m_connection;
		private SQLServerTDSRequest m_request;
		private SQLServerCommand m_command;
		private readonly CommandBehavior m_behavior;
		private SQLServerColumnCollection m_columns;
		private bool m_inResult;
		private bool m_hasRow;
		private bool m_isClosed;
		private int m_recordsAffected = -1;
		private DataTable m_schemaTable;

		internal SQLServerDataReader(SQLServerConnection connection, SQLServerTDSRequest request, SQLServerCommand command, CommandBehavior behavior)
		{
			m_connection = connection;
			m_request = request;
			m_command = command;
			m_behavior = behavior;
			command.OpenReader = this;
			connection.Session.AddReader(this);
			StartResult();
		}

		/// <summary>
		/// The request stands at a result set when it has read a COLMETADATA token and stopped in
		/// front of its rows.
		/// </summary>
		private void StartResult()
		{
			m_schemaTable = null;
			m_hasRow = false;
			m_columns = m_request.columns;
			m_inResult = m_columns != null;
			if (m_inResult)
			{
				m_columns.tdsToCol();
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
				return m_columns == null ? 0 : m_columns.Count;
			}
		}

		public override bool HasRows
		{
			get
			{
				CheckOpen("HasRows");
				return m_inResult && (m_hasRow || m_request.hasRows());
			}
		}

		public override bool IsClosed
		{
			get { return m_isClosed; }
		}

		public override int RecordsAffected
		{
			get { return m_isClosed ? m_recordsAffected : m_request.numRowsAffected; }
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
			m_hasRow = false;
			if (!m_inResult)
			{
				return false;
			}
			if ((m_behavior & CommandBehavior.SingleRow) != 0 && m_request.m_totalRowsFetched > 0)
			{
				return false;
			}
			if (m_request.getRow())
			{
				m_hasRow = true;
				return true;
			}
			m_inResult = false;
			return false;
		}

		public override bool NextResult()
		{
			CheckOpen("NextResult");
			while (m_inResult && m_request.getRow())
			{
			}
			m_inResult = false;
			m_hasRow = false;
			if ((m_behavior & CommandBehavior.SingleResult) != 0)
			{
				return false;
			}
			m_request.resetForNextResult();
			if (m_request.processReply())
			{
				StartResult();
				return m_inResult;
			}
			return false;
		}

		/// <summary>
		/// Reads the reply to its end, so that output parameters and the return value reach the
		/// command's parameters, then ends the request.
		/// </summary>
		public override void Close()
		{
			if (m_isClosed)
			{
				return;
			}
			try
			{
				if (m_command.tdsResponse == m_request && m_command.ThrowCancelException == false)
				{
					while (NextResult())
					{
					}
				}
			}
			finally
			{
				m_recordsAffected = m_request.numRowsAffected;
				m_isClosed = true;
				try
				{
					m_command.ReleaseRequest();
				}
				finally
				{
					m_command.OpenReader = null;
					if (m_connection.State == ConnectionState.Open)
					{
						m_connection.Session.RemoveReader(this);
					}
					if ((m_behavior & CommandBehavior.CloseConnection) != 0)
					{
						m_connection.Close();
					}
				}
			}
		}

		public override DataTable GetSchemaTable()
		{
			CheckOpen("GetSchemaTable");
			if (m_columns == null)
			{
				return null;
			}
			if (m_schemaTable == null)
			{
				DataTable table = CommonUtility.CreateSchemaTable(m_columns.Count);
				table.Columns.Add(new DataColumn(SchemaTableOptionalColumn.BaseCatalogName, typeof(string)));
				table.Columns.Add(new DataColumn(SchemaTableOptionalColumn.IsAutoIncrement, typeof(bool)));
				table.Columns.Add(new DataColumn(SchemaTableOptionalColumn.IsRowVersion, typeof(bool)));
				table.Columns.Add(new DataColumn(SchemaTableOptionalColumn.IsHidden, typeof(bool)));
				table.Columns.Add(new DataColumn(SchemaTableOptionalColumn.IsReadOnly, typeof(bool)));
				table.Columns.Add(new DataColumn("DataTypeName", typeof(string)));
				for (int i = 0; i < m_columns.Count; i++)
				{
					SQLServerColumn column = m_columns[i];
					DataRow row = table.NewRow();
					row[SchemaTableColumn.ColumnName] = column.ColumnName;
					row[SchemaTableColumn.ColumnOrdinal] = i;
					row[SchemaTableColumn.ColumnSize] = column.ColumnSize;
					row[SchemaTableColumn.NumericPrecision] = (short)column.Precision;
					row[SchemaTableColumn.NumericScale] = column.Scale;
					row[SchemaTableColumn.DataType] = column.ExposedType;
					row[SchemaTableColumn.ProviderType] = (int)column.ProviderType;
					row[SchemaTableColumn.IsLong] = column.IsLong;
					row[SchemaTableColumn.AllowDBNull] = column.AllowDBNull;
					row[SchemaTableColumn.IsAliased] = column.IsAliased;
					row[SchemaTableColumn.IsExpression] = column.IsExpression;
					row[SchemaTableColumn.IsKey] = column.IsKeyColumn;
					row[SchemaTableColumn.IsUnique] = column.IsUnique;
					row[SchemaTableColumn.BaseSchemaName] = (object)column.BaseSchemaName ?? DBNull.Value;
					row[SchemaTableColumn.BaseTableName] = (object)column.BaseTableName ?? DBNull.Value;
					row[SchemaTableColumn.BaseColumnName] = (object)column.BaseColumnName ?? DBNull.Value;
					row[SchemaTableOptionalColumn.BaseCatalogName] = (object)column.BaseCatalogName ?? DBNull.Value;
					row[SchemaTableOptionalColumn.IsAutoIncrement] = column.IsAutoIncrement;
					row[SchemaTableOptionalColumn.IsRowVersion] = column.IsRowVersion;
					row[SchemaTableOptionalColumn.IsHidden] = column.IsHidden;
					row[SchemaTableOptionalColumn.IsReadOnly] = column.IsReadOnly;
					row["DataTypeName"] = column.NativeTypeName;
					table.Rows.Add(row);
				}
				table.AcceptChanges();
				m_schemaTable = table;
			}
			return m_schemaTable;
		}

		public override string GetName(int ordinal)
		{
			return Column(ordinal, false).ColumnName;
		}

		public override int GetOrdinal(string name)
		{
			CheckOpen("GetOrdinal");
			int ordinal = m_columns == null ? -1 : m_columns.IndexOf(name);
			if (ordinal == -1)
			{
				throw CEM.CreateIndexOutOfRange();
			}
			return ordinal;
		}

		public override string GetDataTypeName(int ordinal)
		{
			return Column(ordinal, false).NativeTypeName;
		}

		public override Type GetFieldType(int ordinal)
		{
			return Column(ordinal, false).ExposedType;
		}

		public SQLServerDbType GetProviderType(int ordinal)
		{
			return Column(ordinal, false).ProviderType;
		}

		public override object GetValue(int ordinal)
		{
			return Column(ordinal, true).GetData();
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
			return Column(ordinal, true).IsNull();
		}

		public override bool GetBoolean(int ordinal)
		{
			return (bool)Data(ordinal);
		}

		public override byte GetByte(int ordinal)
		{
			return (byte)Data(ordinal);
		}

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return Column(ordinal, true).GetBytes(dataOffset, buffer, bufferOffset, length);
		}

		public override char GetChar(int ordinal)
		{
			return GetString(ordinal)[0];
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return Column(ordinal, true).GetChars(dataOffset, buffer, bufferOffset, length);
		}

		public override DateTime GetDateTime(int ordinal)
		{
			return (DateTime)Data(ordinal);
		}

		public override decimal GetDecimal(int ordinal)
		{
			NotNull(ordinal);
			return m_columns[ordinal].GetDecimal();
		}

		public override double GetDouble(int ordinal)
		{
			NotNull(ordinal);
			return m_columns[ordinal].GetDouble();
		}

		public override float GetFloat(int ordinal)
		{
			NotNull(ordinal);
			return m_columns[ordinal].GetFloat();
		}

		public override Guid GetGuid(int ordinal)
		{
			return (Guid)Data(ordinal);
		}

		public override short GetInt16(int ordinal)
		{
			NotNull(ordinal);
			return m_columns[ordinal].GetInt16();
		}

		public override int GetInt32(int ordinal)
		{
			NotNull(ordinal);
			return m_columns[ordinal].GetInt32();
		}

		public override long GetInt64(int ordinal)
		{
			NotNull(ordinal);
			return m_columns[ordinal].GetInt64();
		}

		public override string GetString(int ordinal)
		{
			NotNull(ordinal);
			return m_columns[ordinal].GetString();
		}

		public override IEnumerator GetEnumerator()
		{
			return new DbEnumerator(this, (m_behavior & CommandBehavior.CloseConnection) != 0);
		}

		/// <summary>
		/// The value of a column of the current row; a null value is an invalid cast.
		/// </summary>
		private object Data(int ordinal)
		{
			NotNull(ordinal);
			return m_columns[ordinal].GetData();
		}

		private void NotNull(int ordinal)
		{
			if (Column(ordinal, true).IsNull())
			{
				throw CEM.CreateInvalidCast();
			}
		}

		private SQLServerColumn Column(int ordinal, bool needRow)
		{
			CheckOpen("GetValue");
			if (m_columns == null || ordinal < 0 || ordinal >= m_columns.Count)
			{
				throw CEM.CreateColumnIndexOutOfRange();
			}
			if (needRow && !m_hasRow)
			{
				throw CEM.CreateDataReaderNoData();
			}
			return m_columns[ordinal];
		}

		private void CheckOpen(string method)
		{
			if (m_isClosed)
			{
				throw CEM.CreateDataReaderClosed(method);
			}
		}
	}
}
