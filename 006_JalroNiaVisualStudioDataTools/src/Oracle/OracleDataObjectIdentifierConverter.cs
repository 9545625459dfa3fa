using System;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Runtime.InteropServices;

namespace JalroNia.VisualStudio.DataTools.Oracle
{
	// Class that implements translations between String, String[] and object[] for Oracle object names.
	// For example: Converts the table name underlying a VS database diagram back and forth between
	// String, String[], and object[] formats.
    internal class OracleDataObjectIdentifierConverter : DataObjectIdentifierConverter
    {
        private DataConnection m_connection;
        private string[] m_reservedWords;

        // @doc INTERNAL
        // @mfunc constructor
        // @ rvalue | OracleDataObjectIdentifierConverter | OracleDataObjectIdentifierConverter | |
        public OracleDataObjectIdentifierConverter(DataConnection connection)
        {
            m_connection = connection;
        }

        // @doc EXTERNAL
        // @mfunc string[] | OracleDataObjectIdentifierConverter | SplitIntoParts | Split the identifier at | 
        // Breaks the specified identifier into its component parts, raising an exception if the parts are 
        // not valid and ignoring quote delimiters if quoted identifiers are not supported. The parameters 
        // are: The <c>typeName</c> parameter indicates the type of object to split the identifier parts for.
        // The <c>identifier</c> parameter specifies the identifier to split into its parts. The 
        // @rvalue is the split identifier.
        protected override string[] SplitIntoParts(string typeName, string identifier)
        {
            // The split is computed once and traced only when tracing is on, so the trace never
            // changes the returned parts.
            string[] identifierParts = SplitIntoPartsInternal(typeName, identifier);
            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = SplitIntoParts(type:{1}, identifier:{2})",
                    CommonTrace.GetList(identifierParts), typeName, identifier);
            return identifierParts;
        }

        internal string[] SplitIntoPartsInternal(string typeName, string identifier)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            // The depth table also decides the part count, so a type missing from it is
            // unsupported here as well, and "" gives zero parts.
            int identifierLength = OracleDataObjectIdentifierResolver.GetIdentifierLength(typeName);
            if (identifierLength == -1)
                throw new NotSupportedException();
            
            string[] result;

            // Package members are split by asking the database which object the name refers to,
            // because their dotted names can include a package that a plain count of parts would
            // misplace.
            if(typeName == "PackageProcedure" || typeName == "PackageFunction")
                result = SplitProcedureIntoParts(identifier);
            else
                result = CommonUtility.SplitIntoParts(identifierLength, identifier);
			return result;
        }

        /// <summary>
        /// Always returns two slots: schema, then the name. A slot stays null when the server
        /// returns no schema.
        /// </summary>
        private string[] SplitProcedureIntoParts(string identifier)
        {
            string[] parts = new string[2];

            // The provider connection is locked for the whole round trip, and the finally block
            // always unlocks it, even when the call throws.
            DbConnection cnn = m_connection.GetLockedProviderObject(-1) as DbConnection;
            ConnectionState cnnInitialState = cnn.State;
            try
            {
                // Opens only a closed connection, so a caller's open connection is reused as it is
                // and never closed here.
                if (cnnInitialState != ConnectionState.Open)
                    cnn.Open();
                
                DbCommand cmd = cnn.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "dbms_utility.name_resolve";
				DbParameter param = cmd.CreateParameter();
				param.ParameterName = "name";
                param.DbType = DbType.String;
                param.Value = identifier;
				cmd.Parameters.Add(param);
				param = cmd.CreateParameter();
				param.ParameterName = "context";
                param.DbType = DbType.Int32;
                // Context 1 asks the resolver to read the name as a PL/SQL reference, as the
                // inline note says.
                param.Value = 1; // PL/SQL
				cmd.Parameters.Add(param);
                param = cmd.CreateParameter();
                param.ParameterName = "schema";
				param.DbType = DbType.String;
				param.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(param);
                param = cmd.CreateParameter();
                param.ParameterName = "part1";
				param.DbType = DbType.String;
				param.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(param);
                param = cmd.CreateParameter();
                param.ParameterName = "part2";
				param.DbType = DbType.String;
				param.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(param);
                param = cmd.CreateParameter();
                param.ParameterName = "dblink";
				param.DbType = DbType.String;
				param.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(param);
                param = cmd.CreateParameter();
                param.ParameterName = "part1_type";
				param.DbType = DbType.Int32;
				param.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(param);
                param = cmd.CreateParameter();
                param.ParameterName = "object_number";
				param.DbType = DbType.Int32;
				param.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(param);
                cmd.ExecuteNonQuery();
				if(cmd.Parameters["schema"].Value != DBNull.Value)
					parts[0] = (string)(cmd.Parameters["schema"].Value);
				// When part1_type is 9, part1 and part2 are joined with a dot. For example, part1
				// "PKG" and part2 "PROC" give "PKG.PROC".
				int type = (int)(cmd.Parameters["part1_type"].Value);
				// synonym type
				if(type == 9)
					parts[1] = (string)(cmd.Parameters["part1"].Value) + 
						"." + (string)(cmd.Parameters["part2"].Value);
				else
					parts[1] = (string)(cmd.Parameters["part2"].Value);
			}
            finally
            {
                // Closes only if this method changed the state, which returns the connection as it
                // was found.
                if (cnnInitialState != cnn.State)
                    cnn.Close();
                m_connection.UnlockProviderObject();
            }
            return parts;
        }

        // @doc EXTERNAL
        // @mfunc string | OracleDataObjectIdentifierConverter | FormatPart | Format the identifier part for | 
        // Takes an identifier part and verifies that it is valid, returning it in a formatted string with any 
        // necessary quotation marks included. The parameters are: The <c>typeName</c> parameter indicates the 
        // type of object to format the identifier part for. The <c>identifierPart</c> parameter specifies the 
        // identifier part to format. The <c>withQuotes</c> parameter specifies whether to use quote delimiters 
        // for this identifier part. The @rvalue is the formatted identifier part.
        protected override string FormatPart(string typeName, object identifierPart, bool withQuotes)
        {
            // Takes an identifier part and verifies that it is valid, returning it in a formatted string
            // with any necessary quotation marks included.
            // "My Schema"."My Table"
            // Arguments:
            // - identifierPart:
            //   - Table: "My Table"
            //   - Schema: "My Schema"
            // - withQuotes: whether to use quote delimiters for this identifier part 
            string identifier = identifierPart == null ? null : identifierPart.ToString();
            
            // Null and empty parts both format to the empty string and are never quoted.
            if (identifier == null || identifier.Length == 0)
                identifier = string.Empty;
            else if (withQuotes)
            {
                if (typeName == "PackageProcedure" || typeName == "PackageFunction")
                {
                    // A package member's stored name may hold a dot, so it is split as a two-part
                    // "Table" name and each half is quoted on its own. This split goes to the
                    // database.
                    string[] parts = SplitIntoPartsInternal("Table", identifier); // "PROC_SCHEMA.PROCEDUR_PACKAGE.PROCEDURE_NAME"
                    // Falls back to quoting the whole text when the split does not give two
                    // non-empty parts.
                    if (parts.Length == 2 && !CommonUtility.IsEmpty(parts[0]) && !CommonUtility.IsEmpty(parts[1]))
                        identifier = QuoteIfNeeded(parts[0]) + "." + QuoteIfNeeded(parts[1]);
                    else
                        identifier = QuoteIfNeeded(identifier);
                }
                else
                    identifier = QuoteIfNeeded(identifier);
            }
            
            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = FormatPart(type:{1}, identifierPart:{2}, withQuotes:{3})",
                    identifier, typeName, identifierPart, withQuotes);
            return identifier;
        }

        // Performs necessary quoting of an identifier part.
        private string QuoteIfNeeded(string identifierPart)
        {
            // Embedded double quotes are doubled inside the delimiters. For example, a"b becomes
            // "a""b".
            if( MustQuote(identifierPart) )
				identifierPart = "\"" + identifierPart.Replace("\"", "\"\"") + "\"";
			return identifierPart;
        }

        // @doc EXTERNAL
        // @mfunc object | OracleDataObjectIdentifierConverter | UnformatPart | Unformat the identifier part for | 
        // Takes a formatted identifier part and returns its unformatted value, ensuring that valid quotation mark 
        // usage is present. The parameters are: The <c>typeName</c> parameter indicates the type of object to 
        // unformat the identifier part for. The <c>identifierPart</c> parameter specifies the identifier part 
        // to unformat. The @rvalue is the unformatted identifier part.
        protected override object UnformatPart(string typeName, string identifierPart)
        {
            // Takes a formatted identifier part and returns its unformatted value, ensuring that
            // valid quotation mark usage is present.
            // "My Schema"."My Table" 
            // Arguments:
            // - identifierPart:
            //   - Table: "My Table"
            //   - Schema: "My Schema"
            // Returns:
            // - unformatted value (See sample above)
            // - Throws Exception if formatting is invalid
            if(identifierPart == null)
                return null;
            // Trimmed first, so surrounding spaces never stop a quoted part from being recognised.
            identifierPart = identifierPart.Trim();
            string identifier;

            // if the identifierPart begins with our quote char, verify it also ends with our quote char. This catches 
			// cases like '"MyIdentifier' which is not a valid form that can be passed.
			if (identifierPart.StartsWith("\""))
			{
				// If so, make sure it also ends with our quote char, otherwise the input was malformatted.
				if( !identifierPart.EndsWith("\"") )
				{
					// A part that opens with a quote but does not close with one is rejected
					// instead of being guessed at.
					throw new FormatException();
				}

				// Need to strip quotes away and replace any embedded quotes with single quote.
				identifier = identifierPart.Substring(1, identifierPart.Length - 2).Replace("\"\"", "\"");
			}
            else
                identifier = identifierPart.ToUpper(CultureInfo.InvariantCulture);

            if (CommonTrace.Level > 0)
                CommonTrace.TraceInformation("{0} = UnformatPart(type:{1}, identifierPart:{2})",
                    identifier, typeName, identifierPart);
            return identifier;
		}

		// Retrieve the reserved words for the database the connection points at from the provider.
		private string[] ReservedWords
		{
			get
			{
				if (m_reservedWords == null)
				{
                    // The comma list is fetched from the provider once per converter and then
                    // cached.
                    m_reservedWords = m_connection.SourceInformation["ReservedWords"].ToString().Split(new char[] { ',' });
				}
				return m_reservedWords;
			}
		}

        private static bool IsOracleNameChar(char x)
		{
            // Letters, digits, '_', '$' and '#' may follow the first character of an unquoted
            // name.
            return Char.IsLetterOrDigit(x) || x == '_' || x == '$' || x == '#';
		}

		private static bool IsOracleNameLeadingChar(char x)
		{
            return Char.IsLetter(x);
        }

        /// <summary>
        /// True when the name cannot stand unquoted: it has a bad first or later character, a
        /// lower-case letter, or it matches a reserved word. An empty or null name returns false,
        /// so it is never quoted.
        /// </summary>
        internal bool MustQuote(string strName)
        {
            int cch = strName != null ? strName.Length : 0;
            int i = 0;
            bool bExtended = true;

            // The loop stops at the first character that forces quoting.
            for(; i < cch && bExtended != false; i++)
            {
                if(i == 0)
                    bExtended = OracleDataObjectIdentifierConverter.IsOracleNameLeadingChar(strName[i]);
				else
                    bExtended = OracleDataObjectIdentifierConverter.IsOracleNameChar(strName[i]);
				// if it's an extended name char, but there is a lower case letter, it should be quoted. We
				// consider lower case letters to be extended name chars.
				if( bExtended )
					if( Char.IsLower(strName[i]) )
						bExtended = false;
            }
            if(bExtended)
            {
                // The reserved-word lookup runs only for names that pass the character checks. It
                // ignores case.
                if(FindInOracleReservedWords(strName))
                    bExtended = false;
            }
            return !bExtended;
        }

        internal bool FindInOracleReservedWords(string strName)
        {
            string[] sa = ReservedWords;
            int ci = sa != null ? sa.Length : 0;
            for(int i = 0; i < ci; i++)
                if(String.Compare(sa[i], strName, true, CultureInfo.InvariantCulture) == 0)
                    return true;
            return false;
        }
	} // class OracleDataObjectIdentifierConverter
}
