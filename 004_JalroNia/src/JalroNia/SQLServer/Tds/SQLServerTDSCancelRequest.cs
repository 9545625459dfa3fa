/*
 * Sends a TDS attention message at once, setting only its message type and reading no reply here.
 */
namespace JalroNia.SQLServer.Tds
{
	using System;

	/// <summary>
	/// Represents an attention (cancel) request in TDS.
	/// </summary>
	internal class SQLServerTDSCancelRequest : SQLServerTDSRequest
	{
		internal const String footprint = "$Revision:   1.5  $";

		internal SQLServerTDSCancelRequest(SQLServerTDSCommunication comm)
			: base(comm, TDS_MESSAGE_TYPE_ATTENTION)
		{
		}

		internal override void execute(SQLServerCommand cmd)
		{
			// Skips submitRequest, so the reply channel is neither cleared nor registered and no
			// timeout is set before sending.
			writer.MessageType = messageType;
			writer.send();
		}
	}
}
