using System;
using MiviTra.Utility;

namespace JalroNia.DB2
{
    /// <summary>
    /// Represents a warning or error that was generated from DB2.
    /// </summary>
    /// <since>2.00</since>
    [Serializable]
    public sealed class DB2Error
	{
		/// <summary>
		/// Revision marker kept as a constant; nothing in these files reads it.
		/// </summary>
		internal const string footprint = "$Revision:   1.12.2.0  $";

		internal string m_message;
		internal int m_number;
        internal string m_sqlstate;
        internal int m_errorPosition;

        /// <summary>Returns the text of this warning or error</summary>
        /// <returns>The text of this warning or error</returns>
        /// <since>2.00</since>
		public string Message
		{
			get { return m_message; }
		}

        /// <summary>Returns the number of this warning or error</summary>
        /// <returns>The number of this warning or error</returns>
        /// <since>2.00</since>
		public int Number
		{
			get { return m_number; }
		}

        /// <summary>
        /// Gets the index into the SQL command of SQL script that generated this error
        /// </summary>
        public int ErrorPosition
        {
            get { return m_errorPosition; }
        }

        /// <summary>Returns the String representation of the Message property.</summary>
        /// <returns>The String representation of the Message property.</returns>
        /// <since>2.00</since>
		public override string ToString()
		{
			return m_message;
		}

        /// <summary>
        /// Gets the SQLSTATE of this warning or error that has been mapped into SQLSTATES 3.0.
        /// </summary>
        public string SQLState
        {
            get
            {
                string sqlState;
                // The checks run in order, so exact codes take priority over the two-character
                // class checks below; for example "22012" or number -801 maps to "22012" before
                // any class rule is tried.
                if (m_sqlstate.Equals("22001"))
                {
                    sqlState = m_sqlstate;
                }
                else if (m_sqlstate.Equals("28000"))
                {
                    sqlState = m_sqlstate;
                }
                else if (m_sqlstate.Equals("22003"))
                {
                    sqlState = "HY019";
                }
                else if (m_sqlstate.Equals("22008")) //ERR_TIMESTAMP_CONVERSION
                {
                    sqlState = "22007";
                }
                else if (m_sqlstate.Equals("22012") || m_number == -801) //ERR_DIVIDE_BY_ZERO
                {
                    sqlState = "22012";
                }
                else if (m_sqlstate.Substring(0, 2).Equals("01"))
                {
                    sqlState = m_sqlstate;
                }
                else if (m_sqlstate.Substring(0, 2).Equals("23"))
                {
                    sqlState = "23000";
                }
                else if (m_sqlstate.Substring(0, 2).Equals("24"))
                {
                    sqlState = "24000";
                }
                else if (m_sqlstate.Substring(0, 2).Equals("37"))
                {
                    sqlState = "42000";
                }
                else if (m_sqlstate.Substring(0, 2).Equals("40"))
                {
                    sqlState = "40001";
                }
                else if (m_sqlstate.Substring(0, 2).Equals("42"))
                {
                    sqlState = "42000";
                }
                else if (m_sqlstate.Equals("07006"))
                {
                    sqlState = "HY003";
                }
                else if (m_sqlstate.Equals("03401"))
                {
                    sqlState = "HYC00";
                }
                else if (m_sqlstate.Substring(0, 2).Equals("08"))
                {
                    sqlState = m_sqlstate;
                } else {
                    sqlState = m_sqlstate;
                }
                return sqlState;
          }
        }
	}
}
