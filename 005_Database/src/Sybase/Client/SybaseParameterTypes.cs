using System.ComponentModel;
using System.Data;

namespace Sybase.Client
{
	/// <summary>
	/// The type half of SybaseParameter: DbType and SybaseDbType both set the cached binding
	/// (BindValue) that ResolveBinding otherwise infers from the value; the batch position that
	/// BatchCommand gives a parameter copied into a batch; and the flag TdsSession sets once a
	/// return status or output value has been stored.
	/// </summary>
	public sealed partial class SybaseParameter
	{
		private int _batchIndex = -1;
		private string _batchName;
		private bool _valueAssigned;

		public override DbType DbType
		{
			get
			{
				return GetBinding ().DbType;
			}
			set
			{
				BindValue binding = BindValue.FromDbType (value);
				if (_tdsTypeValue != binding)
				{
					_tdsTypeValue = binding;
					this.InvalidateCoercedValue ();
				}
			}
		}

		[RefreshProperties (RefreshProperties.All)]
		public SybaseDbType SybaseDbType
		{
			get
			{
				return GetBinding ().SybaseType;
			}
			set
			{
				BindValue binding = BindValue.FromSybaseType (value);
				if (_tdsTypeValue != binding)
				{
					_tdsTypeValue = binding;
					this.InvalidateCoercedValue ();
				}
			}
		}

		internal int BatchIndex
		{
			get { return _batchIndex; }
			set { _batchIndex = value; }
		}

		internal string BatchName
		{
			get { return _batchName; }
			set { _batchName = value; }
		}

		internal bool ValueAssigned
		{
			get { return _valueAssigned; }
			set { _valueAssigned = value; }
		}
	}
}
