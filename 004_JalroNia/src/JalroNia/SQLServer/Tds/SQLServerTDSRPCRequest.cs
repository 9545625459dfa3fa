/// <summary>
/// Represents an RPC request in TDS
/// </summary>

namespace JalroNia.SQLServer.Tds
{
	using System;

	internal class SQLServerTDSRPCRequest : SQLServerTDSRequest
	{
		internal const String footprint = "$Revision:   1.9  $";

		protected SQLServerTDSData rpcPar;

		internal SQLServerTDSRPCRequest(SQLServerTDSCommunication comm)
			: base(comm, TDS_MESSAGE_TYPE_RPC)
		{
			rpcPar = new SQLServerTDSData(m_session);
		}


		internal override void execute(SQLServerCommand cmd)
		{
			submitRequest(cmd);
			processReply();
		}

		/// <summary>
		/// Formulate the TDS request buffer
		/// </summary>
		internal override void formulateRequest()
		{
			writer.MessageType = messageType;

			if (isProcedureName)
			{
				writeRpcBegin(sql, RPC_OPTION_NONE);
			}
			else
			{
				// Plain SQL text is sent through sp_executesql: first the statement, then the
				// declaration string, then the values in tdsParams order.
				writeRpcBegin("sp_executesql", RPC_OPTION_NONE);
				writeInternalParameter(TDS_NTEXT, sql.Length, sql.Length, sql, 0);
				writeParametersDefinition(0, getNumParameters());
			}
			writeParameters(0, getNumParameters());
		}

		internal void writeRpcBegin(String rpcCommand, int rpcOptions)
		{
			// The length prefix counts characters, not bytes.
			writer.writeInt16(rpcCommand.Length);
			writer.writeString(rpcCommand);
			writer.writeInt16(rpcOptions);
		}

		internal void writeInternalParameter(int type, int maxLength,
		                                     int actualLength, Object val, int status)
		{


			// One shared rpcPar is used for every internal parameter, so each call overwrites the
			// last before writing.
			rpcPar.m_name = String.Empty;
			rpcPar.m_status = status;
			rpcPar.m_type = type;
			rpcPar.m_maxLength = maxLength;
			rpcPar.m_length = actualLength;
			rpcPar.m_value = val;

			rpcPar.writeFormat(writer);
			rpcPar.writeValue(writer);
		}


		/// <summary>
		/// Writes the parameter information for the value list to a sproc.
		/// </summary>
		/// <param name="startIndex">starting index into the SQLServerTDSData type array</param>
		/// <param name="numParameters">number of parameters to handle</param>
		internal void writeParametersDefinition(int startIndex, int numParameters)
		{
			// With no parameters, no declaration parameter is written at all.
			if (numParameters == 0)
				return;


			String strDecl = String.Empty;
			// Build the declaration of each parameter
			for (int i = startIndex; i < startIndex + numParameters; i++)
			{
				SQLServerTDSData spotCol = parameters.tdsParams[i];

				// Do not append comma before first column
				if (i != startIndex)
				{
					strDecl += ",";
				}

				// Add the parameter syntax for the decl string
				// (name && type) + optionally if you are output
				strDecl = strDecl + spotCol.m_name + " " + spotCol.m_typeName + " ";

				// Append if this is an output parameter
				if (spotCol.m_status != 0)
				{
					strDecl += "output ";
				}
			}

			writeInternalParameter(TDS_NTEXT, strDecl.Length, strDecl.Length, strDecl, 0);

		}

		/// <summary>
		///  Writes a parameter to the request buffer.
		/// </summary>
		/// <param name="startIndex">starting index into the SQLServerTDSData type array</param>
		/// <param name="numParameters">number of parameters to handle</param>
		internal void writeParameters(int startIndex, int numParameters)
		{
			for (int i = startIndex; i < startIndex + numParameters; i++)
			{
				SQLServerTDSData thePar = parameters.tdsParams[i];

				thePar.writeFormat(writer);
				thePar.writeValue(writer);
			}

		}
	}
}
