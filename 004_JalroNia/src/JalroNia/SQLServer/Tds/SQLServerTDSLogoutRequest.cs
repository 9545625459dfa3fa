namespace JalroNia.SQLServer.Tds
{
  // Token: 0x02000077 RID: 119
  internal class SQLServerTDSLogoutRequest : SQLServerTDSRequest
  {

	// Token: 0x0600049C RID: 1180 RVA: 0x0000B98E File Offset: 0x0000A98E
	internal SQLServerTDSLogoutRequest(SQLServerTDSCommunication comm) : base(comm, 13)
	{
	}

	// Token: 0x0600049D RID: 1181 RVA: 0x0000B9A2 File Offset: 0x0000A9A2
	internal override void execute(SQLServerCommand cmd)
	{
	  // A logout carries no payload, only the message type.
	  writer.MessageType = messageType;
	  submitRequest(cmd);
	  processReply();
	}

	// Token: 0x0600049E RID: 1182 RVA: 0x0000B9C0 File Offset: 0x0000A9C0
	protected override void submitRequest(SQLServerCommand cmd)
	{
	  // The timeout is set after sending and before the reply is read.
	  clearReplyChannel();
	  writer.send();
	  comm.setTimeout(timeout);
	  reader.receive();
	}

	// Token: 0x04000220 RID: 544
	internal const string footprint = "$Revision:   1.6  $";
  }
}
