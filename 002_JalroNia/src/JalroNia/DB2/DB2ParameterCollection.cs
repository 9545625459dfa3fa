using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace JalroNia.DB2
{
/// <summary>
/// The parameters of a DB2Command, found by position or by name (names compare without case).
/// </summary>
public sealed class DB2ParameterCollection : DbParameterCollection
{
    private readonly List<DB2Parameter> items = new List<DB2Parameter>();

    public DB2ParameterCollection()
    {
    }

    public override int Count
    {
        get { return items.Count; }
    }

    public override object SyncRoot
    {
        get { return ((ICollection)items).SyncRoot; }
    }

    public new DB2Parameter this[int index]
    {
        get { return items[index]; }
        set { items[index] = Check(value); }
    }

    public new DB2Parameter this[string parameterName]
    {
        get { return items[IndexOrThrow(parameterName)]; }
        set { items[IndexOrThrow(parameterName)] = Check(value); }
    }

    public DB2Parameter Add(DB2Parameter parameter)
    {
        items.Add(Check(parameter));
        return parameter;
    }

    public override int Add(object value)
    {
        items.Add(Check(value));
        return items.Count - 1;
    }

    public DB2Parameter Add(string parameterName, object value)
    {
        return Add(new DB2Parameter(parameterName, value));
    }

    public DB2Parameter Add(string parameterName, DB2DbType dbType)
    {
        return Add(new DB2Parameter(parameterName, dbType));
    }

    public DB2Parameter Add(string parameterName, DB2DbType dbType, int size)
    {
        return Add(new DB2Parameter(parameterName, dbType, size));
    }

    public DB2Parameter Add(string parameterName, DB2DbType dbType, int size, string sourceColumn)
    {
        return Add(new DB2Parameter(parameterName, dbType, size, sourceColumn));
    }

    public override void AddRange(Array values)
    {
        if (values == null)
        {
            throw ExceptionFactory.CreateArgumentNullWithMessage("values");
        }
        foreach (object value in values)
        {
            Check(value);
        }
        foreach (object value in values)
        {
            items.Add((DB2Parameter)value);
        }
    }

    public override void Clear()
    {
        items.Clear();
    }

    public override bool Contains(object value)
    {
        return IndexOf(value) >= 0;
    }

    public override bool Contains(string value)
    {
        return IndexOf(value) >= 0;
    }

    public override void CopyTo(Array array, int index)
    {
        ((ICollection)items).CopyTo(array, index);
    }

    public override IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    protected override DbParameter GetParameter(int index)
    {
        return items[index];
    }

    protected override DbParameter GetParameter(string parameterName)
    {
        return items[IndexOrThrow(parameterName)];
    }

    public override int IndexOf(object value)
    {
        DB2Parameter parameter = value as DB2Parameter;
        return parameter == null ? -1 : items.IndexOf(parameter);
    }

    public override int IndexOf(string parameterName)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (String.Compare(items[i].ParameterName, parameterName, true, CultureInfo.InvariantCulture) == 0)
            {
                return i;
            }
        }
        return -1;
    }

    public override void Insert(int index, object value)
    {
        items.Insert(index, Check(value));
    }

    public override void Remove(object value)
    {
        int index = IndexOf(value);
        if (index < 0)
        {
            throw ExceptionFactory.CreateArgument();
        }
        items.RemoveAt(index);
    }

    public override void RemoveAt(int index)
    {
        items.RemoveAt(index);
    }

    public override void RemoveAt(string parameterName)
    {
        items.RemoveAt(IndexOrThrow(parameterName));
    }

    protected override void SetParameter(int index, DbParameter value)
    {
        items[index] = Check(value);
    }

    protected override void SetParameter(string parameterName, DbParameter value)
    {
        items[IndexOrThrow(parameterName)] = Check(value);
    }

    /// <summary>
    /// Drops what the last bind left on the parameters (handler, wire type, row value), so that
    /// the next bind works them out again from the parameters' settings.
    /// </summary>
    internal void ClearAll()
    {
        foreach (DB2Parameter parameter in items)
        {
            parameter.Handler = null;
            parameter.TypeInfo = null;
            parameter.ValueInternal = null;
        }
    }

    /// <summary> The position of the ReturnValue parameter, or -1. </summary>
    internal int IndexOfReturnValue()
    {
        return IndexOfReturnValue(items.ToArray());
    }

    internal static int IndexOfReturnValue(DB2Parameter[] parameters)
    {
        if (parameters != null)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i] != null && parameters[i].Direction == ParameterDirection.ReturnValue)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary> The position of the parameter in the array, or -1. </summary>
    internal static int IndexOfParameter(DB2Parameter[] parameters, DB2Parameter parameter)
    {
        return parameters == null ? -1 : Array.IndexOf(parameters, parameter);
    }

    /// <summary> The position of the first parameter whose value is null or DBNull, or -1. </summary>
    internal static int IndexOfFirstNull(DB2Parameter[] parameters)
    {
        if (parameters != null)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i] != null && (parameters[i].Value == null || parameters[i].Value is DBNull))
                {
                    return i;
                }
            }
        }
        return -1;
    }

    private int IndexOrThrow(string parameterName)
    {
        int index = IndexOf(parameterName);
        if (index < 0)
        {
            throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("parameterName");
        }
        return index;
    }

    private static DB2Parameter Check(object value)
    {
        if (value == null)
        {
            throw ExceptionFactory.CreateArgumentNullWithMessage("value");
        }
        DB2Parameter parameter = value as DB2Parameter;
        if (parameter == null)
        {
            throw ExceptionFactory.CreateInvalidCast();
        }
        return parameter;
    }
}
} // namespace JalroNia.DB2
