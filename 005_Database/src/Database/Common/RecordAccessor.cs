/*
 * Gives callers one row-at-a-time interface over three kinds of source: a live IDataReader, the
 * rows of a DataTable filtered by row state, or an explicit DataRow array. Callers call Read until
 * it returns false and, after each true result, fetch column values by ordinal. Schema questions
 * such as type, nullability, size, precision and scale are answered per ordinal. Source tags which
 * kind of source is wrapped. The two DataTable cursors share DataTableAccessor, which keeps the
 * current row in Row and its position in RowIndex, where -1 means before the first row.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Database.Common
{
	internal abstract partial class RecordAccessor
	{
		internal const string SourceRevision = "$Revision:   1.7.2.0  $";
		internal const short DefaultShort = 0;
		/// <summary>
		/// Returned as the scale when none is known, by both the reader and the table accessors.
		/// </summary>
		internal const short MinShortValue = -32768;
		internal const int InvalidIndex = -1;
		internal const int NotFound = -1;

		/// <summary>
		/// Set by each concrete constructor: Code0 by default for readers, Code16 for table cursors
		/// and Code17 for row-array cursors.
		/// </summary>
		protected CommonColumnCode Source;
		/// <summary>
		/// Incremented by the table-based Read methods for each row they return.
		/// </summary>
		protected int ReadCount;

		internal abstract Type GetFieldType(int ordinal);
		internal abstract bool IsNullable(int ordinal);
		internal abstract short GetPrecision(int ordinal);
		internal abstract short GetScale(int ordinal);
		internal abstract int GetColumnSize(int ordinal);
		internal abstract int GetProviderType(int ordinal);
		internal abstract int GetOrdinal(string name);
		internal abstract bool Read();
		internal abstract object GetValue(int ordinal);
		internal abstract string GetString(int ordinal);
		internal abstract bool IsDBNull(int ordinal);
		internal abstract short GetInt16(int ordinal);
		internal abstract int GetInt32(int ordinal);
		internal abstract long GetInt64(int ordinal);
		internal abstract bool GetBoolean(int ordinal);
		internal abstract byte GetByte(int ordinal);
		internal abstract decimal GetDecimal(int ordinal);
		internal abstract double GetDouble(int ordinal);
		internal abstract float GetFloat(int ordinal);
		internal abstract DateTime GetDateTime(int ordinal);
		internal abstract char GetChar(int ordinal);
		internal abstract long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length);
		internal abstract long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length);

		internal CommonColumnCode SourceKind
		{
			get { return this.Source; }
		}

		internal virtual bool IsClosed
		{
			get { return false; }
		}

		protected RecordAccessor()
		{
		}
	}

	internal sealed class DataReaderAccessor : RecordAccessor
	{
		private IDataReader m_reader;
		private DataTable m_schemaTable;

		/// <summary>
		/// Wraps reader without reading from it; source becomes the Source tag.
		/// </summary>
		internal DataReaderAccessor(IDataReader reader, CommonColumnCode source)
		{
			this.Source = source;
			m_reader = reader;
		}

		internal DataReaderAccessor(IDataReader reader) : this(reader, CommonColumnCode.Code0)
		{
		}

		internal override int FieldCount
		{
			get { return m_reader.FieldCount; }
		}

		internal override Type GetFieldType(int ordinal)
		{
			return m_reader.GetFieldType(ordinal);
		}

		/// <summary>
		/// Fetches one cell of the reader's schema table, where row number ordinal describes result
		/// column ordinal. The table is loaded on the first call and cached. If the reader supplies
		/// no schema table, nothing is cached and null is returned. A missing schema column or a
		/// DBNull cell also gives null, which the callers turn into a default.
		/// </summary>
		private object GetSchemaValue(int ordinal, string columnName)
		{
			if (m_schemaTable == null)
			{
				m_schemaTable = m_reader.GetSchemaTable();
				if (m_schemaTable == null)
					return null;
			}
			DataRow row = m_schemaTable.Rows[ordinal];
			DataColumn column = m_schemaTable.Columns[columnName];
			if (column == null)
				return null;
			object value = row[column];
			if (value == null || value == DBNull.Value)
				return null;
			return value;
		}

		/// <summary>
		/// The typed overloads unbox, so the schema cell must hold exactly that type; a null result
		/// yields defaultValue.
		/// </summary>
		private bool GetSchemaValue(int ordinal, string columnName, bool defaultValue)
		{
			object value = GetSchemaValue(ordinal, columnName);
			if (value == null)
				return defaultValue;
			return (bool)value;
		}

		private int GetSchemaValue(int ordinal, string columnName, int defaultValue)
		{
			object value = GetSchemaValue(ordinal, columnName);
			if (value == null)
				return defaultValue;
			return (int)value;
		}

		private short GetSchemaValue(int ordinal, string columnName, short defaultValue)
		{
			object value = GetSchemaValue(ordinal, columnName);
			if (value == null)
				return defaultValue;
			return (short)value;
		}

		internal override bool IsNullable(int ordinal)
		{
			// Unknown nullability is reported as nullable.
			return GetSchemaValue(ordinal, SchemaTableColumn.AllowDBNull, true);
		}

		internal override int GetColumnSize(int ordinal)
		{
			return GetSchemaValue(ordinal, SchemaTableColumn.ColumnSize, -1);
		}

		internal override short GetPrecision(int ordinal)
		{
			return GetSchemaValue(ordinal, SchemaTableColumn.NumericPrecision, (short)0);
		}

		internal override short GetScale(int ordinal)
		{
			// MinShortValue is returned when no scale is known, matching DataTableAccessor.
			return GetSchemaValue(ordinal, SchemaTableColumn.NumericScale, MinShortValue);
		}

		internal override int GetProviderType(int ordinal)
		{
			return GetSchemaValue(ordinal, SchemaTableColumn.ProviderType, -1);
		}

		internal override bool IsClosed
		{
			get { return m_reader.IsClosed; }
		}

		internal override void Reset()
		{
			base.Reset();
		}

		/// <summary>
		/// Turns the reader's IndexOutOfRangeException for an unknown name into the
		/// column-not-found error, keeping the original as the inner exception.
		/// </summary>
		internal override int GetOrdinal(string name)
		{
			try
			{
				return m_reader.GetOrdinal(name);
			}
			catch (IndexOutOfRangeException e)
			{
				throw ExceptionFactory.CreateBulkSourceColumnNotFoundWithInner(name, e);
			}
		}

		internal override object GetValue(int ordinal)
		{
			return m_reader.GetValue(ordinal);
		}

		internal override bool IsDBNull(int ordinal)
		{
			return m_reader.IsDBNull(ordinal);
		}

		internal override decimal GetDecimal(int ordinal)
		{
			return m_reader.GetDecimal(ordinal);
		}

		internal override bool GetBoolean(int ordinal)
		{
			return m_reader.GetBoolean(ordinal);
		}

		internal override byte GetByte(int ordinal)
		{
			return m_reader.GetByte(ordinal);
		}

		internal override short GetInt16(int ordinal)
		{
			return m_reader.GetInt16(ordinal);
		}

		internal override int GetInt32(int ordinal)
		{
			return m_reader.GetInt32(ordinal);
		}

		internal override long GetInt64(int ordinal)
		{
			return m_reader.GetInt64(ordinal);
		}

		internal override string GetString(int ordinal)
		{
			return m_reader.GetString(ordinal);
		}

		internal override DateTime GetDateTime(int ordinal)
		{
			return m_reader.GetDateTime(ordinal);
		}

		internal override double GetDouble(int ordinal)
		{
			return m_reader.GetDouble(ordinal);
		}

		internal override float GetFloat(int ordinal)
		{
			return m_reader.GetFloat(ordinal);
		}

		internal override char GetChar(int ordinal)
		{
			return m_reader.GetChar(ordinal);
		}

		internal override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return m_reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		internal override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return m_reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
		}
	}

	internal abstract class DataTableAccessor : RecordAccessor
	{
		/// <summary>
		/// Table never changes. Row is the current row: null before the first Read and after the
		/// last.
		/// </summary>
		protected readonly DataTable Table;
		protected DataRow Row;
		protected int RowIndex = -1;

		internal DataTableAccessor(DataTable table)
		{
			Table = table;
		}

		internal override int FieldCount
		{
			get { return Table.Columns.Count; }
		}

		internal override Type GetFieldType(int ordinal)
		{
			return Table.Columns[ordinal].DataType;
		}

		internal override bool IsNullable(int ordinal)
		{
			return Table.Columns[ordinal].AllowDBNull;
		}

		internal override int GetColumnSize(int ordinal)
		{
			// DataColumn.MaxLength, which is -1 when the column sets no limit.
			return Table.Columns[ordinal].MaxLength;
		}

		/// <summary>
		/// DataTable does not track precision, scale or provider type, so these return the same
		/// fallback values as DataReaderAccessor.
		/// </summary>
		internal override short GetPrecision(int ordinal)
		{
			return 0;
		}

		internal override short GetScale(int ordinal)
		{
			return MinShortValue;
		}

		internal override int GetProviderType(int ordinal)
		{
			return -1;
		}

		internal override int GetOrdinal(string name)
		{
			// IndexOf returns -1 for an unknown name, which becomes the column-not-found error.
			int index = Table.Columns.IndexOf(name);
			if (index == -1)
				throw ExceptionFactory.CreateBulkSourceColumnNotFound(name);
			return index;
		}

		internal override object GetValue(int ordinal)
		{
			// Reads from Row, so Read must have returned true first.
			return Row[ordinal];
		}

		internal override bool IsDBNull(int ordinal)
		{
			return Row.IsNull(ordinal);
		}

		/// <summary>
		/// Each typed getter unboxes the cell, so the cell must hold exactly that type. A DBNull
		/// cell throws InvalidCastException, so check IsDBNull first.
		/// </summary>
		internal override decimal GetDecimal(int ordinal)
		{
			return (decimal)Row[ordinal];
		}

		internal override bool GetBoolean(int ordinal)
		{
			return (bool)Row[ordinal];
		}

		internal override byte GetByte(int ordinal)
		{
			return (byte)Row[ordinal];
		}

		internal override short GetInt16(int ordinal)
		{
			return (short)Row[ordinal];
		}

		internal override int GetInt32(int ordinal)
		{
			return (int)Row[ordinal];
		}

		internal override long GetInt64(int ordinal)
		{
			return (long)Row[ordinal];
		}

		internal override string GetString(int ordinal)
		{
			return (string)Row[ordinal];
		}

		internal override DateTime GetDateTime(int ordinal)
		{
			return (DateTime)Row[ordinal];
		}

		internal override double GetDouble(int ordinal)
		{
			return (double)Row[ordinal];
		}

		internal override float GetFloat(int ordinal)
		{
			return (float)Row[ordinal];
		}

		internal override char GetChar(int ordinal)
		{
			return (char)Row[ordinal];
		}

		/// <summary>
		/// With a null buffer, returns the total length. Otherwise copies from dataOffset and
		/// clamps length to what remains: 10 bytes, offset 4 and length 8 copy 6 bytes and return
		/// 6. An offset equal to the length copies 0; a larger offset throws the bad-offset error.
		/// </summary>
		internal override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			byte[] data = (byte[])Row[ordinal];
			if (buffer == null)
				return data.Length;
			if (dataOffset > data.Length)
				throw ExceptionFactory.CreateBadFieldOffset();
			if (length > data.Length - (int)dataOffset)
				length = data.Length - (int)dataOffset;
			Array.Copy(data, (int)dataOffset, buffer, bufferOffset, length);
			return length;
		}

		/// <summary>
		/// Same rules as GetBytes, applied to a string cell; with a null buffer, the string length
		/// is returned.
		/// </summary>
		internal override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			string data = (string)Row[ordinal];
			if (buffer == null)
			{
				length = data.Length;
			}
			else
			{
				if (dataOffset > data.Length)
					throw ExceptionFactory.CreateBadFieldOffset();
				if (length > data.Length - (int)dataOffset)
					length = data.Length - (int)dataOffset;
				data.CopyTo((int)dataOffset, buffer, bufferOffset, length);
			}
			return length;
		}

		internal override void Reset()
		{
			// Rewinds to before the first row.
			RowIndex = -1;
			Row = null;
			base.Reset();
		}
	}

	internal sealed class DataTableRowCursor : DataTableAccessor
	{
		private DataRowState m_rowStateFilter;
		private bool m_cleared;

		internal DataTableRowCursor(DataTable table, DataRowState rowStates) : base(table)
		{
			// Deleted is removed from the filter because IsSkipped always skips deleted rows.
			m_rowStateFilter = rowStates & ~DataRowState.Deleted;
			// Clearing the table closes this cursor through OnTableCleared.
			Table.TableCleared += new DataTableClearEventHandler(this.OnTableCleared);
			this.Source = CommonColumnCode.Code16;
		}

		/// <summary>
		/// Advances to the next row that IsSkipped accepts, or returns false at the end with Row
		/// left null. Returns false once the table has been cleared or Reset has run.
		/// </summary>
		internal override bool Read()
		{
			if (IsClosed)
				return false;
			if (m_cleared)
				throw ExceptionFactory.CreateInvalidOperation();
			if (RowIndex == -1)
				RowIndex = 0;
			else
				RowIndex++;
			if (RowIndex >= Table.Rows.Count)
			{
				Row = null;
				return false;
			}
			Row = Table.Rows[RowIndex];
			while (IsSkipped(Row))
			{
				RowIndex++;
				if (RowIndex >= Table.Rows.Count)
				{
					Row = null;
					return false;
				}
				Row = Table.Rows[RowIndex];
			}
			ReadCount++;
			return true;
		}

		internal override bool IsClosed
		{
			get { return m_cleared; }
		}

		private bool IsSkipped(DataRow row)
		{
			// Deleted rows are always skipped. A zero filter accepts every other row. Otherwise
			// the row state must share a bit with the filter, so with Added|Modified an Unchanged
			// row is skipped.
			return (row.RowState & DataRowState.Deleted) != 0
				|| (m_rowStateFilter != 0 && (row.RowState & m_rowStateFilter) == 0);
		}

		private void OnTableCleared(object sender, DataTableClearEventArgs e)
		{
			m_cleared = true;
		}

		internal override void Reset()
		{
			// Marks the cursor closed as well as rewinding it, so later Read calls return false.
			m_cleared = true;
			base.Reset();
		}
	}

	internal sealed class DataRowArrayCursor : DataTableAccessor
	{
		private readonly DataRow[] m_rows;

		/// <summary>
		/// An empty array gets a new empty DataTable, so Table is never null and FieldCount is 0.
		/// </summary>
		internal DataRowArrayCursor(DataRow[] rows) : base(rows.Length > 0 ? rows[0].Table : new DataTable())
		{
			m_rows = rows;
			this.Source = CommonColumnCode.Code17;
		}

		/// <summary>
		/// Walks the array in order with no row-state filter; column metadata comes from the first
		/// row's table.
		/// </summary>
		internal override bool Read()
		{
			if (IsClosed)
				return false;
			RowIndex++;
			if (RowIndex >= m_rows.Length)
			{
				Row = null;
				return false;
			}
			Row = m_rows[RowIndex];
			ReadCount++;
			return true;
		}

		/// <summary>
		/// Only rewinds, so the same rows can be read again; this cursor never reports itself
		/// closed.
		/// </summary>
		internal override void Reset()
		{
			base.Reset();
		}
	}
}
