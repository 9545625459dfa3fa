using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	/// <summary>
	/// The parameters of an <see cref="OracleCommand"/>. Names are matched without regard to
	/// case, with or without a leading ':'. The procedure layer counts "actual arguments": the
	/// parameters other than the return value; trailing input parameters that were given no
	/// value at all (null) are left to the procedure's defaults.
	/// </summary>
	public sealed class OracleParameterCollection : DbParameterCollection
	{
		private readonly ArrayList m_items = new ArrayList();

		/// <summary>Creates an empty collection.</summary>
		public OracleParameterCollection()
		{
		}

		/// <summary>The parameter at the index.</summary>
		public new OracleParameter this[int index]
		{
			get { return (OracleParameter)m_items[RangeCheck(index)]; }
			set { m_items[RangeCheck(index)] = value; }
		}

		/// <summary>The parameter with the name.</summary>
		public new OracleParameter this[string parameterName]
		{
			get { return (OracleParameter)m_items[IndexOfChecked(parameterName)]; }
			set { m_items[IndexOfChecked(parameterName)] = value; }
		}

		public override int Count
		{
			get { return m_items.Count; }
		}

		public override bool IsFixedSize
		{
			get { return false; }
		}

		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override bool IsSynchronized
		{
			get { return false; }
		}

		public override object SyncRoot
		{
			get { return m_items.SyncRoot; }
		}

		/// <summary>Adds a parameter and returns it.</summary>
		public OracleParameter Add(OracleParameter value)
		{
			if (value == null)
				throw CEM.CreateArgumentNull();
			m_items.Add(value);
			return value;
		}

		/// <summary>Adds a parameter with a name and a type.</summary>
		public OracleParameter Add(string parameterName, OracleDbType dbType)
		{
			return Add(new OracleParameter(parameterName, dbType));
		}

		/// <summary>Adds a parameter with a name, a type and a size.</summary>
		public OracleParameter Add(string parameterName, OracleDbType dbType, int size)
		{
			return Add(new OracleParameter(parameterName, dbType, size));
		}

		/// <summary>Adds a parameter with a name and a value.</summary>
		public OracleParameter AddWithValue(string parameterName, object value)
		{
			return Add(new OracleParameter(parameterName, value));
		}

		public override int Add(object value)
		{
			Add(Cast(value));
			return m_items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			if (values == null)
				throw CEM.CreateArgumentNull();
			foreach (object value in values)
				Cast(value);
			foreach (object value in values)
				m_items.Add(value);
		}

		public override void Clear()
		{
			m_items.Clear();
		}

		public override bool Contains(object value)
		{
			return m_items.Contains(value);
		}

		public override bool Contains(string value)
		{
			return IndexOf(value) >= 0;
		}

		public override void CopyTo(Array array, int index)
		{
			m_items.CopyTo(array, index);
		}

		public override IEnumerator GetEnumerator()
		{
			return m_items.GetEnumerator();
		}

		public override int IndexOf(object value)
		{
			return m_items.IndexOf(value);
		}

		public override int IndexOf(string parameterName)
		{
			string name = TrimMarker(parameterName);
			for (int i = 0; i < m_items.Count; i++)
			{
				if (String.Compare(TrimMarker(((OracleParameter)m_items[i]).ParameterName), name, true, CultureInfo.InvariantCulture) == 0)
					return i;
			}
			return -1;
		}

		public override void Insert(int index, object value)
		{
			m_items.Insert(index, Cast(value));
		}

		public override void Remove(object value)
		{
			int index = m_items.IndexOf(Cast(value));
			if (index < 0)
				throw CEM.CreateArgument();
			m_items.RemoveAt(index);
		}

		public override void RemoveAt(int index)
		{
			m_items.RemoveAt(RangeCheck(index));
		}

		public override void RemoveAt(string parameterName)
		{
			m_items.RemoveAt(IndexOfChecked(parameterName));
		}

		protected override DbParameter GetParameter(int index)
		{
			return this[index];
		}

		protected override DbParameter GetParameter(string parameterName)
		{
			return this[parameterName];
		}

		protected override void SetParameter(int index, DbParameter value)
		{
			m_items[RangeCheck(index)] = Cast(value);
		}

		protected override void SetParameter(string parameterName, DbParameter value)
		{
			m_items[IndexOfChecked(parameterName)] = Cast(value);
		}

		private static string TrimMarker(string name)
		{
			if (name == null)
				return String.Empty;
			return name.StartsWith(":") ? name.Substring(1) : name;
		}

		private static OracleParameter Cast(object value)
		{
			if (value == null)
				throw CEM.CreateArgumentNull();
			OracleParameter parameter = value as OracleParameter;
			if (parameter == null)
				throw CEM.CreateInvalidCast();
			return parameter;
		}

		private int RangeCheck(int index)
		{
			if (index < 0 || index >= m_items.Count)
				throw CEM.CreateIndexOutOfRange();
			return index;
		}

		private int IndexOfChecked(string parameterName)
		{
			int index = IndexOf(parameterName);
			if (index < 0)
				throw CEM.CreateIndexOutOfRange();
			return index;
		}

		/// <summary>The index of the parameter with the name, or -1.</summary>
		internal int IndexOfInternal(string parameterName)
		{
			return IndexOf(parameterName);
		}

		/// <summary>The index of the parameter with the name among the parameters, or -1.</summary>
		internal static int IndexOfInternal(OracleParameter[] parameters, string parameterName)
		{
			string name = TrimMarker(parameterName);
			for (int i = 0; i < parameters.Length; i++)
			{
				if (String.Compare(TrimMarker(parameters[i].ParameterName), name, true, CultureInfo.InvariantCulture) == 0)
					return i;
			}
			return -1;
		}

		/// <summary>The index of the parameter in the collection.</summary>
		internal int getParameterOrdinal(OracleParameter parameter)
		{
			return m_items.IndexOf(parameter);
		}

		/// <summary>The first return value parameter, or null.</summary>
		internal OracleParameter ReturnValueParameter
		{
			get
			{
				foreach (OracleParameter parameter in m_items)
				{
					if (parameter.Direction == ParameterDirection.ReturnValue)
						return parameter;
				}
				return null;
			}
		}

		/// <summary>The number of parameters other than the return value.</summary>
		internal int ActualArgumentCountIncludingDefaults
		{
			get
			{
				int count = 0;
				foreach (OracleParameter parameter in m_items)
				{
					if (parameter.Direction != ParameterDirection.ReturnValue)
						count++;
				}
				return count;
			}
		}

		/// <summary>
		/// The number of parameters other than the return value, without the trailing input
		/// parameters that have no value (the procedure's defaults apply to them).
		/// </summary>
		internal int ActualArgumentCount
		{
			get
			{
				int count = ActualArgumentCountIncludingDefaults;
				while (count > 0)
				{
					OracleParameter last = getNthNonReturnValueParameter(count - 1);
					if (last.Direction != ParameterDirection.Input || last.Value != null)
						break;
					count--;
				}
				return count;
			}
		}

		/// <summary>The n-th (0-based) parameter other than the return value, or null.</summary>
		internal OracleParameter getNthNonReturnValueParameter(int n)
		{
			foreach (OracleParameter parameter in m_items)
			{
				if (parameter.Direction == ParameterDirection.ReturnValue)
					continue;
				if (n-- == 0)
					return parameter;
			}
			return null;
		}

		/// <summary>The n-th (0-based) actual argument.</summary>
		internal OracleParameter GetNthActualArgument(int n)
		{
			return getNthNonReturnValueParameter(n);
		}

		/// <summary>
		/// The bind values of all parameters, in the collection's order, for a statement of the
		/// given kind (sqlType: the parser's statement type; 3 is a procedure call).
		/// </summary>
		internal OracleInternalParameterCollection createInternalParameterCollection(OracleSession session,
			OCIParameterCollectionType collectionType, int sqlType, int arrayBindCount, int timeout)
		{
			OracleInternalParameterCollection collection = new OracleInternalParameterCollection();
			collection.ArrayBindCount = arrayBindCount;
			for (int i = 0; i < m_items.Count; i++)
				collection.Add(new OracleInternalParameter((OracleParameter)m_items[i], session, i, sqlType, arrayBindCount, timeout));
			return collection;
		}
	}
}
