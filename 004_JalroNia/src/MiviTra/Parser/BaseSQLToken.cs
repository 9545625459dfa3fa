using System;

namespace MiviTra.Parser
{
	/// <summary>Contains info about tokens in SQL queries.
	/// 
	/// </summary>
	/// <version>2.21
	/// </version>
	internal class BaseSQLToken
	{
        internal const String footprint = "$Revision:   1.7  $";
	    /// <summary>token type
	    /// </summary>
		internal int Type
		{
			set
			{
				m_type = value;
			}
			
			get
			{
				return m_type;
			}
		}
		/// <summary>token value
		/// </summary>
		internal String Value
		{
			set
			{
				m_value = value;
			}
			
			get
			{
				return m_value;
			}
		}
		private String m_value;
		private int m_type;
		
		
		/// <summary> Case insensitive String comparison.
		/// 
		/// </summary>
		/// <param name="str">The string to compare to m_value.
		/// </param>
		/// <returns> true if str matches m_valuge, false if not.
		/// </returns>
        internal bool equalsIgnoreCase(System.String str)
		{
			// A null on both sides compares equal, so a null value matches a null argument.
			if (String.Compare(str, m_value, true) == 0)
			{
				return true;
			}
			return false;
		}
	}
}
