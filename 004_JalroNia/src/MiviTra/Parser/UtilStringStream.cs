using System;
using System.Text;

namespace MiviTra.Parser
{
	/// <summary>
	/// Target that generated SQL text can be written to.
	/// </summary>
	internal abstract class UtilStringStream
	{
		/// <summary>
		/// Implementations receive each fragment in traversal order, with the encoding the caller
		/// passed to generateSQL.
		/// </summary>
		internal abstract void write(String str, Encoding encoding);
	}
}
