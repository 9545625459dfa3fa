using System;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;


namespace JalroNia.VisualStudio.DataTools.DB2
{
    /// <summary>
    /// This class implements a converter for turning data objects identifiers into 
    /// strings, and visa versa.
    /// </summary>
    internal class DB2DataObjectIdentifierConverter : DataObjectIdentifierConverter
    {
        DataConnection m_connection;
        string[] m_reservedWords;

        public DB2DataObjectIdentifierConverter(DataConnection connection)
        {
            m_connection = connection;            
        } 

        protected override string[] SplitIntoParts(string typeName, string identifier)
        {         
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            string[] return_value = null;

            // get qualified name length
            int length = DB2DataObjectIdentifierResolver.GetIdentifierLength(typeName);
            // Only the type names listed in the resolver have a known part count; any other name
            // is rejected.
            if (length == -1)
                throw new NotSupportedException();
            return_value = CommonUtility.SplitIntoParts(length,identifier);
            
            if (CommonTrace.Level > 0)
            {
                CommonTrace.TraceInformation("{0} = SplitIntoParts(type:{1}, identifier:{2})", CommonTrace.GetList(return_value), typeName,identifier);
            }

            return return_value;
        }

        protected override object UnformatPart(string typeName, string identifierPart)
        {
            if (identifierPart == null)
                return null;

            string return_value;
            string part = identifierPart.Trim();
            // Only a part that starts with a double quote is treated as delimited; an unquoted
            // part is returned trimmed but with its case unchanged.
            if (part.StartsWith("\""))
            {
                if (!part.EndsWith("\""))
                    throw new FormatException();
                // Strips the surrounding double quotes and turns each doubled quote back into one,
                // the inverse of FormatPart. A lone quote character passes both checks and then
                // throws on the negative Substring length.
                return_value = part.Substring(1, part.Length - 2).
                                  Replace("\"\"", "\"");
            }
            else
            {
                return_value = part;
            }

            if (CommonTrace.Level > 0)
            {
                CommonTrace.TraceInformation("{0} = UnformatPart(type:{1}, identifierPart:{2})", return_value, typeName, identifierPart);
            }

            return return_value;
        }

        protected override string FormatPart(string typeName, object identifierPart, bool withQuotes)
        {
            String return_value;
            // A null part becomes an empty string rather than null.
            if (identifierPart == null)
                return_value = String.Empty;
            else
                if (withQuotes && MustQuote(identifierPart.ToString()))
                    return_value = "\"" + identifierPart.ToString().Replace("\"", "\"\"") + "\"";
                else
                    return_value = identifierPart.ToString();

            if (CommonTrace.Level > 0)
            {
                CommonTrace.TraceInformation("{0} = FormatPart(type:{1}, identifierPart:{2}, withQuotes:{3})", return_value, typeName, identifierPart,withQuotes);
            }

            return return_value;
        }

        private bool MustQuote(String s)
        {
            // rules for quoting from DB2 UDB platforms
            // 1 ordinary identifiers must be quoted if they are reserved words
            //     key words, or would be treated as case-sensitive, 
            //    since lower or mixed case characters would be folded to upper case
            // 2 delimited identifiers have no key word restrictions
            // valid characters in ordinary (un-delimited) identifiers are:
            //  letters any from a-z or A-Z
            //  numbers 0 through 9
            //  any of the following _ @ # $
            // ordinary identifiers must begin with a letter, or an _ @ #

            if (s.Length == 0)
                return false ; // not pretty, but necessary

            // A part is quoted unless its first character is a letter that is not lower case; a
            // leading lower-case letter, digit, space or symbol forces quotes.
            if (!Char.IsLetter(s[0]) || Char.IsLower(s[0]) ||
              (s[0] == '_') ||
              (s[0] == '@') ||
              (s[0] == '#'))
                return true;

            // Later characters may be letters that are not lower case, digits or one of @ $ # _;
            // anything else forces quotes.
            for (int i = 1; i < s.Length; i++)
            {
                if (Char.IsLower(s[i]) || !Char.IsLetterOrDigit(s[i]) &&
                   (s[i] != '@') && (s[i] != '$') && (s[i] != '#') && (s[i] != '_'))
                    return true;
            }

            // get the reserved words
            if (m_reservedWords == null)
                m_reservedWords = m_connection.SourceInformation["ReservedWords"].ToString().Split(',');

            // check for reserved words
            foreach (String w in m_reservedWords)
            {
                // Matching ignores case, so "select" and "SELECT" are both treated as reserved.
                if (s.Equals(w, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }

    }
}
