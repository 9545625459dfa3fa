/*
 * Carries the copied-row count to SybaseRowsCopied handlers and lets a handler ask to stop the
 * copy by setting Abort, which starts false and is read back after the handlers return.
 */
using System;

namespace Sybase.Client
{
	/// <include file='docs/SybaseRowsCopiedEventArgs.xml' path='doc/category[@name="Method"]/*' />
	public class SybaseRowsCopiedEventArgs : EventArgs 
	{
		private bool	abort;
		private long	rowsCopied;

		/// <include file='docs/SybaseRowsCopiedEventArgs.xml' path='doc/SybaseRowsCopiedEventArgs/ctor_RowsCopied/*' />
		public SybaseRowsCopiedEventArgs(long rowsCopied)
		{
			this.rowsCopied = rowsCopied;
		}

		/// <include file='docs/SybaseRowsCopiedEventArgs.xml' path='doc/category[@name="Property"]/*' />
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

		/// <include file='docs/SybaseRowsCopiedEventArgs.xml' path='doc/category[@name="Property"]/*' />
		public long RowsCopied
		{
			get
			{
				return rowsCopied;
			}
		}
	}
}
