namespace JalroNia.SQLServer.Tds
{
  // Token: 0x02000074 RID: 116
  internal class SQLServerTDSExecuteRequest : SQLServerTDSRequest
  {

	// Token: 0x0600047D RID: 1149 RVA: 0x0000AFDC File Offset: 0x00009FDC
	internal SQLServerTDSExecuteRequest(SQLServerTDSCommunication comm) : base(comm, 1)
	{
	}

	// Token: 0x0600047E RID: 1150 RVA: 0x0000AFF0 File Offset: 0x00009FF0
	internal override void execute(SQLServerCommand cmd)
	{
	  // Sends the SQL text, then consumes the reply before returning.
	  submitRequest(cmd);
	  processReply();
	}

	// Token: 0x0600047F RID: 1151 RVA: 0x0000B004 File Offset: 0x0000A004
	internal override void formulateRequest()
	{
	  // The SQL is written as UTF-16 with no length prefix; the packet header carries the length.
	  writer.MessageType = messageType;
	  writer.writeString(sql);
	}

	// Token: 0x04000200 RID: 512
	internal const string footprint = "$Revision:   1.6  $";
  }
}
