namespace JalroNia.SQLServer.Tds
{
	using System;

	/// <summary>
	/// Represents the end of a bulk load request in TDS: the column metadata and rows are already
	/// in the writer (SQLServerBulkCopy writes them); the request ends the message and reads the
	/// server's reply.
	/// </summary>
	internal class SQLServerTDSBulkLoadRequest : SQLServerTDSRequest
	{
		internal SQLServerTDSBulkLoadRequest(SQLServerTDSCommunication comm)
			: base(comm, TDS_MESSAGE_TYPE_BULKLOADDATA)
		{
		}

		internal override void execute(SQLServerCommand cmd)
		{
			submitRequest(cmd);
			processReply();
		}
	}
}
