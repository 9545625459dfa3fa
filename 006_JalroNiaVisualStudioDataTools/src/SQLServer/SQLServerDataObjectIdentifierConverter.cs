/*
 * Converts SQL Server identifiers between their text form and their separate parts. SplitIntoParts
 * asks the resolver how many parts the object type has and splits the text into that many.
 * UnformatPart removes bracket or double-quote delimiters from one part. FormatPart puts a part in
 * brackets when quoting is requested and MustQuote finds it is not a plain name or is a reserved
 * word. The reserved word list is read from the connection once and then kept for the life of the
 * converter.
 */
using System;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.SQLServer
{
    class SQLServerDataObjectIdentifierConverter : DataObjectIdentifierConverter
    {
        private DataConnection m_connection;
        /// <summary>
        /// Stays null until a MustQuote call gets past the character checks, then holds the
        /// connection's comma-split ReservedWords list for every later call.
        /// </summary>
        private string[] m_reservedWords;

        public SQLServerDataObjectIdentifierConverter(DataConnection connection)
        {
            m_connection = connection;
        }

        protected override string[] SplitIntoParts(string typeName, string identifier)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            string[] parts = null;

            // See also:
            //   SQLSERVERDataObjectSupport.xml

            int len = SQLServerDataObjectIdentifierResolver.GetIdentifierLength(typeName);
            // -1 means the type name is not in the resolver's table, so there is no part count to
            // split by.
            if (len == -1) throw new NotSupportedException();

            parts = CommonUtility.SplitIntoPartsWithBrackets(len, identifier);

            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = SplitIntoParts(type:{1}, identifier:{2})", CommonTrace.GetList(parts), typeName, identifier);

            return parts;
        }

        protected override object UnformatPart(string typeName, string identifierPart)
        {
            if (identifierPart == null)
                return null;

            string unformattedIdentifierPart;

            string value = identifierPart.Trim();
            if (value.StartsWith("["))
            {
                // remove brackets
                if (!value.EndsWith("]"))
                    throw new FormatException();

                // Drops the outer brackets and turns each doubled closing bracket back into one,
                // so "[a]]b]" gives "a]b".
                unformattedIdentifierPart = value.Substring(1, value.Length - 2).Replace("]]", "]");
            }
            else if (value.StartsWith("\""))
            {
                // remove double quotes
                if (!value.EndsWith("\""))
                    throw new FormatException();

                unformattedIdentifierPart = value.Substring(1, value.Length - 2).Replace("\"\"", "\"");
            }
            else
            {
                // Undelimited parts are returned trimmed but otherwise unchanged.
                unformattedIdentifierPart = value;
            }

            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = UnformatPart(type:{1}, identifierPart:{2})", unformattedIdentifierPart, typeName, identifierPart);

            return unformattedIdentifierPart;
        }

        protected override string FormatPart(string typeName, object identifierPart, bool withQuotes)
        {
            string formattedIdentifierPart;

            if (identifierPart == null)
            {
                // A null part formats as an empty string, not as null.
                formattedIdentifierPart = string.Empty;
            }
            else if (withQuotes && MustQuote(identifierPart.ToString()))
            {
                // double any right brackets and put brackets around identifier
                formattedIdentifierPart = "[" + identifierPart.ToString().Replace("]", "]]") + "]";
            }
            else
            {
                // Reached when quoting is off or MustQuote returns false, so the part's ToString
                // text is used as is.
                formattedIdentifierPart = identifierPart.ToString();
            }

            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = FormatPart(type:{1}, identifierPart:{2}, withQuotes:{3})", formattedIdentifierPart, typeName, identifierPart, withQuotes);

            return formattedIdentifierPart;
        }

        /// <summary>
        /// Returns true when the text must be bracketed: it does not start with a letter, it holds
        /// a character other than a letter, digit, @, $, # or _, or it matches a reserved word. For
        /// example "Order Details" needs brackets because of the space, while "Orders" does not
        /// unless the connection lists it as reserved. An empty string never needs quoting.
        /// </summary>
        private bool MustQuote(string s)
        {
            if (s.Length == 0)
                return false;

            // should start with a letter
            if (!Char.IsLetter(s[0]) || s[0] == '_' || s[0] == '@' || s[0] == '#')
                return true;

            // rest of the string should be Letter, Digit or $ # @ _
            for (int i = 1; i < s.Length; i++)
            {
                if (!Char.IsLetterOrDigit(s[i]) && s[i] != '@' && s[i] != '$' && s[i] != '#' && s[i] != '_')
                    return true;
            }

            // now check the list of Reserved Words for this connection
            if (m_reservedWords == null)
                m_reservedWords = this.m_connection.SourceInformation["ReservedWords"].ToString().Split(',');
            foreach (string reservedWord in m_reservedWords)
            {
                // The comparison ignores case under the invariant culture, so "SELECT" and
                // "select" match the same entry.
                if (s.Equals(reservedWord, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }

            return false;
        }
    }
}
