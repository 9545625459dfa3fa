/*
 * Builds and sends the login record that opens a session, then reads the server's reply tokens.
 * The constructor copies user, password, host, database and application name from the session
 * options and chooses between plain and integrated (Kerberos or NTLM) login. Integrated login
 * loops in execute: each SSPI token the server returns is fed back to the security context and
 * answered until the server sends none. setupLoginRecord writes a fixed header, offset/length
 * pairs and then the field data in the same order, and processReplyToken records the TDS and
 * server versions.
 */
using System;
using MiviTra.Common;

namespace JalroNia.SQLServer.Tds
{
  // Token: 0x02000076 RID: 118
  internal class SQLServerTDSLoginRequest : SQLServerTDSRequest
  {

	// Token: 0x06000490 RID: 1168 RVA: 0x0000B3B0 File Offset: 0x0000A3B0
	internal SQLServerTDSLoginRequest(SQLServerTDSCommunication comm) : base(comm, 16)
	{
	  m_user = m_session.Options.UserID;
	  m_password = m_session.Options.Password;
	  m_serverHost = m_session.Host;
	  m_initialDatabase = m_session.Options.DatabaseName;
	  m_application = m_session.Options.ApplicationName;
	  // Kerberos and NTLM both set m_trusted, which selects the SSPI exchange in execute and a
	  // different flag byte in the record. Any other method sends the user and password instead.
	  switch (m_session.Options.AuthenticationMethod)
	  {
	  case SQLServerAuthenticationMethod.Kerberos:
		m_trusted = true;
		m_authenticationPackage = "Kerberos";
		// The SPN has the form MSSQLSvc/host.domain:port, with the domain taken from the
		// USERDNSDOMAIN environment variable. NTLM leaves the SPN empty.
		m_servicePrincipalName = $"MSSQLSvc/{m_session.Host}.{Environment.GetEnvironmentVariable("USERDNSDOMAIN")}:{m_session.Port}";
		break;
	  case SQLServerAuthenticationMethod.NTLM:
		m_trusted = true;
		m_authenticationPackage = "NTLM";
		break;
	  default:
		m_trusted = false;
		break;
	  }
	}

	// Token: 0x06000491 RID: 1169 RVA: 0x0000B4B4 File Offset: 0x0000A4B4
	internal override void execute(SQLServerCommand cmd)
	{
	  writer.MessageType = messageType;
	  if (!m_trusted)
	  {
		setupLoginRecord();
		submitRequest(null);
		processReply();
	  }
	  else
	  {
		using (CommonSspiSecurityContext commonSspiSecurityContext = new CommonSspiSecurityContext(m_authenticationPackage, m_servicePrincipalName))
		{
		  int requestFlags = 2079;
		  m_sspiData = commonSspiSecurityContext.GetSecurityToken(null, requestFlags);
		  setupLoginRecord();
		  submitRequest(null);
		  // Cleared before the reply is read, so it is non-null afterwards only if
		  // processReplyToken saw a 237 token carrying another server token, which is what keeps
		  // the loop running.
		  m_sspiData = null;
		  processReply();
		  while (m_sspiData != null)
		  {
			m_sspiData = commonSspiSecurityContext.GetSecurityToken(m_sspiData, requestFlags);
			// Follow-up tokens go out as a bare type 17 message holding only the token bytes, not
			// as a new login record.
			writer.MessageType = 17;
			writer.writeBytes(m_sspiData);
			submitRequest(null);
			m_sspiData = null;
			processReply();
		  }
		}
	  }
	}

	// Token: 0x06000492 RID: 1170 RVA: 0x0000B5C0 File Offset: 0x0000A5C0
	private void setupLoginRecord()
	{
	  writer.MessageType = messageType;
	  // Four bytes are held for the total record length, which fillLength writes back once every
	  // field has been written.
	  writer.reserveLength(4);
	  writer.writeInt32(1895825408);
	  int packetSize = m_session.Options.PacketSize;
	  if (packetSize != -1 && packetSize != 64)
	  {
		if (packetSize == 0)
		{
		  writer.writeInt32(0);
		}
		else
		{
		  writer.writeInt32(packetSize * CURS_PREV_NOADJUST);
		}
	  }
	  else
	  {
		writer.writeInt32(32767);
	  }
	  writer.writeInt32(0);
	  writer.writeInt32(0);
	  writer.writeInt32(0);
	  writer.writeInt8(224);
	  if (m_trusted)
	  {
		writer.writeInt8(131);
	  }
	  else
	  {
		writer.writeInt8(3);
	  }
	  writer.writeInt8(0);
	  writer.writeInt8(0);
	  writer.writeInt32(0);
	  writer.writeInt32(0);
	  // Each writeOffset writes the running offset and the length of one variable field, and the
	  // data is written below in the same order, so both lists must change together. With m_offset
	  // at 86, an empty client host and user "sa", the user's pair is (86, 2) and the next field
	  // starts at 90.
	  writeOffset(SQLServerTDSLoginRequest.s_clientHost);
	  writeOffset(m_user);
	  writeOffset(m_password);
	  writeOffset(m_application);
	  writeOffset(m_serverHost);
	  writeOffset(m_remotePassword);
	  writeOffset(SQLServerTDSLoginRequest.s_clientInterface);
	  writeOffset(SQLServerTDSLoginRequest.s_initialLanguage);
	  writeOffset(m_initialDatabase);
	  // The six client ID bytes sit among the pairs and are not counted in m_offset.
	  writer.writeBytes(SQLServerTDSLoginRequest.s_clientUniqueId);
	  writeOffset(m_sspiData);
	  writeOffset(m_dbFile);
	  writer.writeString(SQLServerTDSLoginRequest.s_clientHost);
	  writer.writeString(m_user);
	  // The password takes two bytes per char, matching what writeOffset counted for it.
	  writer.writeBytes(encryptPassword(m_password));
	  writer.writeString(m_application);
	  writer.writeString(m_serverHost);
	  writer.writeString(m_remotePassword);
	  writer.writeString(SQLServerTDSLoginRequest.s_clientInterface);
	  writer.writeString(SQLServerTDSLoginRequest.s_initialLanguage);
	  writer.writeString(m_initialDatabase);
	  writer.writeBytes(m_sspiData);
	  writer.writeString(m_dbFile);
	  writer.fillLength(4);
	}

	// Token: 0x06000493 RID: 1171 RVA: 0x0000B7AC File Offset: 0x0000A7AC
	private void writeOffset(string name)
	{
	  // m_offset is never reset, so the offsets are right only for the first record this instance
	  // builds. Strings count two bytes per char because writeString writes UTF-16.
	  writer.writeInt16(m_offset);
	  int length = name.Length;
	  writer.writeInt16(length);
	  m_offset += length * 2;
	}

	// Token: 0x06000494 RID: 1172 RVA: 0x0000B7E0 File Offset: 0x0000A7E0
	private void writeOffset(byte[] data)
	{
	  writer.writeInt16(m_offset);
	  // Null data counts as length 0 and leaves the offset unchanged.
	  int length = (data == null) ? 0 : data.Length;
	  writer.writeInt16(length);
	  m_offset += length;
	}

	// Token: 0x06000495 RID: 1173 RVA: 0x0000B814 File Offset: 0x0000A814
	internal override bool processReplyToken(byte token)
	{
	  byte tokenType = token;
	  if (tokenType <= 237)
	  {
		if (tokenType != 173)
		{
		  if (tokenType != 237)
		  {
			base.processReplyToken(token);
		  }
		  else
		  {
			// A server SSPI token is kept so that execute answers it with the next client token.
			int count = reader.readUInt16();
			m_sspiData = new byte[count];
			reader.readBytes(m_sspiData, 0, count);
		  }
		}
		else
		{
		  // Login acknowledgement: the TDS version is stored as first byte * 100 + second, so 7
		  // and 2 give 702. The server's major, minor and build numbers follow the program name.
		  reader.readUInt16();
		  reader.readInt8();
		  m_session.TdsVersion = reader.readUInt8() * 100 + reader.readUInt8();
		  reader.readInt16();
		  reader.readUCS2String8();
		  int majorVersion = reader.readUInt8();
		  int minorVersion = reader.readUInt8();
		  int buildNumber = reader.readUInt16();
		  m_session.SetServerVersionValues(majorVersion, minorVersion, buildNumber);
		}
	  }
	  else
	  {
		base.processReplyToken(token);
	  }
	  // Every token is reported as handled, including those passed to the base class.
	  return true;
	}

	// Token: 0x06000496 RID: 1174 RVA: 0x0000B8B4 File Offset: 0x0000A8B4
	private static byte[] encryptPassword(string password)
	{
	  if (password == null)
	  {
		return null;
	  }
	  int length = password.Length;
	  byte[] encrypted = new byte[length * 2];
	  // Each char becomes two bytes, low then high, each with its nibbles swapped and then XORed
	  // with 165. For 'a' (0x61) this gives 0x16 ^ 0xA5 = 0xB3, and its zero high byte gives 0xA5.
	  for (int i = 0; i < length; i++)
	  {
		char c = password[i];
		byte low = (byte)c;
		encrypted[i * 2] = (byte)((low << 4 | low >> 4) ^ 165);
		byte high = (byte)(c >> 8);
		encrypted[i * 2 + 1] = (byte)((high << 4 | high >> 4) ^ 165);
	  }
	  return encrypted;
	}

	// Token: 0x06000498 RID: 1176 RVA: 0x0000B950 File Offset: 0x0000A950
	protected override void submitRequest(SQLServerCommand cmd)
	{
	  // Sends the record as the final packet and waits for the first reply packet; cmd is not
	  // used.
	  clearReplyChannel();
	  writer.send();
	  comm.setTimeout(timeout);
	  reader.receive();
	}

	// Token: 0x0400020C RID: 524
	internal const string footprint = "$Revision:   1.18  $";

	// Token: 0x0400020D RID: 525
	private bool m_trusted;

	// Token: 0x0400020E RID: 526
	private string m_user = string.Empty;

	// Token: 0x0400020F RID: 527
	private string m_password = string.Empty;

	// Token: 0x04000210 RID: 528
	private string m_application = string.Empty;

	// Token: 0x04000211 RID: 529
	private string m_serverHost = string.Empty;

	// Token: 0x04000212 RID: 530
	private string m_remotePassword = string.Empty;

	// Token: 0x04000213 RID: 531
	private string m_initialDatabase = string.Empty;

	// Token: 0x04000214 RID: 532
	private byte[] m_sspiData = new byte[0];

	// Token: 0x04000215 RID: 533
	private string m_dbFile = string.Empty;

	// Token: 0x04000216 RID: 534
	private string m_authenticationPackage = string.Empty;

	// Token: 0x04000217 RID: 535
	private string m_servicePrincipalName = string.Empty;

	// Token: 0x04000218 RID: 536
	private int m_offset = 86;

	// Token: 0x04000219 RID: 537
	private const int MAX_PACKET_SIZE = 32767;

	// Token: 0x0400021A RID: 538
	private static string s_clientHost = string.Empty;

	// Token: 0x0400021B RID: 539
	private static string s_clientInterface = string.Empty;

	// Token: 0x0400021C RID: 540
	private static string s_initialLanguage = string.Empty;

	// Token: 0x0400021D RID: 541
	private static byte[] s_clientUniqueId = new byte[6];
  }
}
