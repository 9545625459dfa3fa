using System;
using System.Data;
using System.Text;
using System.Collections;


namespace JalroNia.Oracle
{
	/// <summary>
	/// Builds an anonymous PL/SQL block (BEGIN ... END;) that calls an Oracle stored procedure
	/// for a CommandType.StoredProcedure command.
	/// 
	/// The arguments cracked from the command text are lined up with the user's parameters.
	/// If an overload of the procedure is known, arguments are added for any ref cursors it
	/// returns, and a return value is assigned to :rtn.
	/// 
	/// Example: the generated call looks like
	/// 
	/// 	BEGIN :rtn := SP_Mixed(:v0,:v1,:v2); END;
	/// 
	/// and, when binding by name, each argument is written as name => text.
	/// 
	/// </summary>
	internal sealed class OracleProcedureBuilder
	{
		// The list of arguments that we will generate into the call
		private ArrayList m_arguments = new ArrayList();

		// True if we are binding by parameter name
		private bool m_bindByName;

		// The parser which has cracked the procedure call that we are building.
		private OracleProcedureParser m_procedureParser;

		// The user's parameters the arguments are lined up with.
		private OracleParameterCollection m_userParameters;

		// The number of cursors which we will need the generate
		private int m_cursorCount;

		// If we are returning something, what is it? This is set to null if we are not returning
		// anything.
		private string m_returnValue;

		// Set to true if the return value is a ref cursor. Not used if the return value is something else.
		private bool m_returnCursor = false;

		// Serverside data type for the return value. Can be used if the param collection contains
		// no return value.
		private string m_returnDataType = null;

		// Constructor
		internal OracleProcedureBuilder(OracleProcedureParser procedureParser, OracleParameterCollection userParameters, bool bindByName)
		{
			// The flag decides both how user parameters are matched and whether names are written
			// into the call text.
			m_bindByName = bindByName;
			m_procedureParser = procedureParser;
			m_userParameters = userParameters;

			// Pass #1. Set up possible ? for each argument
			for (int index = 0; index < m_procedureParser.Count; index++)
				addArgument(m_procedureParser[index]);

			// Argument positions from the overload are 1-based, so Position N refers to
			// m_arguments[N-1].
			OracleProcedureInfo procedureInfo = m_procedureParser.ProcedureInfo;

			// Pass #2. Pick the correct overload
			OracleProcedureArgumentCollection overload =
				procedureInfo.PickBestOverload(procedureParser, userParameters, bindByName);

			// No overload, or binding by name. In this case we line up the user arguments with the ? provided in the SQL string
			// and make sure that there are enough ?s in the argument collection for all of the user arguments
			if (overload == null || m_bindByName)
			{
				//deal with return value and refcursor first, because they alter the positions of the other parameters
				if (userParameters.ReturnValueParameter != null)
				{
					// The return value is not in m_arguments, so its placeholder goes before the
					// argument list and does not shift the user arguments.
					m_returnValue = ":rtn";
				}
				else if (overload != null && overload.IsReturnRefCursor)
				{
					m_returnValue = ":rtn";
					m_returnCursor = true;
					// A returned ref cursor counts toward CursorCount even though it is not one of
					// the arguments.
					m_cursorCount++;
				}

				int argumentCount = userParameters.ActualArgumentCount;

				// Pads with placeholders so every supplied parameter has an argument. With two
				// placeholders in the text and four parameters, two "?" arguments are appended.
				while (argumentCount > m_arguments.Count)
					addArgument("?");
   
				int nthArgument = 0;

				//match up our defined placeholders with real parameters
				for (int i = 0; i < m_arguments.Count; i++)
				{
					OracleArgument argument = getArgument(i);
                
					if (argument.Type == OracleArgumentType.USER_PARAMETER)
					{
						// Arguments beyond the supplied parameters are left out of the call so the
						// server uses their defaults, but only up to the count that includes
						// defaults.
						if (nthArgument >= argumentCount)
						{
							if (nthArgument > userParameters.ActualArgumentCountIncludingDefaults)
								throw OEM.ProcedureParameterCountMismatch();
       
							argument.ExplicitDefault = true;
						}
						else
						{
							OracleParameter parameter = userParameters.GetNthActualArgument(nthArgument);
							argument.Direction = parameter.Direction;

							// Only name the argument when binding by name and the parameter has a name.
							if (bindByName && parameter.ParameterName != String.Empty)
							{
								argument.Name = parameter.ParameterName;
							}

							nthArgument++;
						}
					}
				}

				//deal with refcursor out parameters
				if (overload != null)
				{
					for (int ordinal = 0; ordinal < overload.Count; ordinal++)
					{
						OracleProcedureArgument proc_arg = overload[ordinal];
						      
						if (proc_arg.IsRefCursor)
						{
							// add the named refcursor to the end of the argument list
							addCursorArgument(proc_arg.Name, ParameterDirection.InputOutput);
						}
					}
				}
			}
			else
			{
				// Positional binding with a known overload. The arguments take their direction and
				// data type from the overload, and cursors are inserted at their positions.

				// Handle Return and Cursor Return
				if (overload.ReturnDataType != null)
				{
					m_returnValue = ":rtn";
                
					m_returnDataType = overload.ReturnDataType;

					if (overload.IsReturnRefCursor)
					{
						m_returnCursor = true;
						m_cursorCount++;
					}
				}
				
				// Handle Output/Cursor parameters
				for (int ordinal = 0; ordinal < overload.Count; ordinal++)
				{
					OracleProcedureArgument proc_arg = overload[ordinal];
                
					if (proc_arg.IsRefCursor)
					{
						// insert the refcursor at its position in the argument list
						addCursorArgument(proc_arg.Position, ParameterDirection.InputOutput);
					}
					else
					{
						// Only one placeholder is appended, so this assumes overload positions
						// arrive in order with no gap larger than one.
						if (proc_arg.Position > m_arguments.Count)
						{
							addArgument("?");
						}

						// Cursors inserted earlier in this loop shift later arguments, which keeps
						// overload positions aligned with the argument list.
						OracleArgument argument = getArgument(proc_arg.Position - 1);
						argument.Direction = proc_arg.Direction;
						argument.DataType = proc_arg.DataType;
					}
				}
			}

			return;
		}

		internal OracleInternalParameterCollection CreateInternalParameterCollection(OracleSession session, OracleParameterCollection userParams, int arrayBindCount, int timeout)
		{
			// Nothing to bind when there are no user parameters and no cursors; the caller gets
			// null, not an empty collection.
			if ((userParams == null || userParams.Count == 0) && m_cursorCount == 0)
			{
				return null;
			}

			int userArgNumber = 0;

			OracleInternalParameterCollection paramCol = new OracleInternalParameterCollection();
			paramCol.ArrayBindCount = arrayBindCount;
			OracleInternalParameter param;

			if (m_returnValue != null)
			{
				// When m_returnValue is set, this dereferences userParams, so a cursor-only call
				// with null userParams would fail here.
				OracleParameter retval = userParams.ReturnValueParameter;
				if (retval == null)
				{
					// If return value was cursor provide type info
					if (m_returnCursor)
					{
						param = new OracleInternalParameter(ParameterDirection.ReturnValue, ":rtn");
						paramCol.Add(param);
					}
					else
					{
						// no return value parameter, remove :rtn reference from text
						m_returnValue = null;
					}
				}
				else
				{
					// Can't be a cursor and a real parameter at the same time
					if (m_returnCursor)
						throw OEM.ParameterCountMismatch();

					// If we have a dataType only then we can set the param's metaType
					if (m_returnDataType != null)
					{
						retval.SetMetaTypeFromDataType(m_returnDataType);
					}

					param = new OracleInternalParameter(retval, session, userParams.getParameterOrdinal(retval), 
						3, arrayBindCount, timeout);
					param.ParameterName = m_returnValue;
					paramCol.Add(param);
				}
			}

			// Ref cursors are created in the order that they are encountered, but the
			// arguments we generate may come back in the wrong order if the user supplies
			// some of the parameters. Therefore, we don't walk the user's information.
			// Instead, we walk the arguments and then match them up with user information
			// where necessary.
			OracleParameter userParameter;
			for (int argNumber = 0; argNumber < m_arguments.Count; argNumber++)
			{
				OracleArgument argument = getArgument(argNumber);
        
				switch (argument.Type)
				{
					case OracleArgumentType.EXPRESSION:
					{
						// Literal expressions in the command text can only be inputs; any other
						// direction cannot be returned to the caller.
						if (argument.Direction == ParameterDirection.Input)
							break;
     
						throw OEM.LiteralForInputOnly();
          
					}
					case OracleArgumentType.CURSOR_PARAMETER:
					{
						// We need to supply an argument for every cursor
						param = new OracleInternalParameter(argument.Direction, argument.Text);
						paramCol.Add(param);
						break;
					}
					case OracleArgumentType.USER_PARAMETER:
					{
						// Where do we get the param? look it up by name or just get the next one
						if (m_bindByName)
						{
							// not there, don't provide it, just let the database
							// use its default value
							if (argument.ExplicitDefault)
								break;
         
							userParameter = userParams.GetNthActualArgument(userArgNumber);
						}
						else
						{
							// Counting includes the return value parameter, so this check alone
							// does not prove that a non-return parameter exists; the null check
							// below covers that case.
							if (userArgNumber >= userParams.Count)
								throw OEM.ProcedureParameterCountMismatch();
                                     
							userParameter = userParams.getNthNonReturnValueParameter(userArgNumber);
						}
        
						if (userParameter == null)
							throw OEM.ProcedureParameterCountMismatch();
        
						// The direction must match exactly; an Output parameter bound to an
						// InputOutput argument is rejected.
						if (userParameter.Direction != argument.Direction)
							throw OEM.BadParameterDirection();
        
						if (argument.DataType != null)
						{
							// If we have a dataType only then we can set the param's metaType
							userParameter.SetMetaTypeFromDataType(argument.DataType);
						}
        
						param = new OracleInternalParameter(userParameter, session, userParams.getParameterOrdinal(userParameter),
							3, arrayBindCount, timeout);
						// The text is rewritten to a numbered bind name. The third bound user
						// parameter, for example, becomes ":v2". The call text therefore depends
						// on this method having run first.
						argument.Text = ":v" + userArgNumber;
						param.ParameterName = argument.Text;

						paramCol.Add(param);

						userArgNumber++;
						break;
					}
				}
			}

			return paramCol;
		}

		// Return the constructed call statement
		internal string GenerateNativeProcedureCall()
		{
			StringBuilder nativeCall = new StringBuilder();

			nativeCall.Append("BEGIN ");

			// If we need to set up the return value to be an output
			// add any setup code here
			if (m_returnValue != null)
			{
				nativeCall.Append(m_returnValue);
				nativeCall.Append(" := ");
			}

			nativeCall.Append(m_procedureParser.ProcedureName);
			nativeCall.Append("(");

			bool firstParamWritten = true;

			for (int argNumber = 0; argNumber < m_arguments.Count; argNumber++)
			{
				OracleArgument argument = getArgument(argNumber);

				// Arguments left to their server defaults are omitted completely, which is only
				// valid because they are named or trailing.
				if (argument.ExplicitDefault)
					continue;
      
				if (!firstParamWritten)
					nativeCall.Append(",");
      
				// Use name => syntax for binding by name
				if (argument.Name != null)
				{
					nativeCall.Append(argument.Name);
					nativeCall.Append(" => ");
				}

				nativeCall.Append(argument.Text);

				firstParamWritten = false;
			}

			nativeCall.Append("); END;");

			return nativeCall.ToString();
		}

		// The call as one statement of a batch, whose binds are the batch's parameters in order:
		// this command's parameters follow the earlier commands' from currentIndex on, the return
		// value first (it leads the call text), so it is written :V<currentIndex> and the n-th
		// argument :V<currentIndex + 1 + n> (+ n without a return value), and currentIndex
		// moves past this command's parameters.
		internal void GenerateNativeProcedureCall(StringBuilder batchText, ref int currentIndex)
		{
			OracleParameter returnValue = m_userParameters.ReturnValueParameter;
			int first = currentIndex + (returnValue != null ? 1 : 0);
			int userArgNumber = 0;
			for (int argNumber = 0; argNumber < m_arguments.Count; argNumber++)
			{
				OracleArgument argument = getArgument(argNumber);
				if (argument.Type != OracleArgumentType.USER_PARAMETER || argument.ExplicitDefault)
					continue;
				OracleParameter userParameter = m_userParameters.getNthNonReturnValueParameter(userArgNumber);
				if (userParameter == null)
					throw OEM.ProcedureParameterCountMismatch();
				argument.Text = ":V" + (first + userArgNumber++);
			}
			if (returnValue != null && m_returnValue != null)
				m_returnValue = ":V" + currentIndex;
			batchText.Append(GenerateNativeProcedureCall());
			currentIndex += m_userParameters.Count;
		}

		private OracleArgument getArgument(int argumentIndex)
		{
			return (OracleArgument) m_arguments[argumentIndex];
		}

		internal int CursorCount
		{
			get { return m_cursorCount;}
		}

		private void addArgument(string argumentText)
		{
			OracleArgument argument = new OracleArgument(argumentText);
			m_arguments.Add(argument);
		}

		// Inserts a new cursor argument at the indicated (1-based) argument position in the 
		// collection.
		private void addCursorArgument(int position, ParameterDirection direction)
		{
			// Cursor numbers start at 1 and are shared with a returned cursor, which takes number
			// 1 when it was counted first.
			OracleArgument argument = new OracleArgument(++m_cursorCount, direction);
			// Position is 1-based; position 1 inserts at the front.
			m_arguments.Insert(position - 1, argument);
		}

		// Appends a new cursor argument with the given parameter name to the end of the
		// collection.
		private void addCursorArgument(string parameterName, ParameterDirection direction)
		{
			OracleArgument argument = new OracleArgument(++m_cursorCount, direction);
			argument.Name = parameterName;
			m_arguments.Add(argument);
		}
	}
}
