using System.IO;
using System.Transactions;

namespace JalroNia.SQLServer.Tds
{
  // Token: 0x02000073 RID: 115
  internal class SQLServerTDSDTCRequest : SQLServerTDSRequest
  {

	// Token: 0x06000473 RID: 1139 RVA: 0x0000AE69 File Offset: 0x00009E69
	internal SQLServerTDSDTCRequest(SQLServerTDSCommunication comm) : base(comm, 14)
	{
	}

	// Token: 0x1700017F RID: 383
	// (get) Token: 0x06000474 RID: 1140 RVA: 0x0000AE7D File Offset: 0x00009E7D
	internal int Status
	{
	  get
	  {
		return this.m_status;
	  }
	}

	// Token: 0x17000180 RID: 384
	// (get) Token: 0x06000475 RID: 1141 RVA: 0x0000AE85 File Offset: 0x00009E85
	// (set) Token: 0x06000476 RID: 1142 RVA: 0x0000AE8D File Offset: 0x00009E8D
	internal Transaction Transaction
	{
	  get
	  {
		return m_transaction;
	  }
	  set
	  {
		m_transaction = value;
	  }
	}

	// Token: 0x06000477 RID: 1143 RVA: 0x0000AE98 File Offset: 0x00009E98
	internal override void execute(SQLServerCommand cmd)
	{
	  // Runs two round trips in order: the first fetches the coordinator address into the reply
	  // columns, and the second reads that address from column 0 to build the export cookie, so
	  // the second cannot run first.
	  // Status is reset to 0 before both trips, so a -2 set while formulating the propagate request
	  // reaches the caller.
	  m_status = 0;
	  m_requestType = SQLServerTDSDTCRequest.RequestType.GET_DTC_ADDRESS;
	  submitRequest(cmd);
	  processReply();
	  m_requestType = SQLServerTDSDTCRequest.RequestType.PROPAGATE_XACT;
	  submitRequest(cmd);
	  processReply();
	}

	// Token: 0x06000478 RID: 1144 RVA: 0x0000AECC File Offset: 0x00009ECC
	internal void complete()
	{
	  // A completion request is sent only once the transaction has finished as aborted or
	  // committed; in any other state nothing goes on the wire.
	  TransactionStatus status = m_transaction.TransactionInformation.Status;
	  if (status == TransactionStatus.Aborted || status == TransactionStatus.Committed)
	  {
		m_requestType = SQLServerTDSDTCRequest.RequestType.COMPLETE_FOR_2000;
		submitRequest(null);
		processReply();
	  }
	  m_status = 0;
	}

	// Token: 0x06000479 RID: 1145 RVA: 0x0000AF08 File Offset: 0x00009F08
	internal override void formulateRequest()
	{
	  RequestType requestType = m_requestType;
	  if (requestType != SQLServerTDSDTCRequest.RequestType.GET_DTC_ADDRESS)
	  {
		if (requestType != SQLServerTDSDTCRequest.RequestType.PROPAGATE_XACT)
		{
		  if (requestType != SQLServerTDSDTCRequest.RequestType.COMPLETE_FOR_2000)
		  {
			return;
		  }
		  // Completion writes a request word of 1 followed by a zero length, with no payload.
		  writer.MessageType = messageType;
		  writer.writeInt16(1);
		  writer.writeInt16(0);
		}
		else
		{
		  // The address comes from the first column of the previous reply; if it is null, the send
		  // goes ahead without a payload and status is set to -2.
		  byte[] dtcAddress = (byte[])columns.tdsColumns[0].m_value;
		  if (dtcAddress == null)
		  {
			m_status = -2;
			return;
		  }
		  // The cookie length is written as a 16-bit value, so a cookie longer than 65535 bytes
		  // would be truncated in the length field.
		  byte[] exportCookie = TransactionInterop.GetExportCookie(m_transaction, dtcAddress);
		  if (exportCookie == null)
		  {
			m_status = -2;
			return;
		  }
		  writer.writeInt16(1);
		  writer.writeInt16(exportCookie.Length);
		  writer.writeBytes(exportCookie);
		}
	  }
	  else
	  {
		// The address query writes a request word of 0 and a zero length, with no payload.
		writer.MessageType = messageType;
		writer.writeInt16(0);
		writer.writeInt16(0);
	  }
	}

	// Token: 0x040001FA RID: 506
	internal const string footprint = "$Revision:   1.11  $";

	// Token: 0x040001FB RID: 507
	private SQLServerTDSDTCRequest.RequestType m_requestType;

	// Token: 0x040001FC RID: 508
	private const int ERR_NOT_IN_TRANSACTION = -1;

	// Token: 0x040001FD RID: 509
	private const int ERR_ENLIST_FAILED = -2;

	// Token: 0x040001FE RID: 510
	internal Transaction m_transaction;

	// Token: 0x040001FF RID: 511
	internal int m_status;

	// Token: 0x0200007D RID: 125
	private enum RequestType
	{

	  // Token: 0x0400024F RID: 591
	  COMPLETE_FOR_2000 = -1,

	  // Token: 0x04000250 RID: 592
	  GET_DTC_ADDRESS,

	  // Token: 0x04000251 RID: 593
	  PROPAGATE_XACT
	}
  }
}
