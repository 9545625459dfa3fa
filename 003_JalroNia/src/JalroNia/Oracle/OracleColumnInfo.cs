/*
 * Mutable description of one result column: its native type code, maximum length, precision,
 * scale, nullability and character set id and form. OracleColumnCollection builds each
 * OracleColumn from these values and reads them back through OracleColumn.ColumnInfo. Fields that
 * a constructor does not set keep their initialisers: native type 1, nullable true, an empty name
 * and zero for the rest.
 */
using System;
using JalroNia.Oracle.Wire;

namespace JalroNia.Oracle
{
	internal class  OracleColumnInfo
	{
		internal OracleColumnInfo() {}
		/// <summary>
		/// The charset id and form stay 0 here, and nullable stays true.
		/// </summary>
		internal OracleColumnInfo(string columnName, byte nativeType, int maxLength)
		{
			m_nativeType = nativeType;
			m_maxLength = maxLength;
			m_columnName = columnName;
		}

		/// <summary>
		/// Always uses native type 1 and charset form 1. The charset id comes from the session's
		/// CurrentCharset, so session must not be null.
		/// </summary>
		internal OracleColumnInfo(string columnName, OracleSession session, int maxLength)
		{
			m_nativeType = 1;
			m_maxLength = maxLength;
			m_columnName = columnName;
			m_charSetId = session.CurrentCharset;
			m_charSetForm = 1;
		}

		internal OracleColumnInfo(string columnName, byte nativeType, int maxLength, byte precision, short scale, bool nullable, int charSetId, int charSetForm)
		{
			m_nativeType = nativeType;
			m_precision = precision;
			m_scale = scale;
			m_maxLength = maxLength;
			m_columnName = columnName;
			m_nullable = nullable;
			m_charSetId = charSetId;
			m_charSetForm = charSetForm;
		}

		internal byte NativeType
		{
			get
			{
				return m_nativeType;
			}
			set
			{
				m_nativeType = value;
			}
		}

		internal byte Precision
		{
			get
			{
				return m_precision;
			}
			set
			{
				m_precision = value;
			}
		}

		internal short Scale
		{
			get
			{
				return m_scale;
			}
			set
			{
				m_scale = value;
			}
		}

		internal int MaxLength
		{
			get
			{
				return m_maxLength;
			}
			set
			{
				m_maxLength = value;
			}
		}

		internal string ColumnName
		{
			get
			{
				return m_columnName;
			}
			set
			{
				m_columnName = value;
			}
		}

		internal bool Nullable
		{
			get
			{
				return m_nullable;
			}
			set
			{
				m_nullable = value;
			}
		}

		internal int CharSetId
		{
			get
			{
				return m_charSetId;
			}
			set
			{
				m_charSetId = value;
			}
		}

		internal int CharSetForm
		{
			get
			{
				return m_charSetForm;
			}
			set
			{
				m_charSetForm = value;
			}
		}

		private byte                m_nativeType     = 1;
		private byte                m_precision      = 0;
		private short               m_scale          = 0;
		private int                 m_maxLength      = 0;
		private string              m_columnName     = string.Empty;
		private bool                m_nullable       = true;
		private int                 m_charSetId      = 0;
		private int                 m_charSetForm    = 0;
	}
}
