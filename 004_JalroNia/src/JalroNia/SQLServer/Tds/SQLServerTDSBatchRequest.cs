namespace JalroNia.SQLServer.Tds
{
	using System;
	using Trace = System.Diagnostics.Trace;

	/// <summary>
	/// Represents a batch TDS request
	/// </summary>
	internal class SQLServerTDSBatchRequest : SQLServerTDSRPCRequest
	{
		internal const String footprint = "$Revision:   1.12  $";

		int m_iRow;
		SQLServerBatchCommand m_batchCommand;

		internal SQLServerTDSBatchRequest(SQLServerTDSCommunication comm)
			: base(comm)
		{
			m_batchCommand = null;
		}

		internal SQLServerTDSBatchRequest(SQLServerTDSCommunication comm,
		                                  SQLServerBatchCommand batchCommand)
			: base(comm)
		{
			m_batchCommand = batchCommand;
		}

		internal override void execute(SQLServerCommand cmd)
		{
			// Set up request
			if (null == m_batchCommand)
			{
				for (int i = 0; i < rowStatus.Length; i++)
				{
					rowStatus[i] = SQLServerRowStatus.OK;
				}
				m_iRow = 0; // taken in order of the batch
			}

			// Execute request
			submitRequest(cmd);
			processReply();
		}

		internal override bool processReplyToken(byte token)
		{
			// Determine if the server thinks the command is done & clean up if it is
			int status, currentCmd, count;
			SQLServerBatchCommand.CommandInfo commandInfo;

			if (m_batchCommand == null)
			{
				// Parameter array execution without a batch command.
				if (m_iRow >= 0)
				{
					switch (token)
					{
						case ERROR:
							// Means that this is an explicit error, not a row
							rowStatus[m_iRow] = SQLServerRowStatus.Failed;
							break;

						case DONEPROC:
							status = reader.readUInt16();
							currentCmd = reader.readUInt16();
							count = reader.readInt32();

							// A DONEPROC with the RPC-in-batch flag, or with status 0, ends one
							// invocation; other DONEPROCs come from nested procedures.
							if ((status & DONE_RPCINBATCH) != 0
								|| status == 0)
							{
								m_iRow++; // Advance index for next query in the same batch
							}
							processDoneToken(status, currentCmd, count);

							return true;
					}
				}
			}
			else
			{
				// Advance row index if done token received
				switch (token)
				{
					case INFO:
						processInfo();
						return true;

					case ERROR:
						processError();
						m_batchCommand.ErrorsOccurred = true;
						return true;

					case DONEPROC:
						status = reader.readUInt16();
						currentCmd = reader.readUInt16();
						count = reader.readInt32();

						if ((DONE_RPCINBATCH & status) != 0 || status == 0)
						{
							// Advance index for next query in the same batch
							commandInfo = m_batchCommand.m_commandInfoList[m_iRow++];
							// This is the running total for the whole request before this token's
							// count is added, not the count for this command alone.
							commandInfo.NumRowsAffected = this.numRowsAffected;
							if (errors != null)
							{
								commandInfo.Errors = errors;
								errors = null;
							}
							if (warnings != null)
							{
								commandInfo.Warnings = warnings;
								warnings = null;
							}
						}
						processDoneToken(status, currentCmd, count);

						return true;
				}
			}

			return base.processReplyToken(token);
		}

		/// <summary>
		/// Formulate the TDS request buffer
		/// </summary>
		internal override void formulateRequest()
		{
			writer.MessageType = messageType;

			int numParametersCounter;
			int numParametersInCurrentCommand;
			SQLServerBatchCommand.CommandInfo commandInfo;

			if (m_batchCommand != null)
			{
				// Parameters for all commands sit in one tdsParams array. Each command uses the
				// next slice: for example, commands with 2 and 3 parameters use indexes 0-1 and
				// 2-4.
				numParametersCounter = 0;
				for (int i = 0; i < m_batchCommand.BatchCount; i++)
				{
					commandInfo = m_batchCommand.m_commandInfoList[i];
					numParametersInCurrentCommand = commandInfo.Parameters.Length;
					sql = commandInfo.NativeSql;
					isProcedureName = commandInfo.IsProcedure;

					// The > 0 test means that we do not write the delimiter for the first
					// command since there is no previous command.
					if (i > 0)
					{
						// The 0x80 byte separates RPC calls inside one request; it is written only
						// between calls.
						writer.writeInt8(0x80); // batch delimiter
					}

					if (isProcedureName)
					{
						writeRpcBegin(sql, RPC_OPTION_NONE);
					}
					else
					{
						writeRpcBegin("sp_executesql", RPC_OPTION_NONE);
						writeInternalParameter(TDS_NTEXT, sql.Length, sql.Length, sql, 0);

						// Write parameter definition information for this parameter group.
						writeParametersDefinition(numParametersCounter,
						                          numParametersInCurrentCommand);
					}
					writeParameters(numParametersCounter,
					                numParametersInCurrentCommand);
					numParametersCounter = numParametersCounter + numParametersInCurrentCommand;
				}
			}
			else
			{
				// Navigate through rows in parameter arrays for batch.
				// Each row is a separate invocation of the RPC command, so
				// we need to separate it from the previous command with a delimiter.
				// Think of this as queries or executes with parameter markers in a loop - each
				// of which constitutes one invocation of sp_executesql and thats how we treat
				// them here, except that data is sent down with the same Batch Request - 
				// more efficient that way.

				for (int i = 0; i < parameters.bindCount; i++)
				{
					// The > 0 test means that we do not write the delimiter for the first
					// command since there is no previous command.
					if (i > 0)
					{
						writer.writeInt8(0x80); // batch delimiter
					}

					writeRpcBegin("sp_executesql", RPC_OPTION_NONE);
					writeInternalParameter(TDS_NTEXT, sql.Length, sql.Length, sql, 0);

					// Loads the values of bind row i into tdsParams before they are written.
					parameters.prepareTdsData(i);

					// Write parameter definition information for this parameter group.
					writeParametersDefinition(0, getNumParameters());

					writeParameters(0, getNumParameters());
				}
			}
		}
	}
}
