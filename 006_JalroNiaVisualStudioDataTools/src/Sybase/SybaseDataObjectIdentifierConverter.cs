using Microsoft.VisualStudio.Data;
using System;
using EnvDTE80;
using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.Sybase
{
	/// <summary>
	/// Class references used when parsing and creating Sybase object identifiers
	/// </summary>
	internal class SybaseDataObjectIdentifierConverter : DataObjectIdentifierConverter
	{
		/// <summary>
		/// Create a new instance of the class
		/// </summary>
		/// <param name="connection">The connection we should use</param>
		public SybaseDataObjectIdentifierConverter(DataConnection connection) 
		{
			// The connection supplies the quote style and reserved words read by the methods
			// below.
			m_connection = connection;
		}

		/// <summary>
		/// Split an identifier into its component parts
		/// </summary>
		/// <param name="typeName">The type of identifier to be parsed</param>
		/// <param name="identifier"></param>
		/// <returns></returns>
		protected override string[] SplitIntoParts(string typeName, string identifier) 
		{
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            string[] parts = null;
            // -1 marks a type name this converter cannot split.
            int length = SybaseDataObjectIdentifierResolver.GetIdentifierLength(typeName);
            if (length == -1)
                throw new NotSupportedException();

            // Only an open quote of "[" selects bracket splitting; any other value uses
            // double-quote splitting.
            if (StringComparer.InvariantCulture.Equals(m_connection.SourceInformation["IdentifierOpenQuote"], "["))
            {
                parts = CommonUtility.SplitIntoPartsWithBrackets(length, identifier);
            }
            else
            {
                parts = CommonUtility.SplitIntoParts(length, identifier);
            }

            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = SplitIntoParts(type:{1}, identifier:{2})", CommonTrace.GetList(parts), typeName, identifier);

            return parts;
        }

		/// <summary>
		/// Get a formatted name of an object which needs quotes around it.
		/// </summary>
		/// <param name="typeName">The type of the name we are formatting</param>
		/// <param name="identifierPart">The part that needs to be unescaped</param>
		/// <returns>Unescaped version of the name</returns>
		protected override object UnformatPart(string typeName, string identifierPart) 
		{
			// A null part stays null instead of throwing.
			if (identifierPart == null)
				return null;

            string unformattedPart;
            string trimmed = identifierPart.Trim();

            if (trimmed.StartsWith("[")) 
            {
                if (!trimmed.EndsWith("]"))
                    throw new FormatException();
                // Doubled closers collapse: "[a]]b]" gives a]b. A lone "[" throws FormatException.
                unformattedPart = trimmed.Substring(1, trimmed.Length - 2).Replace("]]", "]");
            }
            else if (trimmed.StartsWith("\"")) 
            {
                if (!trimmed.EndsWith("\""))
                    throw new FormatException();
                // "\"a\"\"b\"" gives a"b.
                unformattedPart = trimmed.Substring(1, trimmed.Length - 2).Replace("\"\"", "\"");
            }
            else
                unformattedPart = trimmed;

            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = UnformatPart(type:{1}, identifierPart:{2})", unformattedPart, typeName, identifierPart);

            return unformattedPart;
		}

        /// <summary>
        /// Put quotes around a string if necessary
        /// </summary>
        /// <param name="typeName">Type name of the string</param>
        /// <param name="identifierPart">Input string</param>
        /// <param name="withQuotes">Whether to add quotes or not</param>
        /// <returns>Possibly escaped version of the input</returns>
		protected override string FormatPart(string typeName, object identifierPart, bool withQuotes) 
		{
            string formattedPart;

            // A null part becomes an empty string, never null.
            if (identifierPart == null)
                formattedPart = string.Empty;
            else if (withQuotes && MustQuote(identifierPart.ToString()))
            {
                if (StringComparer.InvariantCulture.Equals(m_connection.SourceInformation["IdentifierOpenQuote"], "["))
                {
                    // Inverse of UnformatPart: a]b becomes [a]]b].
                    formattedPart = "[" + identifierPart.ToString().Replace("]", "]]") + "]";
                }
                else
                {
                    formattedPart = "\"" + identifierPart.ToString().Replace("\"", "\"\"") + "\"";
                }
            }
            else
                formattedPart = identifierPart.ToString();

            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = FormatPart(type:{1}, identifierPart:{2}, withQuotes:{3})", formattedPart, typeName, identifierPart, withQuotes);

            return formattedPart;
		}
		
		/// <summary>
		/// Determines if the identifer needs to be quoted or not
		/// </summary>
		/// <param name="s">String to examine</param>
		/// <returns>True if we need to quote it, false otherwise</returns>
		private bool MustQuote(string s)
		{
			// An empty name is never quoted.
			if (s.Length == 0)
				return false;

			// Anything not starting with a letter is quoted, e.g. "1abc", "_x" or "#tmp".
			if (!Char.IsLetter(s[0]) || s[0] == '_' || s[0] == '@' || s[0] == '#')
				return true;

			// It must have only letters or numbers, and it can't be a reserved word.
			for (int i = 1; i < s.Length; i++) 
			{			
				// Later characters may be letters, digits, @, $, # or _; "a$1" stays bare, "a b"
				// is quoted.
				if (!Char.IsLetterOrDigit(s[i]) && s[i] != '@'  && s[i] != '$' && s[i] != '#' && s[i] != '_')
					return true;
			}

			// The comma-separated list is read once per converter and cached.
			if (m_reservedWords == null)
                m_reservedWords = m_connection.SourceInformation["ReservedWords"].ToString().Split(',');

			foreach (string reserved in m_reservedWords) 
			{
				// Case-insensitive, so "select" matches a reserved "SELECT".
				if (s.Equals(reserved, StringComparison.InvariantCultureIgnoreCase)) 
					return true;
			}

			return false;
		}

        private DataConnection m_connection;
		private string[] m_reservedWords;
	}
}
