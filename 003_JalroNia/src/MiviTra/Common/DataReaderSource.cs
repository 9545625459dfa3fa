/*
 * Adapts an IDataReader to the DataSourceBase cursor. Row reads and typed value getters go
 * straight to the wrapped reader, while column metadata comes from the reader's schema table. That
 * table is fetched on the first metadata request and cached in schemaTable. A missing table, a
 * missing column or a DBNull cell makes each metadata getter fall back to its default. Read checks
 * the base row limit before advancing the reader and counts each row it returns in rowPosition.
 */
using System;
using System.Data;
using System.Data.Common;
using MiviTra.License;
using Database.Common;

namespace MiviTra.Common
{
	internal sealed class DataReaderSource : DataSourceBase
	{
		private IDataReader reader;

		private DataTable schemaTable;

		/// <summary>
		/// The second argument only sets kind, which DataSourceBase exposes through Kind(); the
		/// one-argument overload passes CommonColumnCode.Code0.
		/// </summary>
		internal DataReaderSource(IDataReader dataReader, CommonColumnCode readerKind)
		{
			kind = readerKind;
			reader = dataReader;
		}

		internal DataReaderSource(IDataReader dataReader)
			: this(dataReader, CommonColumnCode.Code0)
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal override int FieldCount()
		{
			return reader.FieldCount;
		}

		internal override Type GetFieldType(int ordinal)
		{
			return reader.GetFieldType(ordinal);
		}

		/// <summary>
		/// Returns the schema-table cell for this column, or null when the reader has no schema
		/// table, the schema lacks that column, or the cell is DBNull. Schema rows follow column
		/// ordinals, so the ordinal indexes Rows directly. When GetSchemaTable returns null,
		/// schemaTable stays null, so the call is repeated on every later lookup.
		/// </summary>
		private object GetSchemaValue(int ordinal, string columnName)
		{
			if (schemaTable == null)
			{
				schemaTable = reader.GetSchemaTable();
				if (schemaTable == null)
				{
					return null;
				}
			}
			DataRow dataRow = schemaTable.Rows[ordinal];
			DataColumn dataColumn = schemaTable.Columns[columnName];
			if (dataColumn == null)
			{
				return null;
			}
			object value = dataRow[dataColumn];
			if (value == null || value == DBNull.Value)
			{
				return null;
			}
			return value;
		}

		/// <summary>
		/// The typed helpers unbox the cell, so the provider must store exactly bool, int or short
		/// for that schema column; any other boxed type throws InvalidCastException instead of
		/// falling back to the default.
		/// </summary>
		private bool GetSchemaBoolean(int ordinal, string columnName, bool defaultValue)
		{
			object value = GetSchemaValue(ordinal, columnName);
			if (value == null)
			{
				return defaultValue;
			}
			return (bool)value;
		}

		private int GetSchemaInt32(int ordinal, string columnName, int defaultValue)
		{
			object value = GetSchemaValue(ordinal, columnName);
			if (value == null)
			{
				return defaultValue;
			}
			return (int)value;
		}

		private short GetSchemaInt16(int ordinal, string columnName, short defaultValue)
		{
			object value = GetSchemaValue(ordinal, columnName);
			if (value == null)
			{
				return defaultValue;
			}
			return (short)value;
		}

		/// <summary>
		/// With no schema data a column counts as nullable; the other defaults (-1, 0,
		/// short.MinValue, -1) equal DataSourceBase's Default and Unknown constants.
		/// </summary>
		internal override bool IsNullable(int ordinal)
		{
			return GetSchemaBoolean(ordinal, SchemaTableColumn.AllowDBNull, true);
		}

		internal override int GetColumnSize(int ordinal)
		{
			return GetSchemaInt32(ordinal, SchemaTableColumn.ColumnSize, -1);
		}

		internal override short GetScale(int ordinal)
		{
			return GetSchemaInt16(ordinal, SchemaTableColumn.NumericScale, 0);
		}

		internal override short GetPrecision(int ordinal)
		{
			return GetSchemaInt16(ordinal, SchemaTableColumn.NumericPrecision, short.MinValue);
		}

		internal override int GetProviderType(int ordinal)
		{
			return GetSchemaInt32(ordinal, SchemaTableColumn.ProviderType, -1);
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal override bool IsClosed()
		{
			return reader.IsClosed;
		}

		internal override void CheckLicense()
		{
			base.CheckLicense();
		}

		/// <summary>
		/// IDataRecord.GetOrdinal reports an unknown name with IndexOutOfRangeException; it is
		/// rethrown as the column-not-found exception, with the original exception kept as its
		/// inner exception.
		/// </summary>
		internal override int GetOrdinal(string name)
		{
			try
			{
				return reader.GetOrdinal(name);
			}
			catch (IndexOutOfRangeException ex)
			{
				throw ExceptionFactory.CreateBulkSourceColumnNotFoundWithInner(name, ex);
			}
		}

		/// <summary>
		/// The row limit is checked before reader.Read, so once the limit is exceeded the reader is
		/// not advanced again; rowPosition grows only for rows actually returned.
		/// </summary>
		internal override bool Read()
		{
			if (IsLicenseExceeded())
			{
				return false;
			}
			if (reader.Read())
			{
				rowPosition++;
				return true;
			}
			return false;
		}

		internal override object GetValue(int ordinal)
		{
			return reader.GetValue(ordinal);
		}

		internal override bool IsDBNull(int ordinal)
		{
			return reader.IsDBNull(ordinal);
		}

		internal override decimal GetDecimal(int ordinal)
		{
			return reader.GetDecimal(ordinal);
		}

		internal override bool GetBoolean(int ordinal)
		{
			return reader.GetBoolean(ordinal);
		}

		internal override byte GetByte(int ordinal)
		{
			return reader.GetByte(ordinal);
		}

		internal override short GetInt16(int ordinal)
		{
			return reader.GetInt16(ordinal);
		}

		internal override int GetInt32(int ordinal)
		{
			return reader.GetInt32(ordinal);
		}

		internal override long GetInt64(int ordinal)
		{
			return reader.GetInt64(ordinal);
		}

		internal override string GetString(int ordinal)
		{
			return reader.GetString(ordinal);
		}

		internal override DateTime GetDateTime(int ordinal)
		{
			return reader.GetDateTime(ordinal);
		}

		internal override double GetDouble(int ordinal)
		{
			return reader.GetDouble(ordinal);
		}

		internal override float GetFloat(int ordinal)
		{
			return reader.GetFloat(ordinal);
		}

		internal override char GetChar(int ordinal)
		{
			return reader.GetChar(ordinal);
		}

		internal override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		internal override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
		}
	}
}
