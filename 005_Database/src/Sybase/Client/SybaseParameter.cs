/*
 * Models one parameter of a Sybase command for ADO.NET. It holds the name, value, direction, size,
 * precision and scale, plus the DataAdapter source-column mapping. It also lazily resolves and
 * caches a BindValue that describes how the value is sent. Setters that change how the parameter
 * binds call SetDirty, which raises PropertyChanged for internal callers to read and reset. The
 * IsNullable, SourceColumn, SourceVersion, Precision and Value setters do not call SetDirty. For
 * array binding, a pending chunk value is held and swapped through ExchangePendingValue.
 */
namespace Sybase.Client
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Common;
	using Database.Common;

	public sealed partial class SybaseParameter : DbParameter, IDbDataParameter, ICloneable
	{
		internal const string RevisionId = "$Revision:   1.46.1.0  $";

		private string						_parameterName;
		internal string						baseName;
		
		/// <summary>
		/// Both bind position fields start at -1 until assigned. Cloning copies bindIndex but not
		/// isBound or sourceOrdinal.
		/// </summary>
		internal int						bindIndex = -1;
		internal bool						isBound;
		internal int						sourceOrdinal = -1;

		/// <summary>
		/// Left at 0 until set. ParameterDirection has no member with value 0, so the Direction
		/// getter reads 0 as Input.
		/// </summary>
		private System.Data.ParameterDirection	_direction;
		private bool				_isNullable;
		private string				_sourceColumn;
		private System.Data.DataRowVersion		_sourceVersion;
		private object				_value;
		private byte				_precision;

		private byte				_scale;
		private int					_size;
		private bool				_sourceColumnNullMapping;
		private SybaseParameterStatus[]	_arrayBindStatus;
		private object				_coercedValue;
		private int					_offset;
		private object				_valueOfArrayChunk;
		/// <summary>
		/// Cached binding. It stays null until ResolveBinding fills it, and ResetSybaseDbType sets
		/// it back to null.
		/// </summary>
		private BindValue			_tdsTypeValue;

		/// <summary>
		/// Starts true, so a new or cloned parameter counts as changed before any setter runs.
		/// </summary>
		private bool				_propertyChanged		= true;

		public SybaseParameter ()
			:
			base ()
		{
		}

		public SybaseParameter (
			string parameterName,
			SybaseDbType dbType)
			:
			this ()
		{
			this.ParameterName = parameterName;
			this.SybaseDbType = dbType;
		}

		/// <summary>
		/// Sets no type here, so the binding is later inferred from the value's CLR type when
		/// ResolveBinding first runs.
		/// </summary>
		public SybaseParameter (
		
			string parameterName,
			object value)
			:
			this ()
		{
			this.ParameterName = parameterName;
			this.Value = value;
		}

		public SybaseParameter (
			string parameterName,
			SybaseDbType dbType,
			int size)
			:
			this (
				parameterName,
				dbType)
		{
			this.Size = size;
		}

		public SybaseParameter (
			string parameterName,
			SybaseDbType dbType,
			int size,
			string sourceColumn)
			:
			this (
				parameterName,
				dbType,
				size)
		{
			this.SourceColumn = sourceColumn;
		}

		public SybaseParameter (
			string parameterName,
			SybaseDbType dbType,
			int size,
			System.Data.ParameterDirection direction,
			string sourceColumn,
			System.Data.DataRowVersion sourceVersion,
			bool sourceColumnNullMapping,
			object paramValue)
			:
			this (
				  parameterName,
				  dbType,
				  size,
				  sourceColumn)
		{
			this.Direction = direction;
			this.SourceVersion = sourceVersion;
			this.SourceColumnNullMapping = sourceColumnNullMapping;
			this.Value = paramValue;
		}

		public SybaseParameter (
			string parameterName,
			SybaseDbType dbType,
			int size,
			System.Data.ParameterDirection direction,
			bool isNullable,
			byte precision,
			byte scale,
			string sourceColumn,
			System.Data.DataRowVersion sourceVersion,
			object paramValue)
			:
			this (
				  parameterName,
				  dbType,
				  size,
				  sourceColumn)
		{
			this.Direction = direction;
			this.IsNullable = isNullable;
			this.Precision = precision;
			this.Scale = scale;
			this.SourceVersion = sourceVersion;
			this.Value = paramValue;
		}

		private SybaseParameter (
			SybaseParameter parameter)
		{
			parameter.CloneInto (this);
		}

		private void CloneInto (SybaseParameter newParameter)
		{
			newParameter.baseName = baseName;
			newParameter._parameterName = _parameterName;

			if (_value is System.ICloneable)
			{
				newParameter._value = ((System.ICloneable) _value).Clone ();
			}
			else
			{
				newParameter._value = _value;
			}
			// isBound, sourceOrdinal, _coercedValue and _valueOfArrayChunk are not copied, and
			// _propertyChanged stays true from its initializer. The clone shares the same
			// _arrayBindStatus array rather than getting its own copy.
			newParameter._direction = _direction;
			newParameter._size = _size;
			newParameter._offset = _offset;
			newParameter._sourceColumn = _sourceColumn;
			newParameter._sourceVersion = _sourceVersion;
			newParameter._sourceColumnNullMapping = _sourceColumnNullMapping;
			newParameter._isNullable = _isNullable;
			newParameter._tdsTypeValue = _tdsTypeValue;
			newParameter._arrayBindStatus = _arrayBindStatus;
			newParameter._precision = _precision;
			newParameter._scale = _scale;
			newParameter.bindIndex = bindIndex;
		}

		// DbParameter overrides

		public override void ResetDbType ()
		{
			this.ResetSybaseDbType ();
		}

		/// <summary>
		/// Acts only when a binding is cached, so resetting a parameter that was never bound does
		/// not mark it dirty.
		/// </summary>
		public void ResetSybaseDbType ()
		{
			if (_tdsTypeValue != null)
			{
				_tdsTypeValue = null;
				this.InvalidateCoercedValue ();
			}
		}

		// ICloneable

		object System.ICloneable.Clone ()
		{
			return new SybaseParameter (this);
		}

		// IDbDataParameter

		public override ParameterDirection Direction
		{
			get
			{
				ParameterDirection direction = _direction;

				return (direction == 0) ? ParameterDirection.Input : direction;
			}
			set
			{
				// An equal value returns early without SetDirty. Setting Input on an unset
				// parameter still stores it and marks it dirty, because 0 differs from Input.
				if (_direction == value)
				{
					return;
				}
				switch (value)
				{
					case ParameterDirection.Input:
					case ParameterDirection.Output:
					case ParameterDirection.InputOutput:
					case ParameterDirection.ReturnValue:
						{
							this.SetDirty ();
							_direction = value;
						}
						break;
					default:
						// Any value outside the four members, such as a cast integer, throws here.
						throw ExceptionFactory.CreateInvalidParameterDirection (value);
				}
			}
		}

		public override bool IsNullable
		{
			get
			{
				return _isNullable;
			}
			set
			{
				_isNullable = value;
			}
		}

		public int Offset
		{
			get
			{
				return _offset;
			}
			set
			{
				// Zero is allowed; only negative offsets throw.
				if (value < 0)
				{
					throw ExceptionFactory.CreateInvalidOffset (value);
				}
				this.SetDirty ();
				_offset = value;
			}
		}

		public override string ParameterName
		{
			get
			{
				string s = _parameterName;

				// A null name is reported as the empty string, so callers can index into it
				// safely.
				return (s != null) ? s : string.Empty;
			}
			set
			{
				if (_parameterName != value)
				{
					this.SetDirty ();
					_parameterName = value;
				}
			}
		}

		public override string SourceColumn
		{
			get
			{
				string s = _sourceColumn;

				return (s != null) ? s : string.Empty;
			}
			set
			{
				_sourceColumn = value;
			}
		}

		public override bool SourceColumnNullMapping
		{
			get
			{
				return _sourceColumnNullMapping;
			}
			set
			{
				_sourceColumnNullMapping = value;
			}
		}

		public override DataRowVersion SourceVersion
		{
			get
			{
				DataRowVersion version = _sourceVersion;

				// DataRowVersion has no member with value 0, so an unset version reads as Current.
				return (version == 0) ? DataRowVersion.Current : version;
			}
			set
			{
				switch (value)
				{
					case DataRowVersion.Original:
					case DataRowVersion.Current:
					case DataRowVersion.Proposed:
					case DataRowVersion.Default:
						{
							_sourceVersion = value;
						}
						break;
					default:
						throw ExceptionFactory.CreateInvalidDataRowVersion (value);
				}
			}
		}

		[TypeConverter (typeof (StringConverter))]
		public override object Value
		{
			get
			{
				return _value;
			}
			set
			{
				// Clears the coerced value but keeps any cached _tdsTypeValue. A binding already
				// resolved from an earlier value therefore persists until ResetSybaseDbType clears
				// it.
				_coercedValue = null;
				_value = value;
			}
		}


		// END IDbDataParameter

		public byte Precision
		{
			get
			{
				return _precision;
			}
			set
			{
				_precision = value;
			}
		}

		public byte Scale
		{
			get
			{
				return _scale;
			}
			set
			{
				this.SetDirty ();
				_scale = value;
			}
		}

		public override int Size
		{
			get
			{
				int size = _size;
				// For example, with no explicit size a value of "abc" gives 3, a 16-element byte[]
				// gives 16, and an int gives 0.
				if (size == 0)
				{
					// if size hasn't been explicitly set, use the size from the value
					size = ValueSize (_value);
				}
				return size;
			}
			set
			{
				if (_size == value)
				{
					return;
				}
				// -1 is accepted and anything lower throws. For example, -2 throws while -1 is
				// stored.
				if (value < -1)
				{
					throw ExceptionFactory.CreateInvalidSize (value);
				}
				this.SetDirty ();
				_size = value;
			}
		}

		public override string ToString ()
		{
			return (_parameterName != null) ? _parameterName : "";
		}

		// END DbParameter overrides

		// BEGIN SybaseParameter specific

		public SybaseParameterStatus[] ArrayBindStatus
		{
			get
			{
				return _arrayBindStatus;
			}
			set
			{
				_arrayBindStatus = value;
			}
		}

		/// <summary>
		/// The first call fixes the binding and later calls return the cached one, ignoring value
		/// and chunkLength. A null or DBNull value yields the default binding instead of inferring
		/// a type.
		/// </summary>
		internal BindValue ResolveBinding (
			object value,
			int chunkLength)
		{
			if (_tdsTypeValue == null)
			{
				if (value != null && !System.Convert.IsDBNull (value))
				{
					_tdsTypeValue = BindValue.FromClrValue (value, chunkLength);
				}
				else
				{
					_tdsTypeValue = BindValue.GetDefault ();
				}
			}
			return _tdsTypeValue;
		}

		/// <summary>
		/// Resolves from the current Value with a chunk length of 0.
		/// </summary>
		internal BindValue GetBinding ()
		{
			return ResolveBinding (Value, 0);
		}

		private void InvalidateCoercedValue ()
		{
			this.SetDirty ();
			_coercedValue = null;
		}

		internal object CoercedValue
		{
			get
			{
				return _coercedValue;
			}
		}

		internal int SizeInternal
		{
			get
			{
				return _size;
			}
		}

		private void SetDirty ()
		{
			_propertyChanged = true;
		}

		private static int ValueSize (object value)
		{
			// Null and DBNull give 0. A string counts characters rather than encoded bytes.
			if (!ExceptionFactory.IsNullOrDBNull (value))
			{
				string s = value as string;

				if (s != null)
				{
					return s.Length;
				}
				byte[] bytes = value as byte[];

				if (bytes != null)
				{
					return bytes.Length;
				}
				char[] chars = value as char[];

				if (chars != null)
				{
					return chars.Length;
				}
				if (value is byte || value is char)
				{
					return 1;
				}
			}
			return 0;
		}

		private bool HasExplicitSize ()
		{
			// Reads the raw field, so -1 counts as explicit even though the Size getter would
			// return it unchanged.
			return (0 != _size);
		}

		internal void ClearPendingValue ()
		{
			_valueOfArrayChunk = null;
		}

		internal object ExchangePendingValue (
			object newValue,
			object expectedValue)
		{
			// Replaces the pending value only when the current one is reference-equal to
			// expectedValue, and always returns the previous value. A caller can compare the
			// result with expectedValue to learn whether the swap happened. For example, passing
			// null as expected succeeds only when nothing is pending.
			object oldValue = _valueOfArrayChunk;

			if (expectedValue == oldValue)
			{
				_valueOfArrayChunk = newValue;
			}
			return oldValue;
		}

		internal bool IsRealParameterName
		{
			get
			{
				// Real TDS parameter name is longer than just '@' sign
				if (((ParameterName.Length > 1) && (ParameterName[0] == '@')))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		internal bool IsInput
		{
			get
			{
				// Through Direction, which reads an unset direction as Input.
				return Direction == ParameterDirection.Input ||
					   Direction == ParameterDirection.InputOutput;
			}
		}

		internal bool IsOutput
		{
			get
			{
				// Reads the raw field, unlike IsInput. An unset direction is therefore neither
				// output nor return.
				return _direction == ParameterDirection.Output ||
					   _direction == ParameterDirection.InputOutput;
			}
		}

		internal bool IsReturn
		{
			get
			{
				return _direction == ParameterDirection.ReturnValue;
			}
		}

		/// <summary>
		/// SetDirty sets this flag to true. Internal code may clear it, and the dirtying setters
		/// above will raise it again.
		/// </summary>
		internal bool PropertyChanged
		{
			get
			{
				return _propertyChanged;
			}
			set
			{
				_propertyChanged = value;
			}
		}

	} // SybaseParameter
} // namespace Sybase.Client
