using System;

namespace JalroNia.SQLServer.Tds
{
  // Token: 0x02000078 RID: 120
  internal class SQLServerTDSPreLoginRequest : SQLServerTDSRequest
  {

	// Token: 0x060004A2 RID: 1186 RVA: 0x0000B9F2 File Offset: 0x0000A9F2
	public SQLServerTDSPreLoginRequest(SQLServerTDSCommunication comm, byte encryptionArg, string instanceName) : base(comm, 18)
	{
	  m_encryption = encryptionArg;
	  m_enableMars = false;
	  m_instance = instanceName;
	  m_hostProcess = "0";
	}

	// Token: 0x060004A3 RID: 1187 RVA: 0x0000BA20 File Offset: 0x0000AA20
	internal override void execute(SQLServerCommand cmd)
	{
	  writer.MessageType = messageType;
	  setupPreLoginRecord();
	  submitRequest(null);
	  processReply();
	}

	// Token: 0x060004A4 RID: 1188 RVA: 0x0000BA54 File Offset: 0x0000AA54
	protected override void submitRequest(SQLServerCommand cmd)
	{
	  clearReplyChannel();
	  // Here the timeout is set before sending, so it covers the write as well as the read.
	  comm.setTimeout(timeout);
	  writer.send();
	  reader.receive();
	}

	// Token: 0x060004A5 RID: 1189 RVA: 0x0000BA8C File Offset: 0x0000AA8C
	public void setupPreLoginRecord()
	{
	  lock (comm)
	  {
		writer.MessageType = 18;
		// The data starts after a header of four options of 5 bytes each plus the terminator,
		// which is 21 bytes. The instance length includes a trailing zero byte.
		int versionOffset = 21;
		int encryptionOffset = versionOffset + 6;
		int instanceOffset = encryptionOffset + 1;
		int instanceLength = (m_instance == null) ? 1 : (System.Text.Encoding.Default.GetByteCount(m_instance) + 1);
		int threadIdOffset = instanceOffset + instanceLength;
		writer.writeInt8(0);
		writer.writeBigEndianInt16(versionOffset);
		writer.writeBigEndianInt16(6);
		writer.writeInt8(1);
		writer.writeBigEndianInt16(encryptionOffset);
		writer.writeBigEndianInt16(1);
		writer.writeInt8(2);
		writer.writeBigEndianInt16(instanceOffset);
		writer.writeBigEndianInt16(instanceLength);
		writer.writeInt8(3);
		writer.writeBigEndianInt16(threadIdOffset);
		writer.writeBigEndianInt16(4);
		writer.writeInt8(byte.MaxValue);
		writer.writeBytes(UL_VERSION);
		writer.writeBigEndianInt16(0);
		writer.writeInt8(m_encryption);
		// The instance is a null-terminated MBCS string, as the server reads it, so it is written
		// in the default code page and the option length counts its bytes.
		writer.writeString(m_instance, System.Text.Encoding.Default, 0);
		writer.writeInt8(0);
		try
		{
		  // A host-process value that fails to parse is sent as 0.
		  writer.writeBigEndianInt32(int.Parse(m_hostProcess));
		}
		catch (Exception)
		{
		  writer.writeBigEndianInt32(0);
		}
	  }
	}

	// Token: 0x060004A6 RID: 1190 RVA: 0x0000BBE8 File Offset: 0x0000ABE8
	public void processReply()
	{
	  int versionLength = 0;
	  int encryptionLength = 0;
	  int instanceLength = 0;
	  int threadIdLength = 0;
	  int marsLength = 0;
	  int tdsVersionLength = 0;
	  byte option;
	  // The option table is read first and each option's length is recorded; the data blocks are
	  // then consumed in option-number order. A server that sends them in another order would be
	  // misread.
	  while ((option = reader.readByte()) != byte.MaxValue)
	  {
		switch (option)
		{
		case 0:
		  reader.readBigEndianInt16();
		  versionLength = reader.readBigEndianInt16();
		  break;
		case 1:
		  reader.readBigEndianInt16();
		  encryptionLength = reader.readBigEndianInt16();
		  break;
		case 2:
		  reader.readBigEndianInt16();
		  instanceLength = reader.readBigEndianInt16();
		  break;
		case 3:
		  reader.readBigEndianInt16();
		  threadIdLength = reader.readBigEndianInt16();
		  break;
		case 4:
		  reader.readBigEndianInt16();
		  marsLength = reader.readBigEndianInt16();
		  break;
		case 5:
		  reader.readBigEndianInt16();
		  tdsVersionLength = reader.readBigEndianInt16();
		  break;
		}
	  }
	  if (versionLength != 0)
	  {
		reader.skipBytes(versionLength);
	  }
	  if (encryptionLength != 0)
	  {
		// This is the only value kept; it defaults to 2 if the server omits the option.
		ServerEncryptMode = reader.readInt8();
	  }
	  if (instanceLength != 0)
	  {
		reader.skipBytes(instanceLength);
	  }
	  if (threadIdLength != 0)
	  {
		reader.skipBytes(threadIdLength);
	  }
	  if (marsLength != 0)
	  {
		reader.readInt8();
	  }
	  if (tdsVersionLength != 0)
	  {
		reader.skipBytes(tdsVersionLength);
	  }
	}

	// Token: 0x0400026F RID: 623
	internal const string footprint = "$Revision:   1.0  $";

	// Token: 0x04000270 RID: 624
	private bool m_enableMars;

	// Token: 0x04000271 RID: 625
	private byte m_encryption;

	// Token: 0x04000272 RID: 626
	private byte[] UL_VERSION = new byte[]
	{
	  9,
	  0,
	  5,
	  119
	};

	// Token: 0x04000273 RID: 627
	private const byte PL_OPTION_VERSION = 0;

	// Token: 0x04000274 RID: 628
	private const byte PL_OPTION_ENCRYPTION = 1;

	// Token: 0x04000275 RID: 629
	private const byte PL_OPTION_INSTOPT = 2;

	// Token: 0x04000276 RID: 630
	private const byte PL_OPTION_THREADID = 3;

	// Token: 0x04000277 RID: 631
	private const byte PL_OPTION_MARS = 4;

	// Token: 0x04000278 RID: 632
	private const byte PL_OPTION_TDSVERSION = 5;

	// Token: 0x04000279 RID: 633
	private const byte PL_OPTION_TERMINATOR = 255;

	// Token: 0x0400027A RID: 634
	private const int PL_OPTION_VERSION_LENGTH = 6;

	// Token: 0x0400027B RID: 635
	private const int PL_OPTION_ENCRYPTION_LENGTH = 1;

	// Token: 0x0400027C RID: 636
	private const int PL_OPTION_THREADID_LENGTH = 4;

	// Token: 0x0400027D RID: 637
	private const int PL_OPTION_MARS_LENGTH = 1;

	// Token: 0x0400027E RID: 638
	private const int PL_OPTION_TDSVERSION_LENGTH = 4;

	// Token: 0x0400027F RID: 639
	internal int ServerEncryptMode = 2;

	// Token: 0x04000280 RID: 640
	private string m_instance;

	// Token: 0x04000281 RID: 641
	private string m_hostProcess;
  }
}
