using System;
using System.Data;
using MiviTra.Common;
using MiviTra.Parser;
using JalroNia.SQLServer.Tds;

namespace JalroNia.SQLServer
{
	/// <summary>
	/// The execute core of SQLServerCommand: the statement goes to the session's TDS
	/// communication as a SQL batch, as sp_executesql with its parameters, or as the RPC of a
	/// stored procedure.
	/// </summary>
	public sealed partial class SQLServerCommand
	{
		private bool browseMode;

		/// <summary>
		/// Runs the command. For a reader the reply is left at the first result set; otherwise it
		/// is read to its end and the request closed.
		/// </summary>
		internal void ExecuteCore(CommandBehavior behavior, bool forReader)
		{
			SQLServerSession session = this.connection.Session;
			BaseSQL parser;
			int numParamMarkers;
			CommonParameterMode parameterMode;
			bool haveCallSyntax, haveRpcCallSyntax, isProcedure, unusedOption;
			string nativeSql;

			ParseCommandText(false, session, Parameters, this.rowSetSize, this.commandType, this.commandText,
				out parser, out numParamMarkers, out parameterMode,
				out haveCallSyntax, out haveRpcCallSyntax, out isProcedure, out nativeSql, out unusedOption);
			ProcessUserParameters(false, Parameters, isProcedure, parser, numParamMarkers, parameterMode);
			if (nativeSql == null)
			{
				nativeSql = parser.getFormatted();
			}

			SQLServerTDSCommunication comm = session.GetCommunication();
			this.tdsConnection = comm;
			// Key information (base tables and key columns: the TABNAME and COLINFO tokens) comes
			// only in browse mode, which is on while the request runs.
			this.browseMode = (behavior & CommandBehavior.KeyInfo) != 0;
			if (this.browseMode)
			{
				comm.executeNonQuery("SET NO_BROWSETABLE ON");
			}
			SQLServerTDSRequest request;
			if (forReader && !isProcedure && session.UseCursor)
			{
				// Select Method=cursor: the rows come through a server cursor (sp_cursoropen,
				// sp_cursorfetch, sp_cursorclose).
				request = new SQLServerTDSCursorRequest(comm);
			}
			else if (!isProcedure && numParamMarkers > 0 && this.arrayBindCount > 0)
			{
				// ArrayBindCount rows of parameter values: one sp_executesql a row, in one batch
				// request, which marks each row in its row status.
				request = new SQLServerTDSBatchRequest(comm);
				request.rowStatus = new SQLServerRowStatus[this.arrayBindCount];
			}
			else if (isProcedure || numParamMarkers > 0)
			{
				request = new SQLServerTDSRPCRequest(comm);
				request.isProcedureName = isProcedure;
			}
			else
			{
				request = new SQLServerTDSExecuteRequest(comm);
			}
			request.sql = nativeSql;
			Parameters.createTdsParameters(session, 0);
			// An array-bound batch takes each row's values as it writes the row.
			Parameters.bindCount = request.rowStatus == null ? 1 : this.arrayBindCount;
			if (request.rowStatus == null)
			{
				Parameters.prepareTdsData(-1);
			}
			request.parameters = Parameters;
			request.timeout = this.commandTimeout;
			request.processMode = forReader ? ProcessMode.ResultSet : ProcessMode.Full;
			this.tdsResponse = request;
			try
			{
				request.execute(this);
			}
			catch (Exception)
			{
				ReleaseRequest();
				throw;
			}
			finally
			{
				SetRowStatuses(request.rowStatus);
			}
			if (!forReader)
			{
				ReleaseRequest();
			}
		}

		/// <summary>
		/// The rows of an array-bound execution, as the batch request marked them, in
		/// ArrayBindStatus.
		/// </summary>
		private void SetRowStatuses(SQLServerRowStatus[] rowStatus)
		{
			if (rowStatus == null)
			{
				return;
			}
			this.arrayBindStatus = null;
			for (int row = 0; row < rowStatus.Length; row++)
			{
				SetRowStatus(row, rowStatus[row] == SQLServerRowStatus.OK);
			}
		}

		/// <summary>
		/// Ends the request: what is left of the reply is dropped and a cloned communication is
		/// closed. The request itself stays readable (columns, counts).
		/// </summary>
		internal void ReleaseRequest()
		{
			SQLServerTDSRequest request = this.tdsResponse;
			if (request == null)
			{
				return;
			}
			try
			{
				request.close();
				if (this.browseMode)
				{
					this.browseMode = false;
					request.comm.executeNonQuery("SET NO_BROWSETABLE OFF");
				}
			}
			finally
			{
				this.AllowApplicationCancel = false;
				if (this.connection != null && this.connection.State == ConnectionState.Open)
				{
					this.connection.Session.ReleaseCommunication(request.comm);
				}
			}
		}

		/// <summary>
		/// Reads the server's reply to a cancel up to its acknowledgement.
		/// </summary>
		internal void ClearCancelReply()
		{
			if (this.tdsResponse != null)
			{
				this.tdsResponse.clearCancelReply();
			}
		}

		/// <summary>
		/// Works out the text sent for a command. A stored procedure (or table) name is sent as it
		/// is; SQL text is parsed for its parameter markers and escapes when it has parameters or
		/// an escape, else sent unchanged. nativeSql is null when the parser's text is to be sent.
		/// </summary>
		internal static void ParseCommandText(bool disablePrepareExecute, SQLServerSession session,
			SQLServerParameterCollection parameters, int rowSetSize, CommandType commandType, string commandText,
			out BaseSQL parser, out int numParamMarkers, out CommonParameterMode parameterMode,
			out bool haveCallSyntax, out bool haveRpcCallSyntax, out bool isProcedure, out string nativeSql, out bool unusedOption)
		{
			parser = null;
			numParamMarkers = 0;
			parameterMode = session.Options.ParameterMode;
			haveCallSyntax = false;
			haveRpcCallSyntax = false;
			unusedOption = disablePrepareExecute;
			nativeSql = null;
			isProcedure = commandType == CommandType.StoredProcedure;
			if (isProcedure)
			{
				haveRpcCallSyntax = true;
				nativeSql = commandText;
				return;
			}
			if (commandType == CommandType.TableDirect)
			{
				nativeSql = "SELECT * FROM " + commandText;
				return;
			}
			if (parameters.Count == 0 && commandText.IndexOf('{') == -1)
			{
				nativeSql = commandText;
				return;
			}
			parser = new BaseSQL(commandText, BaseSQL.PROCESS_PARAMS | BaseSQL.PROCESS_ESCAPES, '"', false,
				session.EscapeTranslator, session.ParserDialect);
			numParamMarkers = parser.getParameterCount();
			haveCallSyntax = parser.getType() == BaseSQL.SQL_DML_CALL;
		}
	}
}
