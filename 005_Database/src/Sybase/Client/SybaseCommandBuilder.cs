/*
 * Builds insert, update and delete commands for a SybaseDataAdapter on top of the framework
 * command builder. Identifier quoting is off by default and, when enabled, limited to the [ ] or
 * double-quote pairs. Parameters are named P plus their ordinal, with placeholders that are either
 * ? or @P<n> depending on the select connection's parameter mode. DeriveParameters fills a
 * stored-procedure command in two queries: sp_sproc_columns for names and types, then the
 * procedure text from syscomments, which is scanned to find OUTPUT parameters.
 */
using System;
using System.Globalization;
using System.Data;
using System.Data.Common;
using Database.Common;

namespace Sybase.Client
{
    public sealed class SybaseCommandBuilder : DbCommandBuilder
    {
        internal const string RevisionTag = "$Revision:   1.37.3.0  $";

        /// <summary>
        /// Backs the obsolete AllowUpdateWithoutKey property.
        /// </summary>
        private bool m_allowUpdateWithoutKey;
    
        public SybaseCommandBuilder()
        {
            // Framework components carry a finalizer; suppressing it lets the builder be collected
            // without finalization.
            GC.SuppressFinalize( this );
    
            // Both sides empty means QuoteIdentifier and UnquoteIdentifier return names unchanged.
            QuotePrefix = "";     // sybase ase does not need quotes
            QuoteSuffix = "";     // sybase ase does not need quotes
        }
    
        public SybaseCommandBuilder(SybaseDataAdapter adapter): this()
        {
            // Assigning through the base setter also wires this builder into the adapter's
            // RowUpdating event via SetRowUpdatingHandler.
            DataAdapter = adapter;
        }
    
        public override string QuotePrefix
        {
            get
            {
                return base.QuotePrefix;
            }
            set
            {
                // Null is stored as empty. Only "[", a double quote or empty is accepted; anything
                // else throws.
                if(value == null)
                    base.QuotePrefix = string.Empty;
                else
                {
                    if(value != "[" && value != "\"" && string.Empty != value)
                        throw ExceptionFactory.CreateArgument();
                    base.QuotePrefix = value;
                }
            }
        }
    
        public override string QuoteSuffix
        {
            get
            {
                return base.QuoteSuffix;
            }
            set
            {
                // Mirrors QuotePrefix with "]" as the bracket form.
                if(value == null)
                    base.QuoteSuffix = string.Empty;
                else
                {
                    if(value != "]" && value != "\"" && string.Empty != value)
                        throw ExceptionFactory.CreateArgument();
                    base.QuoteSuffix = value;
                }
            }
        }
    
        public override string QuoteIdentifier(string unquotedIdentifier)
        {
            if(unquotedIdentifier == null)
                throw ExceptionFactory.CreateArgumentNull();
    
            // With quoting off the name is returned as is, even if it contains brackets or quotes.
            if( QuotePrefix.Length == 0 && QuoteSuffix.Length == 0 )
                return unquotedIdentifier;
    
            // A bracket or double-quote prefix must be paired with its own closing character.
            if( (QuotePrefix == "\"" && QuoteSuffix != "\"") || (QuotePrefix == "[" && QuoteSuffix != "]") )
                throw ExceptionFactory.CreateArgument();
    
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(QuotePrefix);
            // Embedded closing characters are doubled: with [ ] quoting, a]b becomes [a]]b].
            sb.Append(unquotedIdentifier.Replace(QuoteSuffix, QuoteSuffix + QuoteSuffix));
            sb.Append(QuoteSuffix);
            return sb.ToString();
        }
    
        public override string UnquoteIdentifier(string quotedIdentifier)
        {
            if(quotedIdentifier == null)
                throw ExceptionFactory.CreateArgumentNull();
    
            if( QuotePrefix.Length == 0 && QuoteSuffix.Length == 0 )
                return quotedIdentifier;
    
            if( (QuotePrefix == "\"" && QuoteSuffix != "\"") || (QuotePrefix == "[" && QuoteSuffix != "]") )
                throw ExceptionFactory.CreateArgument();
    
            // At least one character must sit between the quotes, so even [] is rejected.
            if( quotedIdentifier.Length <= 2 )
                throw ExceptionFactory.CreateArgument();
    
            Char firstChar = quotedIdentifier[0];
            Char lastChar = quotedIdentifier[quotedIdentifier.Length - 1];
            // The first and last characters must be the configured prefix and suffix.
            if( firstChar != QuotePrefix[0] || lastChar != QuoteSuffix[0] )
                throw ExceptionFactory.CreateArgument();
    
            // Strips the outer pair and collapses doubled suffixes: [a]]b] gives a]b.
            return quotedIdentifier.Substring(1, quotedIdentifier.Length - 2).Replace(QuoteSuffix + QuoteSuffix, QuoteSuffix);
        }
    
        public override CatalogLocation CatalogLocation
        {
            get
            {
                // Catalog names always come first; the setter only accepts that same value.
                return CatalogLocation.Start;
            }
            set
            {
                if(value != CatalogLocation.Start)
                    throw ExceptionFactory.CreateArgument();
            }
        }
    
        public override string CatalogSeparator
        {
            get
            {
                // Separators are fixed at a dot; setting any other string throws.
                return ".";
            }
            set
            {
                if("." != value)
                    throw ExceptionFactory.CreateArgument();
            }
        }
    
        public override string SchemaSeparator
        {
            get
            {
                return ".";
            }
            set
            {
                if("." != value)
                    throw ExceptionFactory.CreateArgument();
            }
        }
    
        public SybaseDataAdapter DataAdapter
        {
            get
            {
                // Casts the base adapter, so a non-Sybase adapter assigned through the base type
                // throws here.
                return (SybaseDataAdapter)(base.DataAdapter);
            }
            set
            {
                base.DataAdapter = value;
            }
        }
    
        [System.Obsolete("Key column is required")]
        public bool AllowUpdateWithoutKey
        {
            get
            {
                return m_allowUpdateWithoutKey;
            }
            set
            {
                m_allowUpdateWithoutKey = value;
            }
        }
    
        public new SybaseCommand     GetDeleteCommand()
        {
            // These overloads only narrow the base results to SybaseCommand.
            return (SybaseCommand)(base.GetDeleteCommand());
        }
    
        public new SybaseCommand     GetDeleteCommand(Boolean useColumnsForParameterNames)
        {
            return (SybaseCommand)(base.GetDeleteCommand(useColumnsForParameterNames));
        }
    
        public new SybaseCommand     GetInsertCommand()
        {
            return (SybaseCommand)(base.GetInsertCommand());
        }
    
        public new SybaseCommand     GetInsertCommand(Boolean useColumnsForParameterNames)
        {
            return (SybaseCommand)(base.GetInsertCommand(useColumnsForParameterNames));
        }
    
        public new SybaseCommand     GetUpdateCommand()
        {
            return (SybaseCommand)(base.GetUpdateCommand());
        }
    
        public new SybaseCommand     GetUpdateCommand(Boolean useColumnsForParameterNames)
        {
            return (SybaseCommand)(base.GetUpdateCommand(useColumnsForParameterNames));
        }
    
        // from DbCommandBuilder
        
        /// <summary>
        /// The parameter takes the provider type of its column, as the reader's schema table
        /// gives it.
        /// </summary>
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
            // Only an integer provider type is applied; DBNull or any other value leaves the
            // parameter's type untouched. The statement type and where-clause flag are not used.
            object providerType = row[SchemaTableColumn.ProviderType];
            if (providerType is int)
            {
                ((SybaseParameter)parameter).SybaseDbType = (SybaseDbType)(int)providerType;
            }
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            // Ordinal 3 gives P3; F0 on an integer adds no decimals.
            return ("P" + parameterOrdinal.ToString("F0", CultureInfo.CurrentCulture));
        }
    
        protected override string GetParameterName(String parameterName)
        {
            // Names pass through unchanged.
            return (parameterName);
        }
    
        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
           string rval;
            // Reads the mode from the adapter's select command connection, so that adapter,
            // command and connection must all be set. Mode0 gives ?, any other mode @P followed by
            // the ordinal, e.g. @P3.
            if (this.DataAdapter.SelectCommand.Connection.ParameterMode == CommonSslMode.Mode0)
            {
                rval = "?";
            }
            else
            {
                rval = "@" + GetParameterName(parameterOrdinal);
            }
            return rval;
        }
    
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            // The base DataAdapter setter calls this for the old adapter while it is still
            // assigned and for the new one before it is assigned, so the equality test picks
            // unsubscribe for the old and subscribe for the new.
            if( adapter == base.DataAdapter )
            {
                ((SybaseDataAdapter)adapter).RowUpdating -= new SybaseRowUpdatingEventHandler(this.SybaseRowUpdatingHandler);
            }
            else
            {
                ((SybaseDataAdapter)adapter).RowUpdating += new SybaseRowUpdatingEventHandler(this.SybaseRowUpdatingHandler);
            }
        }
    
        private void     SybaseRowUpdatingHandler(Object sender, SybaseRowUpdatingEventArgs e)
        {
            // Forwards to the base handler, which supplies the generated commands for the row
            // being updated.
            this.RowUpdatingHandler(e);
        }
    
        /// <summary>
        /// Fills the command's parameters from the server's description of the stored procedure
        /// (sp_sproc_columns). The catalog reports every parameter as input, so the direction of
        /// each is read from the procedure's text: a parameter declared OUTPUT is InputOutput.
        /// </summary>
        public static void DeriveParameters(SybaseCommand command)
        {
            // A null command, a command type other than StoredProcedure, and a connection that is
            // missing or not Open are each rejected before any query runs.
            if (command == null)
                throw ExceptionFactory.CreateArgumentNull();
            if (command.CommandType != CommandType.StoredProcedure)
                throw ExceptionFactory.CreateInvalidCommandType(command.CommandType);
            if (command.Connection == null || command.Connection.State != ConnectionState.Open)
                throw ExceptionFactory.CreateConnectionRequiredForDeriveParams();
            string procedure = command.CommandText;
            // The helper runs on the same connection and transaction as the target command, so it
            // sees the same procedures.
            SybaseCommand helper = new SybaseCommand("exec sp_sproc_columns @procedure_name = @name", command.Connection, command.Transaction);
            // The catalog query is kept out of the statement cache.
            helper.StatementCacheBehavior = SybaseStatementCacheBehavior.DoNotCache;
            // A trailing group number is removed for the catalog lookup: proc;2 is looked up as
            // proc.
            int semicolon = procedure.IndexOf(';');
            helper.Parameters.Add("@name", semicolon < 0 ? procedure : procedure.Substring(0, semicolon));
            System.Collections.Generic.List<SybaseParameter> derived = new System.Collections.Generic.List<SybaseParameter>();
            using (SybaseDataReader reader = helper.ExecuteReader())
            {
                while (reader.Read())
                {
                    SybaseParameter parameter = new SybaseParameter();
                    string name = Convert.ToString(reader["column_name"], CultureInfo.InvariantCulture);
                    // Names are forced to start with @, so later text searches use the same form
                    // as the procedure source.
                    parameter.ParameterName = name.StartsWith("@") ? name : "@" + name;
                    // Catalog type 5 marks the return value; every other row is Input for now and
                    // is refined after the text scan.
                    parameter.Direction = Convert.ToInt32(reader["column_type"], CultureInfo.InvariantCulture) == 5 ? ParameterDirection.ReturnValue : ParameterDirection.Input;
                    SybaseDbType type;
                    // Spaces are removed and the match is case-insensitive; a type name without a
                    // matching enum member leaves the parameter's default type.
                    string typeName = Convert.ToString(reader["type_name"], CultureInfo.InvariantCulture).Replace(" ", "");
                    if (Enum.TryParse(typeName, true, out type))
                        parameter.SybaseDbType = type;
                    // Size, precision and scale are set only when the catalog row has a value.
                    if (!(reader["length"] is DBNull))
                        parameter.Size = Convert.ToInt32(reader["length"], CultureInfo.InvariantCulture);
                    if (!(reader["precision"] is DBNull))
                        parameter.Precision = Convert.ToByte(reader["precision"], CultureInfo.InvariantCulture);
                    if (!(reader["scale"] is DBNull))
                        parameter.Scale = Convert.ToByte(reader["scale"], CultureInfo.InvariantCulture);
                    derived.Add(parameter);
                }
            }
            // The @name parameter must go before the helper is reused for a query with no
            // parameters.
            helper.Parameters.Clear();
            // The full name, including any ;n suffix, is passed so the right numbered procedure's
            // text is read.
            string definition = GetStoredProcedureDefinition(helper, null, procedure);
            // The target's existing parameters are replaced only after both queries have
            // succeeded.
            command.Parameters.Clear();
            foreach (SybaseParameter parameter in derived)
            {
                if (parameter.Direction != ParameterDirection.ReturnValue)
                    parameter.Direction = DeriveParameterDirection(definition, parameter.ParameterName, ParameterDirection.Input);
                command.Parameters.Add(parameter);
            }
        }

        // SybaseCommandBuilder methods:
        private static String GetStoredProcedureDefinition(SybaseCommand command, String owner, String storedProcedureName)
        {
            // Splits an optional ;n suffix: proc and proc; use group 1, proc;2 uses 2, and a
            // non-numeric suffix such as proc;x falls back to 1.
            System.Text.StringBuilder strb = new System.Text.StringBuilder();
    
            // name may contain number at end of name
            String SP = storedProcedureName;
            String number;
            int i = storedProcedureName.IndexOf(";");
            if(i == -1 || i == storedProcedureName.Length - 1)
            {
                if(i == storedProcedureName.Length - 1)
                    SP = storedProcedureName.Substring(0, i);
                number = "1";
            }
            else
            {
                number = storedProcedureName.Substring(i + 1);
                SP = storedProcedureName.Substring(0, i);
            }
    
            int procNumber;
            if(!Int32.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out procNumber))
                procNumber = 1;
    
            // Single quotes in the name are doubled before it is placed in the literal. Only
            // objects owned by the current user are matched.
            String sSet = String.Format("select a.text from syscomments a, sysobjects b where b.id = a.id and b.uid=user_id() and b.name='{0}' and a.number={1}", SP.Replace("'", "''"), procNumber.ToString(CultureInfo.InvariantCulture));
    
            command.CommandText = sSet;
            command.CommandType = CommandType.Text;
    
            // to be safe use reader instead of ExecuteScalar. In case
            // it returned second row.
            SybaseDataReader reader = command.ExecuteReader();
            while(reader.Read())
            {
                strb.Append(reader.GetString(0));
            }
            reader.Close();
            return strb.ToString();
        }
    
        private static ParameterDirection DeriveParameterDirection(String procedureDefinition, String paramName, ParameterDirection direction)
        {
            if(procedureDefinition != null)
            {
                // find paramName first:
                int paramIndex = procedureDefinition.IndexOf(paramName);
                if( paramIndex != -1)
                {
                    paramIndex += paramName.Length;
                    int parenCount = 0;
                    while(paramIndex  < procedureDefinition.Length)
                    {
                        char ch = procedureDefinition[paramIndex];
                        if( ch == '/' && procedureDefinition[paramIndex + 1] == '*' )
                        {
                            paramIndex = procedureDefinition.IndexOf("*/", paramIndex + 2);
                            paramIndex += 2;
                            continue;
                        }
                        else if( ch == '(' )
                        {
                            parenCount++;
                        }
                        else if( ch == 'o' || ch == 'O' )
                        {
                            if( String.Compare(procedureDefinition.Substring(paramIndex, 6) , "OUTPUT" ,true) == 0 )
                            {
                                return ParameterDirection.InputOutput;
                            }
                            if( String.Compare(procedureDefinition.Substring(paramIndex, 3) , "OUT" ,true) == 0 )
                            {
                                return ParameterDirection.InputOutput;
                            }
                        }
                        else if( ch == ',' && parenCount == 0)
                        {
                            // A comma outside parentheses ends this parameter's declaration.
                            break;
                        }
                        else if( ch == ')' )
                        {
                            parenCount--;
                            if( parenCount < 0)
                            {
                                // An unmatched closing parenthesis ends a bracketed parameter
                                // list.
                                break;
                            }
                        }
                        // An "as " ends the parameter list and starts the body, so nothing after
                        // it is examined.
                        if( (ch == 'a' || ch == 'A') && ( (procedureDefinition[paramIndex + 1] == 's' || procedureDefinition[paramIndex + 1] == 'S' ) && procedureDefinition[paramIndex + 2] == ' ' ) )
                        {
                            break;
                        }
                        paramIndex ++;
                    }
                    // The name was found but no output keyword was seen before the declaration
                    // ended.
                    return ParameterDirection.Input;
                }
            }
            return direction;
        }
    }
}
