namespace JalroNia.Oracle
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Data;
	using System.Text;

	// Overall usage pattern: create an OracleSPInfo object and pass it the SP command.
	// Parse it with parseProcedureCall, which splits the identifiers and the arguments.
	// Call nameResolve to validate that the SP does exists in the current database
	// Pass a set of OUT array parameters to the describe_procedure call
	// Once this call has been executed, build the command's parameters from its results.

    // In addition to that, for procedures using keyword arguments, argument names are part of the OracleParameter
    // (and part of the OCIParameter). However, they play no part in the metadata collection, and the identity
    // of a parameter is defined by its position in the argument list of the procedure. To avoid requiring the 
    // user to pass argument names in the OracleParameters, we must map the parameters in their invokation order
    // (the order seen by the provider) to the position of the parameter in the argument list (which is basically
    // the order seen by the user when s/he calls DeriveParameters(), and is correspond to the positions in the
    // describe_procedure() call.

    // to make life harder, rather than distinguish between funtions with no arguments vs procedures with 
    // no arguments. Oracle reports funtions with no arguments as procedures without any.
    // This means that although procedure and their metadata collections have a certain # of parameters
    // this number may be just wrong for no-argument procedures.
    // To fix this, we also query the SYS.ALL_ARGUMENTS view for the arguments of the procedure.

	internal class OracleSPInfo 
	{
		internal const string footprint = "$Revision:   1.42  $";
		enum ES { START, END, IDEN_SEP, IDEN, IDEN_SPACE, ARGUMENT, COMMA }

		private StringCollection	m_identifiers;
		private string				m_procedureName;
		private string				m_packageName;
		private string				m_schemaName;
		private ArrayList			m_arguments;
		private OracleSession		m_session;
		private OracleCursor		m_cursor;
		private int					m_cursorCount;
		private int					m_objectID;
		private int					m_nameType;


		public OracleSPInfo (OracleSession session, OracleCursor cursor)
		{
			m_session = session;
			m_cursor = cursor;
			m_identifiers	= new StringCollection();
			m_arguments	= new ArrayList();
		}

		// generate the list of out parameters required to query the description
		// of the stored procedure.
		internal void generateUserParameters(OracleCommand command)
		{
			if (command.CommandType != CommandType.StoredProcedure)
				throw OEM.CommandTypeNotProcedure();

			if ( ! parseProcedureCall(command.CommandText) )
				throw OEM.CommandTextNotProcedure();
            try {
			    nameResolve();
		    }
		    catch (OracleException e) {
			    if (e.Number == 972 || e.Number == 6564)
				    throw OEM.ProcedureNotFound();
			    else
				    throw;
		    }

			// build a parameter for the describe_procedure call
			OracleParameterCollection userParameters = new OracleParameterCollection();

			// objectname
			string callText = "BEGIN SYS.DBMS_DESCRIBE.DESCRIBE_PROCEDURE (:OBJECT_NAME, :RESERVED1, :RESERVED2, :OVERLOAD, :POSITION, :LEVEL, :ARGUMENT_NAME, :DATA_TYPE, :DEFAULT_VALUE, :IN_OUT, :LENGTH, :PRECISION, :SCALE, :RADIX, :SPARE); END;";

			// Parameters are bound in the order they are added, which must match the placeholders
			// in callText.
			OracleParameter objectName		= userParameters.Add("object_name", OracleDbType.VarChar);
			OracleParameter reserved1		= userParameters.Add("res1", OracleDbType.VarChar);
			OracleParameter reserved2		= userParameters.Add("res2", OracleDbType.VarChar);
			OracleParameter overload		= userParameters.Add("overload", OracleDbType.Int32);
			OracleParameter position		= userParameters.Add("position", OracleDbType.Int32);
			OracleParameter level			= userParameters.Add("level", OracleDbType.Int32);
			OracleParameter argumentName	= userParameters.Add("argument_name", OracleDbType.VarChar);
			OracleParameter dataType		= userParameters.Add("data_type", OracleDbType.Int32);
			OracleParameter defaultValue	= userParameters.Add("default_value", OracleDbType.Int32);
			OracleParameter inOut			= userParameters.Add("in_out", OracleDbType.Int32);
			OracleParameter length			= userParameters.Add("length", OracleDbType.Int32);
			OracleParameter precision		= userParameters.Add("precision", OracleDbType.Int32);
			OracleParameter scale			= userParameters.Add("scale", OracleDbType.Int32);
			OracleParameter radix			= userParameters.Add("radix", OracleDbType.Int32);
			OracleParameter spare			= userParameters.Add("spare", OracleDbType.Int32);

			// now fill in the components
			bool first = true;
			StringBuilder builder = new StringBuilder();
			foreach (string identifier in m_identifiers)
			{
				if (!first)
					builder.Append(".");
				builder.Append(identifier);
				first = false;
			}
			objectName.Value	= builder.ToString();
			reserved1.Value		= DBNull.Value;
			reserved2.Value		= DBNull.Value;
			overload.Direction	= ParameterDirection.Output;
			position.Direction	= ParameterDirection.Output;
			level.Direction		= ParameterDirection.Output;
			argumentName.Direction = ParameterDirection.Output;
		
			dataType.Direction	= ParameterDirection.Output;
			defaultValue.Direction = ParameterDirection.Output;
			inOut.Direction		= ParameterDirection.Output;
			length.Direction	= ParameterDirection.Output;
			precision.Direction	= ParameterDirection.Output;
			scale.Direction		= ParameterDirection.Output;
			radix.Direction		= ParameterDirection.Output;
			spare.Direction		= ParameterDirection.Output;


			overload.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			position.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			level.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			argumentName.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			dataType.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			defaultValue.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			inOut.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			length.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			precision.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			scale.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			radix.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
			spare.CollectionType = OracleCollectionType.PLSQLAssociativeArray;

            OracleInternalParameterCollection nativeCollection = null;

			// now execute the describe procedure to set the description for the procedure
			// The array lengths on the output parameters should match the number of arguments (allthough the number of arguments
			// according to the describe call can just be wrong for functions that take no arguments )
		    // When the arrays are too small the call fails with a truncation error, in which case we
            // re-execute it with larger maximum array sizes.
            
            bool success = false;
            // Grows every output array by 50 rows each time the call fails with error 6513, giving
            // 50, 100, 150 and so on. Any other error is rethrown. A call that keeps failing with
            // 6513 loops without limit.
            for (int maxRows = 50; !success; maxRows += 50)
            {
                overload.Size = maxRows;
                position.Size = maxRows;
                level.Size = maxRows;
                argumentName.Size = maxRows;
                dataType.Size = maxRows;
                defaultValue.Size = maxRows;
                inOut.Size = maxRows;
                length.Size = maxRows;
                precision.Size = maxRows;
                scale.Size = maxRows;
                radix.Size = maxRows;
                spare.Size = maxRows;
                nativeCollection = userParameters.createInternalParameterCollection(
            	    m_session,OCIParameterCollectionType.DescribeProcedure,3,0,0);
                try
                {
				    m_cursor.Execute(callText,nativeCollection,null,CommandBehavior.Default,false,0 /* no timeout */) ;
                    success = true;
                }
                catch(OracleException e)
                {
                    if (e.Number != 6513)
                        throw;
                }
            }
		
			// now copy the ouput data back up to the user collection
			nativeCollection.copyBackOutputParams (m_session, userParameters);

			int[] overloadNumbers = (int[]) overload.Value;
			int[] argPositions = (int[])position.Value;
			int[] argLevels = (int[])level.Value;
			string[] argNames = (string[])argumentName.Value;
			int[] dataTypes = (int[])dataType.Value;
			int[] argInOuts = (int[])inOut.Value;
			int[] argLengths = (int[])length.Value;
			int[] argPrecisions = (int[])precision.Value;
			int[] argScales = (int[])scale.Value;

			// What we do now is to query from the system tables the properties of the arguments
			// since most of the IN/OUT data would get thrown away e.g. scale, and length, but we still need it for the
			// AdditionalMetaData list on the connection. The POSITION value is the key that links these two queries
			OracleColumnInfo[] columnsInfo;
			// The catalog rows are ordered by position and read one for each level-0 describe row,
			// so the two results stay in step only when both list the same top-level arguments in
			// the same order.
			string s = generateSystemTableCommand(true, out columnsInfo);
			m_cursor.ExecuteQuery(s,columnsInfo);

            command.Parameters.Clear();
            int nmbArgs = argLevels.Length;

            // Find out what the direction is of the parameter in the param list, but watch out for empty direction, which is the return parameter.
            ParameterDirection direction = ParameterDirection.Input;
            bool pkgParameter = false;
            string argumentName2 = string.Empty;

            // ROW => positions from 1..n correspond to the positions of the parameters, 0 is the method invokation (only one row)
            // TABLE is the same, except that it returns a PLSQLAssoc array...

            // OracleParameter(String, Int32, String, Int32, Int32, Int32, ParameterDirection, OracleCollectionType)             

            OracleParameter parameter;

            int overloadNumber = 0;
            if (nmbArgs > 0)
                overloadNumber = overloadNumbers[0];

            // Only the first overload is used: the loop returns as soon as the overload number
            // changes. Rows with a nonzero level describe the elements of the preceding argument.
            for (int i = 0; i < nmbArgs; ++i)
            {
                if (overloadNumbers[i] != overloadNumber)
                    return;
                if (argLevels[i] != 0)
                {
                    // A PL/SQL table (type 251) is added only when its first element row arrives.
                    // It uses the name and direction of the table argument and the element's type,
                    // with a fixed size of 255.
                    if (pkgParameter)
                    {
                        parameter = new OracleParameter(argumentName2, dataTypes[i], string.Empty, 255, argPrecisions[i], argScales[i], direction, OracleCollectionType.PLSQLAssociativeArray);
                        command.Parameters.Add(parameter);
                        pkgParameter = false;
                    }
                    continue;
                }

                if (! m_cursor.Read())
                    break;

                string tableTypeName = (string) m_cursor.Columns[1].getData();

                // Type 102 is skipped, so these arguments never become command parameters. It
                // still uses up a catalog row.
                if (dataTypes[i] != 102)    // not a ref cursor
                {
                    switch (argInOuts[i])
                    {
                        case 0 : direction = ParameterDirection.Input; break;
                        // An OUT row at position 0 is a function result. When it has no name it is
                        // given "RETURN_VALUE".
                        case 1 : direction = argPositions[i] == 0 ? ParameterDirection.ReturnValue : ParameterDirection.Output; break;
                        case 2 : direction = ParameterDirection.InputOutput; break;
                    }

                    argumentName2 = argNames[i];
                    if (argumentName2 == null && argPositions[i] == 0)
                        argumentName2 = "RETURN_VALUE";

                    if (dataTypes[i] == 251)    // PL/SQL table
                    {
                        pkgParameter = true;
                    }
                    else
                    {
                        parameter = new OracleParameter(argumentName2, dataTypes[i], tableTypeName, argLengths[i], argPrecisions[i], argScales[i], direction, OracleCollectionType.None);
                        command.Parameters.Add(parameter);
                        pkgParameter = false;
                    }
                }
            }
        }

        internal string ProcedureName
        {
            get { return m_procedureName; }
            set { m_procedureName = value; }
        }

        internal string PackageName
        {
            get { return m_packageName; }
            set { m_packageName = value; }
        }

        internal string SchemaName
        {
            get { return m_schemaName; }
            set { m_schemaName = value; }
        }

        internal int ArgumentCount
        {
            get { return m_arguments.Count; }
        }

        internal OracleArgument getArgument(int argumentIndex)
        {
            return (OracleArgument) m_arguments[argumentIndex];
        }

		private void addIdentifier (string identifier)
		{
			// quoted identifiers lose their quotes, all others are upper cased.
			string newIdentifier;
			// A quoted identifier keeps its case and only loses the quotes. The length check keeps
			// a lone "\"" or an empty "\"\"" from being substringed to nothing. Unquoted names are
			// upper-cased with the invariant culture.
			if (identifier.StartsWith("\"") && identifier.EndsWith("\"") && identifier.Length > 2)
				newIdentifier = identifier.Substring(1, identifier.Length-2);
			else
				newIdentifier = identifier.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			m_identifiers.Add(newIdentifier);
		}

		private void addArgument (string argumentText)
		{
			OracleArgument argument = new OracleArgument(argumentText);
			m_arguments.Add(argument);
		}

		/// <summary>
		/// The cursor argument is inserted at its 1-based position, so position must be between 1
		/// and ArgumentCount+1.
		/// </summary>
		private void addCursorArgument (int position, ParameterDirection direction)
		{
			OracleArgument argument = new OracleArgument(++m_cursorCount, direction);
			m_arguments.Insert(position-1, argument);
		}

		// NOTE : This function is a copy of OracleProcedureCache.DetermineParameterDirection
		private ParameterDirection determineParameterDirection(int position, string paramType)
		{
			ParameterDirection direction = ParameterDirection.Output;
			if (position == 0)
				direction = ParameterDirection.ReturnValue;
			else {
				bool containsIn  = paramType.IndexOf("IN")  >= 0;
				bool containsOut = paramType.IndexOf("OUT") >= 0;
				if (containsIn && containsOut)
					direction = ParameterDirection.InputOutput;
				else if (containsIn)
					direction = ParameterDirection.Input;
				else if (containsOut)
					direction = ParameterDirection.Output;
			}
			return direction;
		}

		/// <summary>
		/// Like OracleProcedureParser, but a '.' also splits the name into identifiers. A character
		/// that directly follows a '.' always starts the next identifier, even if it is a space.
		/// This always returns true.
		/// </summary>
		internal bool parseProcedureCall (string cmdText)
		{	
	
			int pos;
			int cmdLen = cmdText.Length;
			ES state = ES.START;

			int start=0;
			int len = 0;

			m_identifiers.Clear();
			m_arguments.Clear();

			// Skip spaces and keywords (like call for instance)
			for (pos=0; pos < cmdLen; pos++)
			{
				char c = cmdText [pos];
				switch (state)
				{
					case ES.START: 
						// Skip initial spaces: some drivers may send funky strings 
						if (c != ' ')
						{
							start = pos;
							len = 1;
							state = ES.IDEN;
						}
						break;
		
					case ES.IDEN_SEP:
						start = pos;
						len = 1;
						state = ES.IDEN;
						break;


					case ES.IDEN:
						if (c == '.')
						{
							addIdentifier(cmdText.Substring(start,len));
							state = ES.IDEN_SEP;
						}
						else if (c == ' ')
						{
							addIdentifier(cmdText.Substring(start,len));
							state = ES.IDEN_SPACE;
						}
						else
							++len;
						break;

					case ES.IDEN_SPACE:
						if (c == ' ')
						{
							// Skip inter-token white spaces
						}
						else
						{
							state = ES.ARGUMENT;
							start = pos;
							len = 1;
						}
						break;

					case ES.ARGUMENT:
						if (c == ',')
						{
							addArgument(cmdText.Substring(start,len));
							state = ES.COMMA;
							start = pos;
							len = 1;
						}
						else
							++len;
						break;

					case ES.COMMA:
						if (c != ' ')
						{
							state = ES.ARGUMENT;
							start = pos;
							len = 1;
						}
						break;
				}
			}
			if (state == ES.IDEN)
				addIdentifier(cmdText.Substring(start,len));
			else if (state == ES.ARGUMENT)
				addArgument(cmdText.Substring(start,len));
			return true;
		}	

		private string generateSystemTableCommand(bool extendedInfo, out OracleColumnInfo[] columnsInfo)
		{
			// Reading by column index depends on these descriptors having the same order as the
			// SELECT list built below: 3 columns, or 6 with extendedInfo.
			int		cols = extendedInfo?6:3;
			columnsInfo = new OracleColumnInfo[cols];
			columnsInfo[0] = new OracleColumnInfo("POSITION", (byte)2
				, 22);
			columnsInfo[1] = new OracleColumnInfo("DATA_TYPE", m_session
				, 30);
			columnsInfo[2] = new OracleColumnInfo("IN_OUT", m_session
				, 9);
			if (extendedInfo)
			{
				columnsInfo[3] = new OracleColumnInfo("DATA_LENGTH", (byte)2
					, 22);
				columnsInfo[4] = new OracleColumnInfo("DATA_PRECISION", (byte)2
					, 22);
				columnsInfo[5] = new OracleColumnInfo("DATA_SCALE", (byte)2
					, 22);
			}

			StringBuilder builder = new StringBuilder();
			builder.Append("SELECT POSITION, DATA_TYPE, IN_OUT");
			if (extendedInfo)
				builder.Append(", DATA_LENGTH, DATA_PRECISION, DATA_SCALE");
			builder.Append(" FROM SYS.ALL_ARGUMENTS WHERE DATA_LEVEL=0 ");
			builder.Append("AND DATA_TYPE IS NOT NULL ");
			builder.Append("AND OBJECT_ID = ");
			builder.Append(m_objectID.ToString());
			// A name of type 9 is filtered by the resolved procedure name. Single quotes are
			// doubled because the name is pasted into the SQL.
			if (m_nameType == 9) {	// Package function
				string procedureName = ProcedureName;
				if (procedureName != null)
					procedureName = procedureName.Replace("'", "''");
				builder.Append(" AND OBJECT_NAME = '");
				builder.Append(procedureName);
				builder.Append("'");
				}
			builder.Append(" ORDER BY POSITION");
			return builder.ToString();
		}

		/// <summary>
		/// The name is embedded as a literal, with single quotes doubled, rather than bound. The
		/// output values are read back by index in the order of the placeholders: schema, package,
		/// procedure, dblink, part1type, objectnum.
		/// </summary>
		private void nameResolve()
		{			
			StringBuilder builder = new StringBuilder();
			OracleParameterCollection userParameters = new OracleParameterCollection();

			// name_resolve doesn't handle quoted identifiers, so the identifiers
			// are passed without their quotes.
			builder.Append("begin dbms_utility.name_resolve ('");
			bool first = true;
			foreach (string identifier in m_identifiers)
			{
				if (!first)
					builder.Append(".");
				builder.Append(identifier.Replace("'", "''"));
				first = false;
			}
            builder.Append("',1,:schema,:package,:procedure,:dblink,:part1type,:objectnum); end;");
		
			userParameters.Add(String.Empty,OracleDbType.VarChar).Direction = ParameterDirection.Output;
			userParameters.Add(String.Empty,OracleDbType.VarChar).Direction = ParameterDirection.Output;
			userParameters.Add(String.Empty,OracleDbType.VarChar).Direction = ParameterDirection.Output;
			userParameters.Add(String.Empty,OracleDbType.VarChar).Direction = ParameterDirection.Output;
			userParameters.Add(String.Empty,OracleDbType.Int32).Direction = ParameterDirection.Output;
			userParameters.Add(String.Empty,OracleDbType.Int32).Direction = ParameterDirection.Output;
		
			OracleInternalParameterCollection nativeCollection = userParameters.createInternalParameterCollection(
				m_session,OCIParameterCollectionType.Internal,3,0,0);

			m_cursor.Execute(builder.ToString(),nativeCollection,null,CommandBehavior.Default,false,0);
			
			// copy the parameter values back up into the .Net level parameter collection
			nativeCollection.copyBackOutputParams (m_session, userParameters);

			m_nameType	= (int) userParameters[4].Value;
			// A DBNull part leaves the field unchanged, so the value from any earlier resolve on
			// this object is kept.
			if (userParameters[0].Value != System.DBNull.Value)
				m_schemaName = (string) userParameters[0].Value;
			if (userParameters[1].Value != System.DBNull.Value)
				m_packageName = (string) userParameters[1].Value;
			if (userParameters[2].Value != System.DBNull.Value)
				m_procedureName = (string) userParameters[2].Value;
			m_objectID	= (int) userParameters[5].Value;
		}
	}	
}
