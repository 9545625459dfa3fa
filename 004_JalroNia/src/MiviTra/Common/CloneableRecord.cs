namespace MiviTra.Common
{
    using System;

	/// <summary>
	/// Holds an index and a length for derived records. Each derived type supplies its own Clone.
	/// </summary>
	internal abstract class CloneableRecord : ICloneable
	{
		private int _index;
		private long _length;

		public abstract object Clone();

		/// <summary>
		/// True when the record holds a value that the pool can match connections by.
		/// </summary>
		internal abstract bool HasValue { get; }

		internal int Index
		{
			get { return _index;}
			set { _index = value;}
		}

		internal long Length
		{
			get { return _length;}
			set { _length = value;}
		}
	}
}
