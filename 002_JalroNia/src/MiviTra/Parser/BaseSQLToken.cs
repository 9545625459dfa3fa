/*
 * Holds one token's text and its integer type code, and compares that text without regard to case.
 */
namespace MiviTra.Parser
{
    using System;

    internal class BaseSQLToken
    {
        internal const string footprint = "$Revision:   1.7  $";
        private string m_value;
        private int m_type;

        /// <summary>
        /// String.Compare with ignoreCase true uses the current culture's rules, so "Select"
        /// matches "SELECT"; a null argument matches only a null value.
        /// </summary>
        internal bool equalsIgnoreCase(string str)
        {
            return String.Compare(str, this.m_value, true) == 0;
        }

        internal int Type
        {
            get
            {
                return this.m_type;
            }
            set
            {
                this.m_type = value;
            }
        }

        internal string Value
        {
            get
            {
                return this.m_value;
            }
            set
            {
                this.m_value = value;
            }
        }
    }
}
