namespace Database.Common
{
	/// <summary>
	/// The row-count half of RecordAccessor: the number of columns of the source and the reset
	/// after a load.
	/// </summary>
	internal abstract partial class RecordAccessor
	{
		internal abstract int FieldCount { get; }

		internal int RowsRead
		{
			get { return ReadCount; }
		}

		internal virtual void Reset()
		{
			ReadCount = 0;
		}
	}
}
