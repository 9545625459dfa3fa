using System;

namespace JalroNia.Oracle
{
	/// <include file='docs/OracleRowsCopiedEventArgs.xml' path='doc/category[@name="Method"]/*' />
	public class OracleRowsCopiedEventArgs : EventArgs 
	{
		/// <summary>
		/// Set by an event handler to ask the copy to stop; the copy reads it back after the
		/// handler returns.
		/// </summary>
		private bool	abort;
		private long	rowsCopied;

		/// <include file='docs/OracleRowsCopiedEventArgs.xml' path='doc/OracleRowsCopiedEventArgs/ctor_RowsCopied/*' />
		public OracleRowsCopiedEventArgs(long rowsCopied)
		{
			this.rowsCopied = rowsCopied;
		}

		/// <include file='docs/OracleRowsCopiedEventArgs.xml' path='doc/category[@name="Property"]/*' />
		public bool Abort 
		{
			get
			{
				return abort;
			}
			set
			{
				abort = value;
			}
		}

		/// <include file='docs/OracleRowsCopiedEventArgs.xml' path='doc/category[@name="Property"]/*' />
		public long RowsCopied
		{
			get
			{
				return rowsCopied;
			}
		}
	}
}
