namespace JalroNia.DB2
{
	using System;
  using System.Data;
	using System.Collections;
	using System.Collections.Generic;
	using MiviTra.Utility;

  internal sealed class CommandBatch : System.IDisposable
	{
		private JalroNia.DB2.DRDA.DrdaBatchCommand pkg;											// manager for the sending and receving messages
		private DB2Command tsCommand;									// the command to be executed
        private Exception pexception;
		private DB2Connection pConnection;								// the current connection
		private int pCommandTimeout;									// command timeout field
		private List<CommandSource> pArray;										// stores parameters and parserinfo to be used
		private Hashtable pCommandHash;								// hashtable to store command parserinfo to
		private int pEncoding;											// flag used to determine EBCIDC/ASCII databases

		/**
		 * Constructor to build the batch object for the specified command.
		 * 
		 * @param dbCmd The DB2Command object
		 */
		internal CommandBatch(DB2Command dbCmd)
		{
			// Stays null when no command is given, and the batch package is then built without a
			// session.
			ConnectionSession pConnSession = null;	// the connection

			pArray = new List<CommandSource>();
			pCommandHash = new Hashtable();

			if (null != dbCmd)
			{
				pConnection = dbCmd.Connection;
				pConnSession = pConnection.Session;

				pCommandTimeout = dbCmd.CommandTimeout;
			}

			pkg = new JalroNia.DB2.DRDA.DrdaBatchCommand(pConnSession);
		}

		internal DB2Connection Connection
		{
			get { return pConnection; }
		}

		/**
		 * Returns the number of parameters stored in the array.
		 *  
		 * @return Number of stored parameter entries
		 */
		internal int Count
		{
			get { return pArray.Count; }
		}

		/**
		 * Store the command parserinfo and parameters in a temporary state.
		 * 
		 * @param cmd The DB2Command object
		 * @return The integer value of the location of the stored entries
		 */
		internal int AddBatchItem(DB2Command cmd)
		{
			object parserObj = cmd.ParserObject;

			// Statements are prepared once per distinct command text; later items with the same
			// text reuse the cached parser.
			if (pCommandHash.Contains(cmd.CommandText) == false)
			{
				// parser hasn't been cached
				cmd.PrepareStatement(false);
				pCommandHash.Add(cmd.CommandText, cmd.ParserObject);
				parserObj = cmd.ParserObject;
			}
			else
			{
				// parser is cached, retrieve it from the hash table
				parserObj = pCommandHash[cmd.CommandText];
				cmd.ParserObject = parserObj;
			}

            DB2Parameter[] paramArray = cmd.GetBoundParameters(true);

			// store the parseInfo and the paramters
			CommandSource prfEntry = new CommandSource(parserObj, paramArray);

			// The index returned is the item's position in the batch, starting at zero.
			int loc = pArray.Count;
			pArray.Add(prfEntry);

			return loc;
		}

		/**
		 * Sends the stored entries in their order through one command of the batch's connection,
		 * each with its own text and parameters (as ExecuteNonQuery sends the rows of an array the
		 * server can't bind): each entry keeps its own count and error, and a failed entry doesn't
		 * stop the others; the first failure is thrown once all have run, as the data adapter
		 * takes a batch's errors. Outside a transaction each entry's work is committed as a
		 * single command's is.
		 *
		 * @return The rows the entries changed
		 */
		internal int ExecuteBatch()
		{
			int recordsAffected = 0;
			pexception = null;
			tsCommand = pConnection.CreateCommand();
			tsCommand.Transaction = pConnection.Transaction;
			tsCommand.CommandTimeout = pCommandTimeout;
			tsCommand.ParameterMode = ParameterMarkerMode.Positional;
			foreach (CommandSource entry in pArray)
			{
				tsCommand.CommandText = (entry.Parser != null) ? entry.Parser.GetText() : entry.SpInfo.NativeProcedureCall;
				tsCommand.Parameters.Clear();
				foreach (DB2Parameter parameter in entry.boundParameters)
				{
					tsCommand.Parameters.Add(parameter);
				}
				try
				{
					entry.resultCount = tsCommand.ExecuteNonQuery();
					entry.succeeded = true;
					if (entry.resultCount > 0)
					{
						recordsAffected += entry.resultCount;
					}
				}
				catch (DB2Exception e)
				{
					entry.failure = e;
					if (pexception == null)
					{
						pexception = e;
					}
				}
			}
			tsCommand.Parameters.Clear();
			if (pexception != null)
			{
				throw pexception;
			}
			return recordsAffected;
		}

		/**
		 * The rows a sent entry changed and its error, as the data adapter asks for them.
		 *
		 * @param commandIdentifier The location AddBatchItem returned for the entry
		 */
		internal bool GetRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error)
		{
			CommandSource entry = pArray[commandIdentifier];
			recordsAffected = entry.resultCount;
			error = entry.failure;
			return entry.succeeded || entry.failure != null;
		}

		/**
		 * This method clears all of the underlying objets and attributes in the
		 * info class.
		 */
		internal void Reset()
		{
			if (null != pArray)
			{
				pArray.Clear();
				
			}

			if (null != pCommandHash)
			{
				pCommandHash.Clear();
			}

			if (null != pkg)
			{
				pkg.ResetState();
			}

			// Clears the EBCDIC/ASCII flag along with the cached entries, so a reset batch starts
			// from nothing.
			pEncoding = 0;
		}

		/**
		 * The parameter of a stored entry, as the data adapter asks for it.
		 *
		 * @param commandIdentifier The location AddBatchItem returned for the entry
		 * @param parameterIndex The index of the parameter in the entry
		 */
		internal DB2Parameter GetParameter(int commandIdentifier, int parameterIndex)
		{
			return pArray[commandIdentifier].boundParameters[parameterIndex];
		}

		/**
		 * Clear the underlying state of this class.
		 */
		public void Dispose()
		{
			// Dispose leaves the package untouched and only drops references; calling Reset
			// afterwards does nothing to the lists because they are null.
			pConnection = null;
			pArray = null;
			pCommandHash = null;
			tsCommand = null;
		}

		#region Parameter Set Fixing (copy from DB2Command class)

		/**
		 * This routine checks for parameters that are null and assigns a 0, 0.0 or empty string to them.
		 * This prevents failures to prepare or generate automatic queries.
		 * @param psPI the stored entry holding the parameters
		 */
		private static void FixUpParameterNulls(CommandSource psPI)
		{
			int nullIndex;

			// find first null parameter, in case there are no null parameters
			nullIndex = DB2ParameterCollection.IndexOfFirstNull(psPI.boundParameters);
			// Only the first null parameter is given a default; a negative index means none was
			// found.
			if (nullIndex >= 0)
			{
				if (psPI.boundParameters[nullIndex] != null && psPI.boundParameters[nullIndex].Value == null)
				{
					switch (psPI.boundParameters[nullIndex].DbType)
					{
						case DbType.Int32:
							psPI.boundParameters[nullIndex].Value = (int)0;
							break;

						case DbType.Int64:
							psPI.boundParameters[nullIndex].Value = (long)0;
							break;

						case DbType.Int16:
							psPI.boundParameters[nullIndex].Value = (Int16)0;
							break;

						case DbType.SByte:
							psPI.boundParameters[nullIndex].Value = (SByte)0;
							break;

						case DbType.Decimal:
							psPI.boundParameters[nullIndex].Value = (decimal)0;
							break;

						case DbType.Double:
							psPI.boundParameters[nullIndex].Value = (double)0;
							break;

						case DbType.String:
						case DbType.VarNumeric:
							// String and VarNumeric get the text "0" rather than a number.
							psPI.boundParameters[nullIndex].Value = "0";
							break;

						default:
							psPI.boundParameters[nullIndex].Value = (int)0;
							break;
					}
				}
			}
		}

		/**
		 * This routine builds array-bound parameters from the stored entries
		 * and adds them to the given command.
		 *
		 * @param psCommand The DB2Command object
		 */
		private void DescribeInput(DB2Command psCommand)
		{
			DB2Parameter psP, pArrayP;
			object[] valArray;			// value array
			DB2ParameterStatus[] stsArray;	// status array

            // The first entry gives the parameter layout; every entry must have at least as many
            // parameters, in the same order.
            CommandSource ClntInfo = pArray[0]; //prep info

			for (int i = 0; i < ClntInfo.boundParameters.Length; i++)
			{
                // initialize
                valArray = new object[pArray.Count];
                // Built anew for each parameter column, one slot per batch row.
                stsArray = new DB2ParameterStatus[pArray.Count];

				for (int j = 0; j < pArray.Count; ++j)
				{
					//initialize valArray and stsArray
					psP = pArray[j].boundParameters[i];

					// if it's typeof(DBNull), use status entry
					if (psP.Value is System.DBNull)
					{
						// DBNull rows are sent as a Null status and their value slot stays null.
						stsArray[j] = DB2ParameterStatus.Null;
					}
					else
					{
						valArray[j] = psP.Value;
						stsArray[j] = DB2ParameterStatus.OK;
					}
				} // for j

                // The converted parameter takes its type from the first row's parameter and its
                // values from every row.
                pArrayP = ClntInfo.boundParameters[i].ConvertToArrayBindableParameter();

				// bind parameter values
				pArrayP.Value = valArray;
				pArrayP.ArrayBindStatus = stsArray;

				// add
				psCommand.Parameters.Add(pArrayP);
			} // for i
		}

		#endregion
	}
}
