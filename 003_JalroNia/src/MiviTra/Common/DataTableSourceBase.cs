/*
 * Supplies metadata and typed getters over a DataTable, so the table-backed sources only have to
 * move rowIndex and currentRow in Read. Metadata comes from the DataColumn objects, with fixed
 * unknown values for scale, precision and provider type. Value getters read currentRow, which is
 * null before the first Read and after the last one.
 */
using System;
using System.Data;
using System.Data.Common;
using MiviTra.License;
using Database.Common;

namespace MiviTra.Common
{
	internal abstract class DataTableSourceBase : DataSourceBase
	{
		protected readonly DataTable table;

		protected DataRow currentRow;

		/// <summary>
		/// -1 means the cursor sits before the first row; subclasses increment it in Read before
		/// indexing.
		/// </summary>
		protected int rowIndex = -1;

		internal DataTableSourceBase(DataTable dataTable)
		{
			table = dataTable;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal override int FieldCount()
		{
			return table.Columns.Count;
		}

		internal override Type GetFieldType(int ordinal)
		{
			return table.Columns[ordinal].DataType;
		}

		internal override bool IsNullable(int ordinal)
		{
			return table.Columns[ordinal].AllowDBNull;
		}

		/// <summary>
		/// DataColumn.MaxLength is -1 for columns with no set length, which matches
		/// UnknownColumnSize.
		/// </summary>
		internal override int GetColumnSize(int ordinal)
		{
			return table.Columns[ordinal].MaxLength;
		}

		internal override short GetScale(int ordinal)
		{
			return 0;
		}

		internal override short GetPrecision(int ordinal)
		{
			return short.MinValue;
		}

		internal override int GetProviderType(int ordinal)
		{
			return -1;
		}

		internal override int GetOrdinal(string name)
		{
			int index = table.Columns.IndexOf(name);
			if (index == -1)
			{
				throw ExceptionFactory.CreateBulkSourceColumnNotFound(name);
			}
			return index;
		}

		internal override object GetValue(int ordinal)
		{
			return currentRow[ordinal];
		}

		internal override bool IsDBNull(int ordinal)
		{
			return currentRow.IsNull(ordinal);
		}

		/// <summary>
		/// These getters unbox the stored value, so the column must hold exactly the requested
		/// type. GetInt64 on an int column throws InvalidCastException, and so does a DBNull cell,
		/// so callers check IsDBNull first.
		/// </summary>
		internal override decimal GetDecimal(int ordinal)
		{
			return (decimal)currentRow[ordinal];
		}

		internal override bool GetBoolean(int ordinal)
		{
			return (bool)currentRow[ordinal];
		}

		internal override byte GetByte(int ordinal)
		{
			return (byte)currentRow[ordinal];
		}

		internal override short GetInt16(int ordinal)
		{
			return (short)currentRow[ordinal];
		}

		internal override int GetInt32(int ordinal)
		{
			return (int)currentRow[ordinal];
		}

		internal override long GetInt64(int ordinal)
		{
			return (long)currentRow[ordinal];
		}

		internal override string GetString(int ordinal)
		{
			return (string)currentRow[ordinal];
		}

		internal override DateTime GetDateTime(int ordinal)
		{
			return (DateTime)currentRow[ordinal];
		}

		internal override double GetDouble(int ordinal)
		{
			return (double)currentRow[ordinal];
		}

		internal override float GetFloat(int ordinal)
		{
			return (float)currentRow[ordinal];
		}

		internal override char GetChar(int ordinal)
		{
			return (char)currentRow[ordinal];
		}

		/// <summary>
		/// With a null buffer this returns the full length and ignores dataOffset. Otherwise length
		/// is clipped to what remains after dataOffset: for 10 bytes, offset 4 and length 8, it
		/// copies and returns 6. An offset past the end throws the bad-offset exception.
		/// </summary>
		internal override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			byte[] data = (byte[])currentRow[ordinal];
			if (buffer == null)
			{
				return data.Length;
			}
			if (dataOffset > data.Length)
			{
				throw ExceptionFactory.CreateBadFieldOffset();
			}
			if (length > data.Length - (int)dataOffset)
			{
				length = data.Length - (int)dataOffset;
			}
			Array.Copy(data, (int)dataOffset, buffer, bufferOffset, length);
			return length;
		}

		/// <summary>
		/// Follows the same rules as GetBytes, applied to the string's characters.
		/// </summary>
		internal override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			string text = (string)currentRow[ordinal];
			if (buffer == null)
			{
				length = text.Length;
			}
			else
			{
				if (dataOffset > text.Length)
				{
					throw ExceptionFactory.CreateBadFieldOffset();
				}
				if (length > text.Length - (int)dataOffset)
				{
					length = text.Length - (int)dataOffset;
				}
				text.CopyTo((int)dataOffset, buffer, bufferOffset, length);
			}
			return length;
		}

		/// <summary>
		/// Moves the cursor back before the first row, then lets the base throw if the row limit is
		/// exceeded.
		/// </summary>
		internal override void CheckLicense()
		{
			rowIndex = -1;
			currentRow = null;
			base.CheckLicense();
		}
	}
}
