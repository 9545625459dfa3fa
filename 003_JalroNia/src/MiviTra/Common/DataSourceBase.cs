/*
 * Defines the contract shared by the reader, row-array and table sources: column metadata by
 * ordinal, a forward-only Read, and typed getters for the current row. Subclasses advance
 * rowPosition for each row Read returns. IsLicenseExceeded compares that count with
 * LicenseManager.GetRowLimit. Once the limit is exceeded, Read implementations stop returning rows
 * and CheckLicense throws.
 */
using System;
using System.Data.Common;
using MiviTra.License;
using Database.Common;

namespace MiviTra.Common
{
	internal abstract class DataSourceBase
	{
		internal const string RevisionTag = "$Revision:   1.7.4.0  $";

		/// <summary>
		/// Fallback metadata values that a source returns when it cannot tell scale, precision,
		/// column size or provider type.
		/// </summary>
		internal const short		DefaultScale			= 0;

		internal const short		UnknownPrecision			= short.MinValue;

		internal const int		UnknownColumnSize			= -1;

		internal const int		UnknownProviderType			= -1;

		protected CommonColumnCode	kind;

		/// <summary>
		/// Count of rows returned so far by Read; it starts at 0 and nothing in these classes
		/// resets it.
		/// </summary>
		protected int		rowPosition;

		[System.Runtime.CompilerServices.SpecialName]
		internal abstract int FieldCount();

		internal abstract System.Type GetFieldType(int ordinal);

		internal abstract bool IsNullable(int ordinal);

		internal abstract short GetScale(int ordinal);

		internal abstract short GetPrecision(int ordinal);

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

		internal abstract System.DateTime GetDateTime(int ordinal);

		internal abstract char GetChar(int ordinal);

		internal abstract long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length);

		internal abstract long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length);

		[System.Runtime.CompilerServices.SpecialName]
		internal CommonColumnCode Kind()
		{
			return kind;
		}

		/// <summary>
		/// A limit of 0 means no limit, so this returns false; otherwise the limit counts as
		/// exceeded only when rowPosition is greater than it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected bool IsLicenseExceeded()
		{
			if (LicenseManager.GetRowLimit() != 0)
			{
				return rowPosition > LicenseManager.GetRowLimit();
			}
			return false;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal virtual bool IsClosed()
		{
			return false;
		}

		/// <summary>
		/// Throws the row-limit exception when the limit is exceeded; the overrides reset their own
		/// cursor state before they call this.
		/// </summary>
		internal virtual void CheckLicense()
		{
			if (IsLicenseExceeded())
			{
				throw ExceptionFactory.CreateBulkCopyRowLimitExceeded();
			}
		}
	}
}
