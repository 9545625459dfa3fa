using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	/// <summary>
	/// A parameter of an <see cref="OracleCommand"/>. The binding layer (OracleInternalParameter)
	/// reads it by row: row -1 is the plain Value, a row from 0 up is an element of an array
	/// Value (array binds and PL/SQL associative arrays); output values come back through
	/// StoreValue and SetNull in the same way.
	/// </summary>
	public sealed class OracleParameter : DbParameter, ICloneable
	{
		private string m_parameterName = String.Empty;
		private object m_value;
		private ParameterDirection m_direction = ParameterDirection.Input;
		private OracleMetaType m_metaType;
		private bool m_isNullable;
		private int m_size;
		private byte m_precision;
		private byte m_scale;
		private string m_sourceColumn = String.Empty;
		private DataRowVersion m_sourceVersion = DataRowVersion.Current;
		private bool m_sourceColumnNullMapping;
		private OracleCollectionType m_collectionType = OracleCollectionType.None;
		private OracleParameterStatus[] m_arrayBindStatus;
		private string m_typeName = String.Empty;

		/// <summary>Creates a parameter.</summary>
		public OracleParameter()
		{
		}

		/// <summary>Creates a parameter with a name and a value; its type follows the value.</summary>
		public OracleParameter(string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}

		/// <summary>Creates a parameter with a name and a type.</summary>
		public OracleParameter(string parameterName, OracleDbType dbType)
		{
			ParameterName = parameterName;
			OracleDbType = dbType;
		}

		/// <summary>Creates a parameter with a name, a type and a size.</summary>
		public OracleParameter(string parameterName, OracleDbType dbType, int size)
			: this(parameterName, dbType)
		{
			m_size = size;
		}

		/// <summary>Creates a parameter with a name, a type, a size and the source column of a data adapter.</summary>
		public OracleParameter(string parameterName, OracleDbType dbType, int size, string sourceColumn)
			: this(parameterName, dbType, size)
		{
			SourceColumn = sourceColumn;
		}

		/// <summary>
		/// A parameter described by the server (DeriveParameters): nativeType is the server's
		/// type code of the argument.
		/// </summary>
		internal OracleParameter(string parameterName, int nativeType, string typeName, int size, int precision, int scale,
			ParameterDirection direction, OracleCollectionType collectionType)
		{
			ParameterName = parameterName;
			m_metaType = OracleMetaType.GetMetaTypeForType(OracleDbTypeFromNative(nativeType));
			m_typeName = typeName == null ? String.Empty : typeName;
			m_size = size;
			m_precision = (byte)precision;
			m_scale = (byte)scale;
			Direction = direction;
			m_collectionType = collectionType;
		}

		/// <summary>The type as a DbType.</summary>
		public override DbType DbType
		{
			get { return GetMetaType().DbType; }
			set { m_metaType = OracleMetaType.GetMetaTypeForType(value); }
		}

		/// <summary>The server type the value is sent as.</summary>
		public OracleDbType OracleDbType
		{
			get { return GetMetaType().OracleDbType; }
			set { m_metaType = OracleMetaType.GetMetaTypeForType(value); }
		}

		/// <summary>Makes the type follow the value again.</summary>
		public override void ResetDbType()
		{
			m_metaType = null;
		}

		/// <summary>Whether the value is an associative array of a PL/SQL procedure.</summary>
		public OracleCollectionType CollectionType
		{
			get { return m_collectionType; }
			set { m_collectionType = value; }
		}

		/// <summary>The state of each element of an associative array output value.</summary>
		public OracleParameterStatus[] ArrayBindStatus
		{
			get { return m_arrayBindStatus; }
			set { m_arrayBindStatus = value; }
		}

		/// <summary>Input, output, both, or the return value of a function.</summary>
		public override ParameterDirection Direction
		{
			get { return m_direction; }
			set
			{
				switch (value)
				{
					case ParameterDirection.Input:
					case ParameterDirection.Output:
					case ParameterDirection.InputOutput:
					case ParameterDirection.ReturnValue:
						m_direction = value;
						break;
					default:
						throw CEM.CreateInvalidParameterDirection(value);
				}
			}
		}

		/// <summary>Whether the value may be null.</summary>
		public override bool IsNullable
		{
			get { return m_isNullable; }
			set { m_isNullable = value; }
		}

		/// <summary>The name, as the statement's bind marker or the procedure's argument.</summary>
		public override string ParameterName
		{
			get { return m_parameterName; }
			set { m_parameterName = value == null ? String.Empty : value; }
		}

		/// <summary>The maximum size of the value (characters or bytes), or of an associative array (elements).</summary>
		public override int Size
		{
			get { return m_size; }
			set { m_size = value; }
		}

		/// <summary>The precision of a number.</summary>
		public override byte Precision
		{
			get { return m_precision; }
			set { m_precision = value; }
		}

		/// <summary>The scale of a number.</summary>
		public override byte Scale
		{
			get { return m_scale; }
			set { m_scale = value; }
		}

		/// <summary>The column of a DataTable the data adapter takes the value from.</summary>
		public override string SourceColumn
		{
			get { return m_sourceColumn; }
			set { m_sourceColumn = value == null ? String.Empty : value; }
		}

		/// <summary>Whether the parameter tells whether its source column is null.</summary>
		public override bool SourceColumnNullMapping
		{
			get { return m_sourceColumnNullMapping; }
			set { m_sourceColumnNullMapping = value; }
		}

		/// <summary>Which version of the row the data adapter takes the value from.</summary>
		public override DataRowVersion SourceVersion
		{
			get { return m_sourceVersion; }
			set { m_sourceVersion = value; }
		}

		/// <summary>The value.</summary>
		public override object Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		/// <summary>The name.</summary>
		public override string ToString()
		{
			return m_parameterName;
		}

		object ICloneable.Clone()
		{
			OracleParameter clone = (OracleParameter)MemberwiseClone();
			if (m_value is ICloneable)
				clone.m_value = ((ICloneable)m_value).Clone();
			return clone;
		}

		/// <summary>
		/// The type set by the caller, or else the type of the value (NVarChar without one).
		/// </summary>
		internal OracleMetaType GetMetaType()
		{
			if (m_metaType != null)
				return m_metaType;
			if (m_value != null && m_value != DBNull.Value)
				return OracleMetaType.GetMetaTypeForObject(m_value, m_value is Array && !(m_value is byte[]) && !(m_value is char[]) ? 1 : 0);
			return OracleMetaType.GetDefaultMetaType();
		}

		/// <summary>Sets the type from the server's name of an argument's type (e.g. "VARCHAR2").</summary>
		internal void SetMetaTypeFromDataType(string dataType)
		{
			m_metaType = OracleMetaType.GetMetaTypeForType(OracleMetaDataCollection.GetOracleTypeFromNativeType(dataType));
		}

		/// <summary>The size the caller set.</summary>
		internal int SizeInternal
		{
			get { return m_size; }
		}

		/// <summary>The number of elements of an input associative array (0 for a plain value).</summary>
		internal int InputAssocArraySize
		{
			get
			{
				if (m_collectionType != OracleCollectionType.PLSQLAssociativeArray)
					return 0;
				if (m_direction == ParameterDirection.Output || m_direction == ParameterDirection.ReturnValue)
					return 0;
				Array array = m_value as Array;
				return array == null ? 0 : array.Length;
			}
		}

		/// <summary>The value of a row (-1: the value itself), before any conversion.</summary>
		internal object GetValueAt(int row)
		{
			if (row < 0)
				return m_value;
			Array array = m_value as Array;
			if (array == null || row >= array.Length)
				return null;
			return array.GetValue(row);
		}

		/// <summary>
		/// Gives the output value an array of count rows of the parameter's type, each row
		/// reported through ArrayBindStatus, as array-bound executes store them.
		/// </summary>
		internal void AllocateArrayBindArrays(int count)
		{
			Type elementType = GetMetaType().BaseType;
			m_value = Array.CreateInstance(elementType == null ? typeof(object) : elementType, count);
			m_arrayBindStatus = new OracleParameterStatus[count];
		}

		internal bool IsNull(int row)
		{
			object value = GetValueAt(row);
			return value == null || value == DBNull.Value;
		}

		internal void SetNull(int row)
		{
			if (row < 0)
			{
				m_value = DBNull.Value;
				return;
			}
			Array array = m_value as Array;
			// Elements of value types stay at their default; the status tells the null apart.
			if (array != null && !array.GetType().GetElementType().IsValueType)
				array.SetValue(null, row);
			if (m_arrayBindStatus != null && row < m_arrayBindStatus.Length)
				m_arrayBindStatus[row] = OracleParameterStatus.NullFetched;
		}

		internal void StoreValue(object value, int row)
		{
			if (row < 0)
			{
				m_value = value;
				return;
			}
			((Array)m_value).SetValue(value, row);
			if (m_arrayBindStatus != null && row < m_arrayBindStatus.Length)
				m_arrayBindStatus[row] = OracleParameterStatus.Success;
		}

		/// <summary>
		/// The value of a row converted to the .NET type of the parameter's server type, e.g. an
		/// int for a string "12" sent as Int32; strings from char arrays, bytes as they are.
		/// </summary>
		internal object GetCoercedValueInternal(int row)
		{
			object value = GetValueAt(row);
			if (value == null || value == DBNull.Value)
				return value;
			Type target = GetMetaType().BaseType;
			if (target == null || target.IsInstanceOfType(value))
				return value;
			if (value is char[] && target == typeof(string))
				return new string((char[])value);
			if (!(value is IConvertible) || target == typeof(byte[]))
				return value;
			try
			{
				return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				throw CEM.CreateInvalidCast();
			}
		}

		internal int GetCoercedStringValueByteCount(int row, Encoding encoding)
		{
			string value = GetCoercedValueInternal(row) as string;
			return value == null ? 0 : encoding.GetByteCount(value);
		}

		internal int GetCoercedBinaryValueByteCount(int row)
		{
			byte[] value = GetCoercedValueInternal(row) as byte[];
			return value == null ? 0 : value.Length;
		}

		/// <summary>The provider type of a server type code, as a describe reports it.</summary>
		private static OracleDbType OracleDbTypeFromNative(int nativeType)
		{
			switch (nativeType)
			{
				case OracleUtility.NATIVE2_NUMBER: return OracleDbType.Number;
				case OracleUtility.NATIVE2_LNG: return OracleDbType.Long;
				case OracleUtility.NATIVE2_DATE: return OracleDbType.Date;
				case OracleUtility.NATIVE2_RAW: return OracleDbType.Raw;
				case OracleUtility.NATIVE2_LVB: return OracleDbType.LongRaw;
				case 96: return OracleDbType.Char;
				case OracleUtility.NATIVE2_IBFLOAT: return OracleDbType.Float;
				case OracleUtility.NATIVE2_IBDOUBLE: return OracleDbType.Double;
				case 102:
				case 116: return OracleDbType.RefCursor;
				case OracleUtility.NATIVE2_ROWID:
				case 69:
				case 104: return OracleDbType.RowId;
				case OracleUtility.NATIVE2_CLOB: return OracleDbType.Clob;
				case OracleUtility.NATIVE2_BLOB: return OracleDbType.Blob;
				case OracleUtility.NATIVE2_BFILEE: return OracleDbType.Bfile;
				case OracleUtility.NATIVE2_TIMESTAMP: return OracleDbType.Timestamp;
				case OracleUtility.NATIVE2_TIMESTAMPTZ: return OracleDbType.TimestampWithTZ;
				case OracleUtility.NATIVE2_TIMESTAMPLTZ: return OracleDbType.TimestampLocal;
				default: return OracleDbType.VarChar;
			}
		}
	}
}
