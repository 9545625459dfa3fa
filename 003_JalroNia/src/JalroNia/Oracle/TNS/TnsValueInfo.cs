/*
 * Splits one "KEYWORD=value" text into a keyword and a list of values. A value that does not start
 * with '(' is kept whole; otherwise each top-level parenthesized group becomes one value with its
 * outer parens removed. TnsDescriptionList and TnsFailoverMode wrap each value in a new
 * TnsValueInfo to go one level deeper.
 */
using System;
using System.Collections.Specialized;

namespace JalroNia.Oracle.TNS
{
	internal class TnsValueInfo
	{
		#region Data Members

		internal const string footprint = "$Revision:   1.3  $";

		string m_keyword;
		StringCollection m_values = new StringCollection();

		#endregion

		#region Public Constructors

		internal TnsValueInfo(string section)
		{
			// Text with no '=' makes Substring throw, and an empty value after the '=' makes
			// section[0] throw.
			int pos = section.IndexOf('=');
			m_keyword = section.Substring(0,pos).Trim();
			section = section.Substring(pos+1).Trim();

			if (section[0] != '(')
			{
				m_values.Add(section);
				return;
			}

			int parens = 0;
			int mark = 0;

			// Example: "ADDRESS=(HOST=h)(PORT=(1))" gives the keyword ADDRESS and the values
			// "HOST=h" and "PORT=(1)". Text between groups is dropped, and a group that is never
			// closed adds nothing.
			for (int i=0; i<section.Length; i++)
			{
				switch(section[i])
				{
					case '(' :
						++parens;
						if (parens == 1)
							mark = i+1;
						break;
					case ')' :
						--parens;
						if (parens == 0)
						{
							string value = section.Substring(mark, i-mark).Trim();
							m_values.Add(value);
						}
						break;
				}
			}
		}

		#endregion 
		#region Public Methods

		internal bool Equals(string keyword)
		{
			if (String.Compare(m_keyword, keyword, true) != 0)
				return false;
			return true;
		}

		#endregion 
		#region Public Properties

		internal string Keyword
		{
			set{m_keyword = value;} 
			get{return m_keyword;}
		}

		internal StringCollection Values
		{
			get{return m_values;}
		}

		internal string Value
		{
			get{return m_values[0];}
		}

		#endregion

		#region Internal Methods

		internal bool GetBoolValue()
		{
			// ON, YES and TRUE in any case give true; any other text, such as OFF or 1, gives
			// false. With no values, m_values[0] throws.
			string val = m_values[0];
			if (String.Compare(val, "ON", true) == 0 || String.Compare(val, "YES", true) == 0 || String.Compare(val, "TRUE", true) == 0)
 				return true;
			return false;
		}

		internal bool ValueEquals(string valueKeyword)
		{
			string keyword = m_values[0];
			if (String.Compare(keyword, valueKeyword, true) != 0)
				return false;
			return true;
		}

		internal static string StripParens(string section)
		{
			section = section.Trim();
			// Only the first and last characters are checked, so "(A)(B)" becomes "A)(B".
			if (section.Length > 1 && section[0] == '(' && section[section.Length - 1] == ')')
				section = section.Substring(1, section.Length-2);
			return section;
		}

		#endregion
	}
}
