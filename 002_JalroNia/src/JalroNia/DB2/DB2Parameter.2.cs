using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;

using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
/// <summary>
/// A parameter of a DB2Command. Its type is the DB2DbType set on it, else the one that its
/// DbType stands for, else the one that its value's CLR type maps to (DB2MetaType). An array
/// value with ArrayBindStatus is bound row by row.
/// </summary>
public sealed class DB2Parameter : DbParameter, ICloneable
{
    private string parameterName = String.Empty;
    private object value;
    private DB2MetaType metaType;
    internal ParameterDirection parameterDirection = ParameterDirection.Input;
    private bool isNullable;
    private int size;
    private byte precision;
    private byte scale;
    private string sourceColumn = String.Empty;
    private bool sourceColumnNullMapping;
    private DataRowVersion sourceVersion = DataRowVersion.Current;
    private DB2ParameterStatus[] arrayBindStatus;

    /// <summary> The wire description the value handler worked out for the last bind. </summary>
    internal ParamTypeInfo TypeInfo;

    /// <summary> The handler that writes (and reads back) the value. </summary>
    internal ValueHandler Handler;

    /// <summary> The value being bound: Value itself, or the row's element of an array. </summary>
    internal object ValueInternal;

    /// <summary> The encoding the string handlers write the value in. </summary>
    internal Encoding EncodingInternal;

    public DB2Parameter()
    {
    }

    public DB2Parameter(string parameterName, object value)
    {
        this.ParameterName = parameterName;
        this.Value = value;
    }

    public DB2Parameter(string parameterName, DB2DbType dbType)
    {
        this.ParameterName = parameterName;
        this.DB2DbType = dbType;
    }

    public DB2Parameter(string parameterName, DB2DbType dbType, int size)
        : this(parameterName, dbType)
    {
        this.Size = size;
    }

    public DB2Parameter(string parameterName, DB2DbType dbType, int size, string sourceColumn)
        : this(parameterName, dbType, size)
    {
        this.SourceColumn = sourceColumn;
    }

    // The type that applies now: the one set, else the value's, else VarChar.
    private DB2MetaType MetaType
    {
        get
        {
            if (metaType != null)
            {
                return metaType;
            }
            if (value != null && !(value is DBNull))
            {
                return DB2MetaType.GetMetaTypeForObject(value, value is Array && !(value is byte[]) && !(value is char[]) ? 1 : 0);
            }
            return DB2MetaType.GetDefaultMetaType();
        }
    }

    public override DbType DbType
    {
        get { return MetaType.DbType; }
        set { metaType = DB2MetaType.GetMetaTypeForType(value); Handler = null; }
    }

    [DbProviderSpecificTypeProperty(true)]
    public DB2DbType DB2DbType
    {
        get { return MetaType.DB2DbType; }
        set { metaType = DB2MetaType.GetMetaTypeForType(value); Handler = null; }
    }

    public override void ResetDbType()
    {
        metaType = null;
        Handler = null;
    }

    /// <summary> The status of each row of an array-bound value. </summary>
    public DB2ParameterStatus[] ArrayBindStatus
    {
        get { return arrayBindStatus; }
        set { arrayBindStatus = value; }
    }

    public override ParameterDirection Direction
    {
        get { return parameterDirection; }
        set
        {
            switch (value)
            {
            case ParameterDirection.Input:
            case ParameterDirection.Output:
            case ParameterDirection.InputOutput:
            case ParameterDirection.ReturnValue:
                parameterDirection = value;
                break;
            default:
                throw new ArgumentOutOfRangeException("value");
            }
        }
    }

    public override bool IsNullable
    {
        get { return isNullable; }
        set { isNullable = value; }
    }

    public override string ParameterName
    {
        get { return parameterName; }
        set { parameterName = value == null ? String.Empty : value; }
    }

    public override int Size
    {
        get { return size; }
        set
        {
            if (value < -1)
            {
                throw new ArgumentOutOfRangeException("value");
            }
            size = value;
        }
    }

    public override byte Precision
    {
        get { return precision; }
        set { precision = value; }
    }

    public override byte Scale
    {
        get { return scale; }
        set { scale = value; }
    }

    public override string SourceColumn
    {
        get { return sourceColumn; }
        set { sourceColumn = value == null ? String.Empty : value; }
    }

    public override bool SourceColumnNullMapping
    {
        get { return sourceColumnNullMapping; }
        set { sourceColumnNullMapping = value; }
    }

    public override DataRowVersion SourceVersion
    {
        get { return sourceVersion; }
        set { sourceVersion = value; }
    }

    [TypeConverter(typeof(StringConverter))]
    public override object Value
    {
        get { return value; }
        set
        {
            this.value = value;
            if (metaType == null)
            {
                Handler = null;
            }
        }
    }

    public override string ToString()
    {
        return parameterName;
    }

    internal int SizeInternal
    {
        get { return size; }
    }

    internal int PrecisionInternal
    {
        get { return precision; }
    }

    internal int ScaleInternal
    {
        get { return scale; }
    }

    internal ParameterDirection DirectionInternal
    {
        get { return parameterDirection; }
    }

    internal byte[] GetBytesValue()
    {
        object current = ValueInternal;
        if (current is byte[])
        {
            return (byte[])current;
        }
        if (current is Guid)
        {
            return ((Guid)current).ToByteArray();
        }
        if (current is string)
        {
            return (EncodingInternal ?? Encoding.UTF8).GetBytes((string)current);
        }
        throw ExceptionFactory.CreateInvalidCast();
    }

    internal string GetStringValue()
    {
        object current = ValueInternal;
        if (current is char[])
        {
            return new string((char[])current);
        }
        return Convert.ToString(current, CultureInfo.InvariantCulture);
    }

    internal char[] GetCharsValue()
    {
        char[] chars = ValueInternal as char[];
        return chars != null ? chars : GetStringValue().ToCharArray();
    }

    internal short GetInt16Value()
    {
        return Convert.ToInt16(ValueInternal, CultureInfo.InvariantCulture);
    }

    internal int GetInt32Value()
    {
        return Convert.ToInt32(ValueInternal, CultureInfo.InvariantCulture);
    }

    internal long GetInt64Value()
    {
        return Convert.ToInt64(ValueInternal, CultureInfo.InvariantCulture);
    }

    internal double GetDoubleValue()
    {
        return Convert.ToDouble(ValueInternal, CultureInfo.InvariantCulture);
    }

    internal float GetSingleValue()
    {
        return Convert.ToSingle(ValueInternal, CultureInfo.InvariantCulture);
    }

    // A BIGINT bound from an unsigned or decimal value keeps its sign-checked 64-bit value.
    internal long GetBigIntValue()
    {
        return Convert.ToInt64(Convert.ToDecimal(ValueInternal, CultureInfo.InvariantCulture));
    }

    internal decimal GetDecimalValue()
    {
        return Convert.ToDecimal(ValueInternal, CultureInfo.InvariantCulture);
    }

    internal DateTime GetDateTimeValue()
    {
        object current = ValueInternal;
        if (current is string)
        {
            return DateTime.Parse((string)current, CultureInfo.InvariantCulture);
        }
        return Convert.ToDateTime(current, CultureInfo.InvariantCulture);
    }

    /// <summary> Element index of an array-bound value; a scalar stands for every row. </summary>
    internal static object SingleValue(object value, int index)
    {
        Array array = value as Array;
        if (array == null || value is byte[] || value is char[])
        {
            return value;
        }
        return array.GetValue(index);
    }

    object ICloneable.Clone()
    {
        return CloneParameter();
    }

    internal DB2Parameter CloneParameter()
    {
        DB2Parameter copy = CreateCopy();
        copy.value = (value is ICloneable && !(value is string)) ? ((ICloneable)value).Clone() : value;
        return copy;
    }

    // A copy with the same settings and value; the bind state is left behind.
    internal DB2Parameter CreateCopy()
    {
        DB2Parameter copy = new DB2Parameter();
        copy.parameterName = parameterName;
        copy.value = value;
        copy.metaType = metaType;
        copy.parameterDirection = parameterDirection;
        copy.isNullable = isNullable;
        copy.size = size;
        copy.precision = precision;
        copy.scale = scale;
        copy.sourceColumn = sourceColumn;
        copy.sourceColumnNullMapping = sourceColumnNullMapping;
        copy.sourceVersion = sourceVersion;
        copy.arrayBindStatus = arrayBindStatus;
        return copy;
    }

    // A copy that keeps the type of this row's parameter for binding the values of all rows.
    internal DB2Parameter ConvertToArrayBindableParameter()
    {
        DB2Parameter copy = CreateCopy();
        copy.metaType = MetaType;
        copy.value = null;
        copy.arrayBindStatus = null;
        return copy;
    }
}
} // namespace JalroNia.DB2
