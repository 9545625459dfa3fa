using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Database.Common;
using JalroNia.Sybase.TdsSecurity;

namespace Sybase.Client
{
	/// <summary>
	/// The parameters of a SybaseCommand. Bind turns them into the wire descriptions a request
	/// sends (TypeInfos); the formats and values the server returns for output parameters land in
	/// ReturnTypeInfos and are handed to the output parameters in order.
	/// </summary>
	public sealed class SybaseParameterCollection : DbParameterCollection
	{
		private readonly List<SybaseParameter> m_items = new List<SybaseParameter>();

		internal TdsTypeInfo[] TypeInfos;
		internal TdsTypeInfo[] ReturnTypeInfos;

		internal SybaseParameterCollection()
		{
		}

		public override int Count
		{
			get { return m_items.Count; }
		}

		public override object SyncRoot
		{
			get { return ((ICollection)m_items).SyncRoot; }
		}

		public new SybaseParameter this[int index]
		{
			get { return (SybaseParameter)GetParameter(index); }
			set { SetParameter(index, value); }
		}

		public new SybaseParameter this[string parameterName]
		{
			get { return (SybaseParameter)GetParameter(parameterName); }
			set { SetParameter(parameterName, value); }
		}

		public SybaseParameter Add(SybaseParameter value)
		{
			Add((object)value);
			return value;
		}

		public SybaseParameter Add(string parameterName, object value)
		{
			return Add(new SybaseParameter(parameterName, value));
		}

		public SybaseParameter Add(string parameterName, SybaseDbType dbType)
		{
			return Add(new SybaseParameter(parameterName, dbType));
		}

		public SybaseParameter Add(string parameterName, SybaseDbType dbType, int size)
		{
			return Add(new SybaseParameter(parameterName, dbType, size));
		}

		public override int Add(object value)
		{
			m_items.Add(Validate(value));
			return m_items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			if (values == null)
				throw ExceptionFactory.CreateArgumentNull();
			foreach (object value in values)
				Validate(value);
			foreach (object value in values)
				m_items.Add((SybaseParameter)value);
		}

		public override void Clear()
		{
			m_items.Clear();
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
			((ICollection)m_items).CopyTo(array, index);
		}

		public override IEnumerator GetEnumerator()
		{
			return m_items.GetEnumerator();
		}

		public override int IndexOf(object value)
		{
			return m_items.IndexOf(value as SybaseParameter);
		}

		public override int IndexOf(string parameterName)
		{
			return FindIndex(m_items, parameterName);
		}

		/// <summary>
		/// The index of the parameter of that name, with or without its '@', ignoring case; -1
		/// when none.
		/// </summary>
		internal static int FindIndex(IList<SybaseParameter> parameters, string parameterName)
		{
			string name = StripMarker(parameterName);
			for (int i = 0; i < parameters.Count; i++)
			{
				if (string.Compare(StripMarker(parameters[i].ParameterName), name, true, CultureInfo.InvariantCulture) == 0)
					return i;
			}
			return -1;
		}

		private static string StripMarker(string name)
		{
			if (name != null && name.StartsWith("@"))
				return name.Substring(1);
			return name;
		}

		public override void Insert(int index, object value)
		{
			m_items.Insert(index, Validate(value));
		}

		public override void Remove(object value)
		{
			int index = IndexOf(value);
			if (index < 0)
				throw ExceptionFactory.CreateCollectionRemoveInvalid(typeof(SybaseParameter), this);
			m_items.RemoveAt(index);
		}

		public override void RemoveAt(int index)
		{
			RangeCheck(index);
			m_items.RemoveAt(index);
		}

		public override void RemoveAt(string parameterName)
		{
			RemoveAt(CheckName(parameterName));
		}

		protected override DbParameter GetParameter(int index)
		{
			RangeCheck(index);
			return m_items[index];
		}

		protected override DbParameter GetParameter(string parameterName)
		{
			return m_items[CheckName(parameterName)];
		}

		protected override void SetParameter(int index, DbParameter value)
		{
			RangeCheck(index);
			m_items[index] = Validate(value);
		}

		protected override void SetParameter(string parameterName, DbParameter value)
		{
			m_items[CheckName(parameterName)] = Validate(value);
		}

		private void RangeCheck(int index)
		{
			if (index < 0 || index >= m_items.Count)
				throw ExceptionFactory.CreateCollectionIndexIntOutOfRange(index, this);
		}

		private int CheckName(string parameterName)
		{
			int index = IndexOf(parameterName);
			if (index < 0)
				throw ExceptionFactory.CreateParameterNameIndexOutOfRange(parameterName, this, typeof(SybaseParameter));
			return index;
		}

		private SybaseParameter Validate(object value)
		{
			if (value == null)
				throw ExceptionFactory.CreateArgumentNullForCollection("value", this, typeof(SybaseParameter));
			SybaseParameter parameter = value as SybaseParameter;
			if (parameter == null)
				throw ExceptionFactory.CreateCollectionInvalidType(typeof(SybaseParameterCollection), typeof(SybaseParameter), value);
			return parameter;
		}

		/// <summary>
		/// Describes every input and output parameter for the request (return values come back as
		/// RETURNSTATUS and are not sent). An output parameter asks for its value back (status 1).
		/// </summary>
		internal void Bind(TdsConnection session)
		{
			List<TdsTypeInfo> infos = new List<TdsTypeInfo>();
			int position = 0;
			foreach (SybaseParameter parameter in m_items)
			{
				parameter.ValueAssigned = false;
				if (parameter.IsReturn)
					continue;
				position++;
				// A parameter of a merged batch goes by its marker there (@p and its batch index).
				string name = parameter.BatchIndex >= 0 ? "@p" + parameter.BatchIndex.ToString(CultureInfo.InvariantCulture) : parameter.ParameterName;
				if (!name.StartsWith("@"))
					name = "@" + (name.Length == 0 ? "p" + position.ToString(CultureInfo.InvariantCulture) : name);
				object value = parameter.IsInput ? parameter.Value : null;
				TdsTypeInfo info = new TdsTypeInfo(session);
				BindValue binding = parameter.GetBinding();
				int dataType, length, precision = 0, scale = 0;
				Describe(binding.SybaseType, parameter, value, out dataType, out length, ref precision, ref scale);
				info.SetParameter(name, parameter.IsOutput ? 1 : 0, dataType, length, precision, scale, value);
				infos.Add(info);
			}
			TypeInfos = infos.ToArray();
			ReturnTypeInfos = null;
		}

		/// <summary>
		/// The wire type and length of a parameter: the nullable form of each type, so a null can
		/// be sent.
		/// </summary>
		private static void Describe(SybaseDbType type, SybaseParameter parameter, object value, out int dataType, out int length, ref int precision, ref int scale)
		{
			switch (type)
			{
				case SybaseDbType.Bit:
					dataType = 50; length = 1; return;
				case SybaseDbType.TinyInt:
					dataType = 38; length = 1; return;
				case SybaseDbType.SmallInt:
					dataType = 38; length = 2; return;
				case SybaseDbType.Int:
					dataType = 38; length = 4; return;
				case SybaseDbType.BigInt:
					dataType = 38; length = 8; return;
				case SybaseDbType.UnsignedSmallInt:
					dataType = 68; length = 2; return;
				case SybaseDbType.UnsignedInt:
					dataType = 68; length = 4; return;
				case SybaseDbType.UnsignedBigInt:
					dataType = 68; length = 8; return;
				case SybaseDbType.Real:
					dataType = 109; length = 4; return;
				case SybaseDbType.Float:
					dataType = 109; length = 8; return;
				case SybaseDbType.Money:
				case SybaseDbType.SmallMoney:
					dataType = 110; length = 8; return;
				case SybaseDbType.DateTime:
				case SybaseDbType.SmallDateTime:
					dataType = 111; length = 8; return;
				case SybaseDbType.Date:
					dataType = 123; length = 4; return;
				case SybaseDbType.Time:
					dataType = 147; length = 4; return;
				case SybaseDbType.Decimal:
				case SybaseDbType.Numeric:
					precision = parameter.Precision != 0 ? parameter.Precision : 28;
					scale = parameter.Scale;
					if (parameter.Scale == 0 && value is decimal)
						scale = (decimal.GetBits((decimal)value)[3] >> 16) & 0xFF;
					dataType = 106;
					length = TdsTypeInfo.PrecisionByteCounts[Math.Min(precision, 28)] + 1;
					return;
				case SybaseDbType.Binary:
				case SybaseDbType.VarBinary:
				case SybaseDbType.Image:
				case SybaseDbType.Timestamp:
					int bytes = value is byte[] ? ((byte[])value).Length : parameter.Size;
					if (bytes > 255 || type == SybaseDbType.Image)
					{
						dataType = 225; length = Math.Max(bytes, 1);
					}
					else
					{
						dataType = 37; length = 255;
					}
					return;
				default:
					int chars = value is string ? ((string)value).Length : parameter.Size;
					if (chars > 255 || type == SybaseDbType.Text || type == SybaseDbType.UniText)
					{
						dataType = 175; length = Math.Max(chars, 1);
					}
					else
					{
						dataType = 39; length = 255;
					}
					return;
			}
		}

		/// <summary>
		/// The values of PARAMS go, in order, to the output parameters that have none yet.
		/// </summary>
		internal void AssignReturnValues()
		{
			if (ReturnTypeInfos == null)
				return;
			int next = 0;
			foreach (SybaseParameter parameter in m_items)
			{
				if (next >= ReturnTypeInfos.Length)
					break;
				if (parameter.IsOutput && !parameter.ValueAssigned)
				{
					parameter.Value = ReturnTypeInfos[next++].Value;
					parameter.ValueAssigned = true;
				}
			}
		}
	}
}
