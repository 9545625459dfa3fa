using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	/// <summary>
	/// A command parameter. The TDS layer reads it through CoercedValue, SQLServerDbType, Size,
	/// Precision, Scale and Direction (SQLServerTDSData.parToTds) and writes output values back
	/// through Value (tdsToPar).
	/// </summary>
	public sealed class SQLServerParameter : DbParameter, ICloneable
	{
		internal const string Footprint = "$Revision:   1.25.1.0  $";

		private string m_parameterName = string.Empty;
		private object m_value;
		private ParameterDirection m_direction = ParameterDirection.Input;
		private SQLServerMetaType m_metaType;
		private bool m_isNullable;
		private int m_size;
		private byte m_precision;
		private byte m_scale;
		private string m_sourceColumn = string.Empty;
		private DataRowVersion m_sourceVersion = DataRowVersion.Current;
		private bool m_sourceColumnNullMapping;

		/// <summary>The marker name the statement uses for this parameter (e.g. "@p0").</summary>
		internal string m_tdsParameterName = string.Empty;
		/// <summary>Index in the parameter collection of the command sent, or -1 when not sent.</summary>
		internal int m_userParameterIndex = -1;
		/// <summary>A return value parameter that is sent as an output parameter.</summary>
		internal bool m_tdsReturnMadeOutput;
		/// <summary>The row of an array-bound value (ArrayBindCount) being sent, or -1.</summary>
		internal int m_bindRow = -1;

		public SQLServerParameter()
		{
		}

		public SQLServerParameter(string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}

		public SQLServerParameter(string parameterName, SQLServerDbType dbType)
		{
			ParameterName = parameterName;
			SQLServerDbType = dbType;
		}

		public SQLServerParameter(string parameterName, SQLServerDbType dbType, int size)
			: this(parameterName, dbType)
		{
			m_size = size;
		}

		public SQLServerParameter(string parameterName, SQLServerDbType dbType, int size, string sourceColumn)
			: this(parameterName, dbType, size)
		{
			SourceColumn = sourceColumn;
		}

		public override DbType DbType
		{
			get { return MetaType.DbType; }
			set { m_metaType = SQLServerMetaType.GetMetaTypeForType(value); }
		}

		public SQLServerDbType SQLServerDbType
		{
			get { return MetaType.SQLServerDbType; }
			set { m_metaType = SQLServerMetaType.GetMetaTypeForType(value); }
		}

		public override void ResetDbType()
		{
			m_metaType = null;
		}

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

		public override bool IsNullable
		{
			get { return m_isNullable; }
			set { m_isNullable = value; }
		}

		public override string ParameterName
		{
			get { return m_parameterName; }
			set { m_parameterName = value == null ? string.Empty : value; }
		}

		public override int Size
		{
			get { return m_size; }
			set { m_size = value; }
		}

		public override byte Precision
		{
			get { return m_precision; }
			set { m_precision = value; }
		}

		public override byte Scale
		{
			get { return m_scale; }
			set { m_scale = value; }
		}

		public override string SourceColumn
		{
			get { return m_sourceColumn; }
			set { m_sourceColumn = value == null ? string.Empty : value; }
		}

		public override bool SourceColumnNullMapping
		{
			get { return m_sourceColumnNullMapping; }
			set { m_sourceColumnNullMapping = value; }
		}

		public override DataRowVersion SourceVersion
		{
			get { return m_sourceVersion; }
			set { m_sourceVersion = value; }
		}

		public override object Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		public override string ToString()
		{
			return m_parameterName;
		}

		object ICloneable.Clone()
		{
			SQLServerParameter clone = (SQLServerParameter)MemberwiseClone();
			if (m_value is ICloneable)
			{
				clone.m_value = ((ICloneable)m_value).Clone();
			}
			return clone;
		}

		/// <summary>
		/// The type set by the caller, or else the type of the value (nvarchar without one).
		/// </summary>
		private SQLServerMetaType MetaType
		{
			get
			{
				if (m_metaType != null)
				{
					return m_metaType;
				}
				if (m_value != null && m_value != DBNull.Value)
				{
					return SQLServerMetaType.GetMetaTypeForObject(m_value, BoundArray == null ? 0 : BoundArray.Length);
				}
				return SQLServerMetaType.GetDefaultMetaType();
			}
		}

		/// <summary>
		/// The value in the .NET type of the parameter's server type, e.g. an int for a string
		/// "12" sent as Int.
		/// </summary>
		internal object CoercedValue
		{
			get
			{
				object value = BoundArray == null ? m_value : BoundArray.GetValue(m_bindRow);
				if (value is char[])
				{
					value = new string((char[])value);
				}
				if (value == null || value == DBNull.Value || m_metaType == null)
				{
					return value;
				}
				Type target = m_metaType.BaseType;
				if (target == null || target.IsInstanceOfType(value) || !(value is IConvertible) || target == typeof(byte[]) || target == typeof(Guid))
				{
					return value;
				}
				try
				{
					return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					throw CEM.CreateInvalidCast();
				}
			}
		}

		/// <summary>
		/// The array value whose elements are sent a row each while an array-bound row is sent.
		/// </summary>
		private Array BoundArray
		{
			get { return m_bindRow >= 0 ? m_value as Array : null; }
		}

		internal bool IsInput
		{
			get { return m_direction == ParameterDirection.Input || m_direction == ParameterDirection.InputOutput; }
		}

		internal bool IsOutput
		{
			get { return m_direction == ParameterDirection.Output || m_direction == ParameterDirection.InputOutput; }
		}

		internal bool IsReturn
		{
			get { return m_direction == ParameterDirection.ReturnValue; }
		}

		/// <summary>
		/// A name the caller gave, which named parameter markers can match.
		/// </summary>
		internal bool IsRealParameterName
		{
			get { return m_parameterName.Length > 0; }
		}
	}
}
