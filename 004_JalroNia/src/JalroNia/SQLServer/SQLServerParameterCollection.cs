using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using MiviTra.Common;
using JalroNia.SQLServer.Tds;

namespace JalroNia.SQLServer
{
	/// <summary>
	/// The parameters of a command. For a request it also holds their TDS form (tdsParams): one
	/// entry for each parameter that is sent, that is each one with a user parameter index.
	/// </summary>
	public sealed class SQLServerParameterCollection : DbParameterCollection
	{
		internal const string Footprint = "$Revision:   1.18.5.0  $";

		private readonly List<SQLServerParameter> m_items = new List<SQLServerParameter>();

		/// <summary>The parameters sent, in TDS form; built by createTdsParameters.</summary>
		internal SQLServerTDSData[] tdsParams;
		/// <summary>The rows of values a batch request sends (one without array binding).</summary>
		internal int bindCount = 1;

		public SQLServerParameterCollection()
		{
		}

		public new SQLServerParameter this[int index]
		{
			get
			{
				RangeCheck(index);
				return m_items[index];
			}
			set
			{
				RangeCheck(index);
				m_items[index] = value;
			}
		}

		public new SQLServerParameter this[string parameterName]
		{
			get { return m_items[IndexOfChecked(parameterName)]; }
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
			get { return ((ICollection)m_items).SyncRoot; }
		}

		public SQLServerParameter Add(SQLServerParameter value)
		{
			if (value == null)
			{
				throw CEM.CreateArgumentNull();
			}
			m_items.Add(value);
			return value;
		}

		public override int Add(object value)
		{
			Add(Cast(value));
			return m_items.Count - 1;
		}

		public SQLServerParameter Add(string parameterName, SQLServerDbType dbType)
		{
			return Add(new SQLServerParameter(parameterName, dbType));
		}

		public SQLServerParameter Add(string parameterName, SQLServerDbType dbType, int size)
		{
			return Add(new SQLServerParameter(parameterName, dbType, size));
		}

		public SQLServerParameter Add(string parameterName, SQLServerDbType dbType, int size, string sourceColumn)
		{
			return Add(new SQLServerParameter(parameterName, dbType, size, sourceColumn));
		}

		public SQLServerParameter AddWithValue(string parameterName, object value)
		{
			return Add(new SQLServerParameter(parameterName, value));
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values)
			{
				Add(value);
			}
		}

		public override void Clear()
		{
			m_items.Clear();
			tdsParams = null;
		}

		public override bool Contains(object value)
		{
			return IndexOf(value) != -1;
		}

		public override bool Contains(string value)
		{
			return IndexOf(value) != -1;
		}

		public override void CopyTo(Array array, int index)
		{
			((ICollection)m_items).CopyTo(array, index);
		}

		public override IEnumerator GetEnumerator()
		{
			return m_items.GetEnumerator();
		}

		public override int IndexOf(object value)
		{
			return m_items.IndexOf(value as SQLServerParameter);
		}

		/// <summary>
		/// The exact name first, then the name compared without case.
		/// </summary>
		public override int IndexOf(string parameterName)
		{
			for (int i = 0; i < m_items.Count; i++)
			{
				if (m_items[i].ParameterName == parameterName)
				{
					return i;
				}
			}
			for (int i = 0; i < m_items.Count; i++)
			{
				if (string.Compare(m_items[i].ParameterName, parameterName, true, CultureInfo.InvariantCulture) == 0)
				{
					return i;
				}
			}
			return -1;
		}

		public override void Insert(int index, object value)
		{
			m_items.Insert(index, Cast(value));
		}

		public override void Remove(object value)
		{
			if (!m_items.Remove(Cast(value)))
			{
				throw CEM.CreateCollectionRemoveInvalid(typeof(SQLServerParameter), this);
			}
		}

		public override void RemoveAt(int index)
		{
			RangeCheck(index);
			m_items.RemoveAt(index);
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
			this[index] = Cast(value);
		}

		protected override void SetParameter(string parameterName, DbParameter value)
		{
			this[parameterName] = Cast(value);
		}

		/// <summary>
		/// Builds the TDS form of every parameter that has a user parameter index (the ones bound
		/// to a marker, or to a procedure argument), in collection order.
		/// </summary>
		internal void createTdsParameters(SQLServerSession session, int chunkSize)
		{
			List<SQLServerTDSData> sent = new List<SQLServerTDSData>();
			for (int i = 0; i < m_items.Count; i++)
			{
				SQLServerParameter parameter = m_items[i];
				if (parameter.m_userParameterIndex < 0)
				{
					continue;
				}
				SQLServerTDSData data = new SQLServerTDSData(session);
				data.UserParamIndex = parameter.m_userParameterIndex;
				sent.Add(data);
			}
			tdsParams = sent.ToArray();
		}

		/// <summary>
		/// Takes the parameters' current values into their TDS form: for row 0 or more (array
		/// binding) the row's element of each array value, for -1 the values themselves.
		/// </summary>
		internal void prepareTdsData(int row)
		{
			if (tdsParams == null)
			{
				return;
			}
			foreach (SQLServerTDSData data in tdsParams)
			{
				SQLServerParameter parameter = m_items[data.UserParamIndex];
				parameter.m_bindRow = row;
				try
				{
					data.parToTds(parameter);
				}
				finally
				{
					parameter.m_bindRow = -1;
				}
			}
		}

		private int IndexOfChecked(string parameterName)
		{
			int index = IndexOf(parameterName);
			if (index == -1)
			{
				throw CEM.CreateParameterNameIndexOutOfRange(parameterName, this, typeof(SQLServerParameter));
			}
			return index;
		}

		private void RangeCheck(int index)
		{
			if (index < 0 || index >= m_items.Count)
			{
				throw CEM.CreateCollectionIndexIntOutOfRange(index, this);
			}
		}

		private SQLServerParameter Cast(object value)
		{
			if (value == null)
			{
				throw CEM.CreateArgumentNull();
			}
			SQLServerParameter parameter = value as SQLServerParameter;
			if (parameter == null)
			{
				throw CEM.CreateCollectionInvalidTypeFromCollection(this, typeof(SQLServerParameter), value);
			}
			return parameter;
		}
	}
}
