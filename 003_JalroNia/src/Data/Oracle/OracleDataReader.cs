using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Reads the rows of a query, or the result sets of the ref cursors a procedure returned,
	/// forward only. The rows come from the command's cursor (OracleCursor) and the values from
	/// its columns (OracleColumn); Close hands the cursor back to the session.
	/// </summary>
	public sealed class OracleDataReader : DbDataReader
	{
		private OracleCursor m_cursor;
		private OracleRefCursorInfo[] m_refCursors;
		private OracleCursor m_refCursor;
		private int m_currentRefCursorPosition = -1;
		private OracleColumnCollection m_columns;
		private readonly OracleConnection m_connection;
		private readonly OracleCommand m_command;
		private readonly CommandBehavior m_behavior;
		private readonly int m_rowsetSize;
		private readonly int m_recordsAffected;
		private bool m_closed;
		private bool m_onRow;
		private bool m_userRequestCancel;

		internal OracleDataReader(OracleCursor cursor, OracleRefCursorInfo[] refCursors, OracleConnection connection,
			OracleCommand command, CommandBehavior behavior, int rowsetSize, int recordsAffected)
		{
			m_cursor = cursor;
			m_connection = connection;
			m_command = command;
			m_behavior = behavior;
			m_rowsetSize = rowsetSize;
			m_recordsAffected = recordsAffected;
			if (refCursors == null || refCursors.Length == 0)
			{
				m_columns = cursor.GatherColumnInfo();
			}
			else
			{
				m_refCursors = refCursors;
				m_refCursor = new OracleCursor(cursor.Connection, 0);
				m_refCursor.Timeout = cursor.Timeout;
				m_currentRefCursorPosition = 0;
				m_refCursor.UseRefCursor(refCursors[0], rowsetSize);
				m_columns = m_refCursor.GatherColumnInfo();
			}
			cursor.Connection.AddReader(this);
		}

		private OracleCursor CurrentCursor
		{
			get { return m_refCursor == null ? m_cursor : m_refCursor; }
		}

		/// <summary>Set by Cancel when the server could not be interrupted: the next Read stops with the cancel error.</summary>
		internal bool UserRequestCancel
		{
			get { return m_userRequestCancel; }
			set { m_userRequestCancel = value; }
		}

		private void CheckCancel()
		{
			if (m_userRequestCancel)
			{
				m_userRequestCancel = false;
				throw OEM.UserCanceledOperation();
			}
		}

		private void CheckOpen()
		{
			if (m_closed)
				throw CEM.CreateDataReaderClosed("Read");
		}

		private OracleColumn Column(int ordinal)
		{
			CheckOpen();
			if (m_columns == null || ordinal < 0 || ordinal >= VisibleFieldCount)
				throw CEM.CreateIndexOutOfRange();
			if (!m_onRow)
				throw CEM.CreateDataReaderNoData();
			return m_columns[ordinal];
		}

		private OracleColumn Describe(int ordinal)
		{
			CheckOpen();
			if (m_columns == null || ordinal < 0 || ordinal >= VisibleFieldCount)
				throw CEM.CreateIndexOutOfRange();
			return m_columns[ordinal];
		}

		public override int Depth
		{
			get { return 0; }
		}

		public override int FieldCount
		{
			get
			{
				CheckOpen();
				return VisibleFieldCount;
			}
		}

		/// <summary>The columns without the hidden ROWID that KeyInfo adds at the end.</summary>
		public override int VisibleFieldCount
		{
			get
			{
				if (m_columns == null)
					return 0;
				int count = m_columns.Count;
				if (count > 0 && m_columns[count - 1].IsHidden)
					count--;
				return count;
			}
		}

		public override bool HasRows
		{
			get
			{
				CheckOpen();
				CheckCancel();
				return m_columns != null && CurrentCursor.HasRows;
			}
		}

		public override bool IsClosed
		{
			get { return m_closed; }
		}

		public override int RecordsAffected
		{
			get { return m_recordsAffected; }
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
			CheckOpen();
			CheckCancel();
			m_onRow = false;
			if (m_columns == null)
				return false;
			m_onRow = CurrentCursor.Read();
			return m_onRow;
		}

		/// <summary>Moves to the next ref cursor's result; a query has one result only.</summary>
		public override bool NextResult()
		{
			CheckOpen();
			m_onRow = false;
			m_columns = null;
			if (m_refCursors != null)
			{
				m_refCursor.CloseCursorHandle();
				m_currentRefCursorPosition++;
				if (m_currentRefCursorPosition < m_refCursors.Length)
				{
					m_refCursor.UseRefCursor(m_refCursors[m_currentRefCursorPosition], m_rowsetSize);
					m_columns = m_refCursor.GatherColumnInfo();
					return true;
				}
			}
			else if (m_cursor != null)
			{
				m_cursor.AllRowsFetched = true;
			}
			return false;
		}

		public override void Close()
		{
			if (m_closed)
				return;
			m_closed = true;
			m_onRow = false;
			OracleSession session = m_cursor.Connection;
			try
			{
				if (m_refCursors != null)
				{
					m_refCursor.CloseCursorHandle();
					for (m_currentRefCursorPosition++; m_currentRefCursorPosition < m_refCursors.Length; m_currentRefCursorPosition++)
					{
						m_refCursor.UseRefCursor(m_refCursors[m_currentRefCursorPosition], m_rowsetSize);
						m_refCursor.CloseCursorHandle();
					}
				}
				session.ReleaseCursor(m_cursor);
			}
			catch (OracleException e)
			{
				// The server's answer to a cancelled fetch ends the reader like any close.
				if (e.Number != 1013)
					throw;
			}
			finally
			{
				session.RemoveReader(this);
				m_cursor = null;
				m_refCursor = null;
				m_refCursors = null;
				if ((m_behavior & CommandBehavior.CloseConnection) != 0 && m_connection != null)
					m_connection.Close();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Close();
			base.Dispose(disposing);
		}

		public override string GetName(int ordinal)
		{
			return Describe(ordinal).ColumnName;
		}

		public override string GetDataTypeName(int ordinal)
		{
			return Describe(ordinal).NativeTypeName;
		}

		public override Type GetFieldType(int ordinal)
		{
			return Describe(ordinal).ExposedType;
		}

		/// <summary>The provider type of a column.</summary>
		public OracleDbType GetOracleDbType(int ordinal)
		{
			return Describe(ordinal).ProviderType;
		}

		public override int GetOrdinal(string name)
		{
			CheckOpen();
			if (m_columns != null)
			{
				for (int i = 0; i < VisibleFieldCount; i++)
				{
					if (String.Compare(m_columns[i].ColumnName, name, StringComparison.OrdinalIgnoreCase) == 0)
						return i;
				}
			}
			throw CEM.CreateIndexOutOfRange();
		}

		public override object GetValue(int ordinal)
		{
			return Column(ordinal).getData();
		}

		public override int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
				values[i] = GetValue(i);
			return count;
		}

		public override bool IsDBNull(int ordinal)
		{
			return Column(ordinal).isNull();
		}

		private object NotNull(int ordinal)
		{
			object value = GetValue(ordinal);
			if (value == DBNull.Value)
				throw CEM.CreateInvalidCast();
			return value;
		}

		public override bool GetBoolean(int ordinal)
		{
			return Convert.ToBoolean(NotNull(ordinal));
		}

		public override byte GetByte(int ordinal)
		{
			return Convert.ToByte(NotNull(ordinal));
		}

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			OracleColumn column = Column(ordinal);
			if (column.isNull())
				throw CEM.CreateInvalidCast();
			return column.GetBytes(dataOffset, buffer, bufferOffset, length);
		}

		public override char GetChar(int ordinal)
		{
			return Convert.ToChar(NotNull(ordinal));
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			OracleColumn column = Column(ordinal);
			if (column.isNull())
				throw CEM.CreateInvalidCast();
			return column.getChars(dataOffset, buffer, bufferOffset, length);
		}

		public override DateTime GetDateTime(int ordinal)
		{
			return Convert.ToDateTime(NotNull(ordinal));
		}

		public override decimal GetDecimal(int ordinal)
		{
			NotNull(ordinal);
			return Column(ordinal).getDecimal();
		}

		public override double GetDouble(int ordinal)
		{
			NotNull(ordinal);
			return Column(ordinal).getDouble();
		}

		public override float GetFloat(int ordinal)
		{
			NotNull(ordinal);
			return Column(ordinal).getFloat();
		}

		public override Guid GetGuid(int ordinal)
		{
			object value = NotNull(ordinal);
			return value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
		}

		public override short GetInt16(int ordinal)
		{
			NotNull(ordinal);
			return Column(ordinal).getInt16();
		}

		public override int GetInt32(int ordinal)
		{
			NotNull(ordinal);
			return Column(ordinal).getInt32();
		}

		public override long GetInt64(int ordinal)
		{
			NotNull(ordinal);
			return Column(ordinal).getInt64();
		}

		public override string GetString(int ordinal)
		{
			NotNull(ordinal);
			return Column(ordinal).getString();
		}

		public override IEnumerator GetEnumerator()
		{
			return new DbEnumerator(this, (m_behavior & CommandBehavior.CloseConnection) != 0);
		}

		/// <summary>
		/// One row per column with the standard schema columns, filled from the column's
		/// describe (and from the key queries when the command ran with KeyInfo).
		/// </summary>
		public override DataTable GetSchemaTable()
		{
			CheckOpen();
			if (m_columns == null)
				return null;
			DataTable table = new DataTable("SchemaTable");
			table.Locale = System.Globalization.CultureInfo.InvariantCulture;
			DataColumnCollection c = table.Columns;
			c.Add(SchemaTableColumn.ColumnName, typeof(string));
			c.Add(SchemaTableColumn.ColumnOrdinal, typeof(int));
			c.Add(SchemaTableColumn.ColumnSize, typeof(int));
			c.Add(SchemaTableColumn.NumericPrecision, typeof(short));
			c.Add(SchemaTableColumn.NumericScale, typeof(short));
			c.Add(SchemaTableColumn.DataType, typeof(Type));
			c.Add(SchemaTableColumn.ProviderType, typeof(int));
			c.Add(SchemaTableColumn.IsLong, typeof(bool));
			c.Add(SchemaTableColumn.AllowDBNull, typeof(bool));
			c.Add(SchemaTableOptionalColumn.IsReadOnly, typeof(bool));
			c.Add(SchemaTableOptionalColumn.IsRowVersion, typeof(bool));
			c.Add(SchemaTableColumn.IsUnique, typeof(bool));
			c.Add(SchemaTableColumn.IsKey, typeof(bool));
			c.Add(SchemaTableOptionalColumn.IsAutoIncrement, typeof(bool));
			c.Add(SchemaTableColumn.BaseSchemaName, typeof(string));
			c.Add(SchemaTableOptionalColumn.BaseCatalogName, typeof(string));
			c.Add(SchemaTableColumn.BaseTableName, typeof(string));
			c.Add(SchemaTableColumn.BaseColumnName, typeof(string));
			c.Add(SchemaTableColumn.IsAliased, typeof(bool));
			c.Add(SchemaTableColumn.IsExpression, typeof(bool));
			c.Add("DataTypeName", typeof(string));
			c.Add(SchemaTableOptionalColumn.IsHidden, typeof(bool));
			for (int i = 0; i < m_columns.Count; i++)
			{
				OracleColumn column = m_columns[i];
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
				row[SchemaTableOptionalColumn.IsReadOnly] = column.IsReadOnly == CommonTertiary.TRUE;
				row[SchemaTableOptionalColumn.IsRowVersion] = column.IsRowVersion;
				row[SchemaTableColumn.IsUnique] = column.IsUnique == CommonTertiary.TRUE;
				row[SchemaTableColumn.IsKey] = column.IsKeyColumn == CommonTertiary.TRUE;
				row[SchemaTableOptionalColumn.IsAutoIncrement] = false;
				row[SchemaTableColumn.BaseSchemaName] = (object)column.BaseSchemaName ?? DBNull.Value;
				row[SchemaTableColumn.BaseTableName] = (object)column.BaseTableName ?? DBNull.Value;
				row[SchemaTableColumn.BaseColumnName] = (object)column.BaseColumnName ?? DBNull.Value;
				row[SchemaTableColumn.IsAliased] = column.BaseColumnName != null && column.BaseColumnName != column.ColumnName;
				row[SchemaTableColumn.IsExpression] = column.IsExpression == CommonTertiary.TRUE;
				row["DataTypeName"] = column.NativeTypeName;
				row[SchemaTableOptionalColumn.IsHidden] = column.IsHidden;
				table.Rows.Add(row);
			}
			return table;
		}
	}
}
